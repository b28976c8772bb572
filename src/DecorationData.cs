using Fashion;

using UnityEngine;

public class DecorationData : DragParameters
{
	public DecorationData()
	{
		ResetDragParameters();

		Editing = true;
	}

	/// <summary>
	/// Same start position and identity rotation as LayerData, but unit scales; this is a separate
	/// method, not an override.
	/// </summary>
	public void ResetDragParameters()
	{
		position = new Vector3(400, -640, 0);
		rotation = Quaternion.identity;
		scaling = Vector3.one;
		localScaling = Vector3.one;
		textureScaling = Vector3.one;
	}

	public string name { get; set; }
	public bool isPrint { get; set; }

	public Color color { get; set; }

	public GenericImage image { get; set; }
	public Texture FinalImageTexture { get; set; }
	public ClothesDecoration clothesDecoration { get; set; }

}
