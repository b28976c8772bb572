/*
 * Void callback type that receives one UnityEngine Texture2D as its only argument.
 */
using UnityEngine;

public delegate void GetTextureAsyncDelegate(Texture2D texture);
