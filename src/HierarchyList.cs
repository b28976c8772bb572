/*
 * Models a two-level list. GetCurrentItems returns the top-level Subitems on screen 0, the
 * Subitems of the entry at SelectedItem on screen 1, and null on any other screen. The delegates
 * report a selection and closing by back.
 */
using System.Collections.Generic;

public class HierarchyList : HierarchyListBase
{
	public delegate void OnSelectedItemInHierarchyList(object item);
	public delegate void OnCloseByBack();

	public OnSelectedItemInHierarchyList OnSelectedItemInHierarchyListDelegate { get; set; }
	public OnCloseByBack OnCloseByBackDelegate { get; set; }

	public int CurrentScreenNumber { get; set; }
	public int SelectedItem { get; set; }

	public HierarchyList () : base()
	{
	}

	public List<HierarchyListItem> GetCurrentItems()
	{
		if(CurrentScreenNumber == 0)
			return Subitems;
		
		if(CurrentScreenNumber == 1)
		{
			// SelectedItem must be a valid index into Subitems here, or the list indexer throws.
			return Subitems[SelectedItem].Subitems;
		}

		return null;
	}
}
