/*
 * Clears the shared material's main texture when this object is destroyed.
 */
using UnityEngine;

public class MaterialCleaner : MonoBehaviour
{
	void OnDestroy()
	{
		this.renderer.sharedMaterial.mainTexture = null;
	}
}
