/*
 * Keeps a list of archived collections of designed items and moves items between that archive and
 * the portfolio held by AppModel.Instance.PortfolioManager. AddCollection wraps the list the
 * portfolio hands out in a new named collection, then clears the portfolio. RestoreDesign takes a
 * design out of every collection holding it, drops collections it leaves empty, and adds the
 * design back to the portfolio. Serialize and Deserialize round-trip the collections under the
 * "collections" key. A current item is held separately and can be set and read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fashion;
using System.Linq;

public class ArchiveManager : IPlistSerializable
{
    private List<ArchivedCollection> _collections;
    private DesignedClothesItem _currentItem;

    /// <summary>
    /// _collections has no initialiser, so it is always null here and gets an empty list; every
    /// method except GetCollection uses it without a null check.
    /// </summary>
    public ArchiveManager()
    {
        if (_collections == null)
        {
            _collections = new List<ArchivedCollection>();
        }
    }

    public Dictionary<string, object> Serialize()
    {
        List<object> l = new List<object>();
        foreach (ArchivedCollection s in _collections)
            l.Add(s.Serialize());
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("collections", l);
        return data;
    }

    public void Deserialize(Dictionary<string, object> data)
    {
        // The "collections" key must exist and every entry must be a dictionary, or the lookup or
        // cast throws; loaded collections are appended to any already in the list.
        List<object> l = (List<object>)data["collections"];

        foreach (Dictionary<string, object> e in l)
            _collections.Add(new ArchivedCollection(e));
    }

    public void AddCollection(string name)
    {
        PortfolioManager portfolio = AppModel.Instance.PortfolioManager;
        // The new collection keeps this exact list object, and Clear runs only after the
        // collection has been built.
        List<DesignedClothesItem> items = portfolio.GetItemsFullAccess();
        ArchivedCollection collection = new ArchivedCollection(name, items);
        portfolio.Clear();
        _collections.Add(collection);
    }

    public void RemoveCollection(ArchivedCollection collection)
    {
        _collections.Remove(collection);
    }

    public void RestoreDesign(DesignedClothesItem design)
    {
        // The loop goes on after a match, so a design held by several collections is removed from
        // each of them, one occurrence per collection.
        for (int i = 0; i < _collections.Count; ++i)
        {
            if (_collections[i].RemoveItem(design))
            {
                if (_collections[i].GetItems().Count == 0)
                {
                    // After RemoveAt the next collection has shifted into slot i, so i steps back
                    // to look at it on the following pass.
                    _collections.RemoveAt(i--);
                }
            }
        }
        // The design is added to the portfolio even when no collection held it.
        AppModel.Instance.PortfolioManager.AddItem(design);
    }

    public ReadOnlyCollection<ArchivedCollection> GetCollections()
    {
        return _collections.AsReadOnly();
    }

    public ArchivedCollection GetCollection(int index)
    {
        // An index past the end gives null, but a negative index is not checked and reaches the
        // list indexer, which throws ArgumentOutOfRangeException.
        if (_collections == null || index >= _collections.Count)
        {
            return null;
        }
        return _collections[index];
    }

    public void SetCurrentItem(DesignedClothesItem item)
    {
        _currentItem = item;
    }

    public DesignedClothesItem GetCurrentItem()
    {
        return _currentItem;
    }
}
