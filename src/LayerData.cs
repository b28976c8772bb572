/*
 * Drag state for a clothing material layer. It starts with a default transform and editing on, and
 * its transform can be copied from any DragParameters.
 */
using Fashion;

using UnityEngine;

public class LayerData : DragParameters
{
	public LayerData()
	{
		ResetDragParameters();

		Editing = true;
	}

	/// <summary>
	/// Copies the five transform values but leaves Editing unchanged.
	/// </summary>
	public void CopyDragParameters(DragParameters layerData)
	{
		position = layerData.position;
		rotation = layerData.rotation;
		scaling = layerData.scaling;
		localScaling = layerData.localScaling;
		textureScaling = layerData.textureScaling;
	}

	public void ResetDragParameters()
	{
		position = new Vector3(400, -640, 0);
		rotation = Quaternion.identity;
		// Unlike the unit scales used by DecorationData, layers start at scale 15 on each axis.
		scaling = new Vector3(15, 15, 15);
		localScaling = Vector3.one;
		textureScaling = new Vector3(15, 15, 15);
	}

	public string imagePath { get; set; }
	public Texture2D finalImageTexture { get; set; }
	public MaterialData materialData { get; set; }
	public ClothesMaterial clothesMaterial { get; set; }
}
