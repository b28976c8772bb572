/*
 * Shared transform and edit flag that layer and decoration subclasses initialise and copy.
 */
using UnityEngine;

public class DragParameters
{
	public Vector3 position { get; set; }
	public Quaternion rotation { get; set; }
	public Vector3 scaling { get; set; }
	public Vector3 localScaling { get; set; }
	public Vector3 textureScaling { get; set; }
	public bool Editing { get; set; }
}
