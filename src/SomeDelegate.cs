/*
 * Parameterless void callback type; handlers of a multicast instance run in order.
 */
using UnityEngine;

public delegate void SomeDelegate();
