/*
 * A titled node that holds child items, and the base type of both the list and its items.
 */
using System.Collections.Generic;

public class HierarchyListBase
{
	public string Title;
	
	public List<HierarchyListItem> Subitems;
}
