/*
 * Holds a named, ordered group of designed items, built either from a name and a list or from a
 * serialized dictionary. Serialize writes "name" and "clothes", where each item contributes its
 * own dictionary. The dictionary constructor reads these back through Deserialize, appending the
 * items to the list the field initialiser created.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel; 

public class ArchivedCollection
{
    private string _name;
    private List<DesignedClothesItem> _items = new List<DesignedClothesItem>();

    public ArchivedCollection(string name, List<DesignedClothesItem> items)
    {
        _name = name;
        // The caller's list replaces the initialised one and is kept by reference, so later
        // changes the caller makes to that list show up here.
        _items = items;
    }
    
    public ArchivedCollection(Dictionary<string, object> data)
    {
        Deserialize(data);
    }
    
    public Dictionary<string, object> Serialize()
    {
        List<object> l = new List<object>();
        foreach (DesignedClothesItem item in _items)
        {
            l.Add(item.Serialize());
        }
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("name", _name);
        data.Add("clothes", l);
        return data;
    }
    
    public void Deserialize(Dictionary<string, object> data)
    {
        _name = (string)data["name"];
        List<object> l = (List<object>)data["clothes"];
        foreach (Dictionary<string, object> e in l)
            _items.Add(new DesignedClothesItem(e));
    }
    
    public string GetCollectionName()
    {
        return _name;
    }
    
    public GenericImage GetCollectionImage()
    {
        // The first item's preview serves as the cover image; an empty list, or a null one passed
        // to the constructor, gives null.
        return (_items != null && _items.Count > 0) ? _items[0].Preview : null;
    }
    
    public DesignedClothesItem GetItemByIndex(int index)
    {
        return _items[index];
    }
    
    public ReadOnlyCollection<DesignedClothesItem> GetItems()
    {
        return _items.AsReadOnly();
    }

    public bool RemoveItem(DesignedClothesItem design)
    {
        // Only the first matching item is removed, and the result reports whether anything was
        // removed.
        return _items.Remove(design);
    }
}
