/*
 * Holds a tutorial tip's messages, starting with an empty list.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Tutorial
{
	public class Tip
	{
		public Tip()
		{
			Messages = new List<string>();
		}
		
		public List<string> Messages { get; set; }
	}
}
