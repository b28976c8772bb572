/*
 * Data holder: material name, color and image lists, final texture and fixed flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialData
{
	public string name { get; set; } // material name
	public List<Color> colors;
	public List<GenericImage> images;
	public Texture2D finalImageTexture;
	public List<bool> isFixed;
}
