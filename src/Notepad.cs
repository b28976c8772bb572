/*
 * Holds the most recently awakened Notepad in the static _this field, together with
 * inspector-assigned arrays of client cells and link windows.
 */
using UnityEngine;

public class Notepad : MonoBehaviour
{
	public static Notepad _this;
	
	public GameObject[] ClientsCells;

	public GameObject[] linksWind;

    public void Awake()
	{
		Notepad._this = this;
	}

	public static void SetListSize(float _width, float _height)
	{
	}

	public void Move(string where)
	{
		if (where == "up")
		{
		}
		if (where == "down")
		{
		}
	}

	public void LoadWindow(int id)
	{
	}

	public void Update()
	{
	}
}
