/*
 * Keeps designed clothes items and also groups them by their model's Group. AddItem is the one
 * path that fills both lists, so creating, adding and loading items all keep the groups in step.
 * RemoveItem takes an item out of both lists. Serialize writes only the items, and the groups are
 * rebuilt from them on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Fashion;
using UnityEngine;

/// <summary>
/// Contains designed and saved clothes.
/// </summary>

public class PortfolioManager : IPlistSerializable 
{
	#region Public fields
	/// <summary>
	/// Holds the selected item for SetCurrentItem and GetCurrentItem; it is neither saved by
	/// Serialize nor reset by Clear.
	/// </summary>
	public DesignedClothesItem _currentItem;
	#endregion
	
	#region Private fields
	protected List<DesignedClothesGroup> _groups;
	protected List<DesignedClothesItem> _items;
	#endregion
	
	#region C'tor
	public PortfolioManager()
	{
		if (_items == null)
		{
			_items = new List<DesignedClothesItem>();
		}
		if (_groups == null)
		{
			_groups = new List<DesignedClothesGroup>();
		}	
	}
	#endregion

	#region Properties
	public bool isEmpty
	{
		get {
			return _items.Count == 0;
		}
	}
	#endregion
	
	#region Methods
	public Dictionary<string,object> Serialize()
	{
		List<object> items = new List<object>();
		foreach (var item in _items)
		{
			items.Add(item.Serialize());			
		}
		
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("items", items);
			
		return data;
	}
	
	public void Deserialize(Dictionary<string,object> data)
	{
		// A missing "items" key leaves the current list untouched; when present the list and the
		// groups are replaced, so AddItem builds the groups again.
		if (data.ContainsKey("items"))
		{
			_items = new List<DesignedClothesItem>();
			_groups = new List<DesignedClothesGroup>();
			List<object> itemsData = (List<object>)data["items"];
			foreach(var itemData in itemsData)
			{
				AddItem(new DesignedClothesItem((Dictionary<string, object>)itemData));
			}
		}
	}

	public ReadOnlyCollection<DesignedClothesGroup> GetGroups()
	{
		return _groups.AsReadOnly();
	}

	public ReadOnlyCollection<DesignedClothesItem> GetItems()
	{
		return _items.AsReadOnly();
	}

	/// <summary>
	/// Returns a new list of the same item references, so callers can add or remove entries without
	/// touching this manager, while edits to the items themselves are shared.
	/// </summary>
	public List<DesignedClothesItem> GetItemsFullAccess()
	{
		var list = new List<DesignedClothesItem>();
		foreach(DesignedClothesItem item in _items)
		{
			list.Add(item);
		}
		return list;
	}

	public DesignedClothesGroup GetGroupByIndex(int index)
	{
		return _groups[index];
	}

	public void Clear()
	{
		_groups.Clear();
		_items.Clear();
	}

	public DesignedClothesItem CreateDesignedClothesItem(string name, string guid, ClothesModel model)
	{
		DesignedClothesItem designedClothesItem = new DesignedClothesItem(guid);
		designedClothesItem.Name = name;
		designedClothesItem.Model = model;
		AddItem(designedClothesItem);
		return designedClothesItem;
	}

	/// <summary>
	/// The loop has no break, so the item joins every group whose ModelsGroup matches, and a new
	/// group is made only when none matched. Example: with groups for A and B, an item whose model
	/// is in group C creates a third group.
	/// </summary>
	public void AddItem(DesignedClothesItem item)
	{
		this._items.Add(item);

		bool isGroupFounded = false;
		
		foreach (var group in _groups)
		{
			if (item.Model.Group == group.ModelsGroup)
			{
				group.AddClothesItem(item);
				isGroupFounded = true;
			}
		}
		
		if (!isGroupFounded)
		{
			DesignedClothesGroup newGroup = new DesignedClothesGroup(item.Model.Group);
			newGroup.AddClothesItem(item);
			_groups.Add(newGroup);
		}
	}

	public void RemoveItem(DesignedClothesItem item)
	{
		foreach (var group in _groups)
		{
			List<DesignedClothesItem> items = group.GetEditableClothesItems();
			if (items.Contains(item))
			{
				// A group holding only this item is dropped instead of being left empty; otherwise
				// only the item leaves that group's editable list. The item leaves _items only
				// when some group contains it.
				if (group.GetClothesItems().Count == 1)
				{
					this._groups.Remove(group);
				}
				else
				{
					items.Remove(item);
				}
				this._items.Remove(item);
				return;
			}
		}
	}

	public ReadOnlyCollection<DesignedClothesGroup> GetAllGroups()
	{
		return _groups.AsReadOnly();
	}

	public event Action<DesignedClothesItem, ClientRequest> OnDesignCreated;

	public void SetCurrentItem(DesignedClothesItem item)
	{
		_currentItem = item;
	}

	public DesignedClothesItem GetCurrentItem()
	{
		return _currentItem;
	}

	/// <summary>
	/// Unlike Clear, this also swaps in new lists, so read-only views already taken from GetItems
	/// or GetGroups keep pointing at the old, emptied lists.
	/// </summary>
	public void ClearDesignedClothes()
	{
		_groups.Clear();
		_groups = new List<DesignedClothesGroup>();
		_items.Clear();
		_items = new List<DesignedClothesItem>();		
	}

	public void DesignCreated(DesignedClothesItem item, ClientRequest clientRequest)
	{
		if (OnDesignCreated != null)
		{
			OnDesignCreated(item, clientRequest);
		}
	}

    public event Action OnDesignedPieceUsingDecorationEvent;

	public void DesignedPieceUsingDecoration()
	{
		if (OnDesignedPieceUsingDecorationEvent != null)
		{
			OnDesignedPieceUsingDecorationEvent();
		}
	}

	#endregion
}
