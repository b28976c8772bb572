/*
 * A list node that carries an arbitrary payload, an image and a badge, with no badge and an
 * InitiallyScrollToItem of -1 by default.
 */
using UnityEngine;

public class HierarchyListItem : HierarchyListBase
{
	public HierarchyListItem()
	:base()
	{
		InitiallyScrollToItem = -1;
		Bagde = HierarchyListBadge.BadgeNone;
	}

	public int InitiallyScrollToItem { get; set; }

	public HierarchyListBadge Bagde;

	public object Item;
	public GenericImage Image;
}
