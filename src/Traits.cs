/*
 * Loads named traits from a plist resource and links them to each other in two passes. First,
 * every entry is stored with only the names of its associated and exclusive traits. Then
 * LoadFillTraitsByNames resolves those names into Trait references, so an entry may name a trait
 * that appears later in the file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using PlistCS;

/// <summary>
/// Names and resolved references are kept in separate lists. The reference lists stay empty until
/// the manager resolves the names.
/// </summary>
public class Trait
{
	protected List<Trait>		_associatedTraits;
	protected List<string>		_associatedTraitsNames;
	protected List<Trait>		_exclusiveTraits;
	protected List<string>		_exclusiveTraitsNames;
	
	#region properties
	public string Name { get; set; }
	public bool Explicit { get; set; }
	public bool Primary { get; set; }
	#endregion

	public Trait(string name)
	{
		Name = name;
		_associatedTraitsNames = new List<string>();
		_exclusiveTraitsNames = new List<string>();
		_associatedTraits = new List<Trait>();
		_exclusiveTraits = new List<Trait>();
	}

	public void AddAssociatedTraitName(string traitName)
	{
		_associatedTraitsNames.Add(traitName);
	}

	public void AddExclusiveTraitName(string traitName)
	{
		_exclusiveTraitsNames.Add(traitName);
	}

	public ReadOnlyCollection<string> GetAssociatedTraitsNames()
	{
		return _associatedTraitsNames.AsReadOnly();
	}

	public ReadOnlyCollection<string> GetExclusiveTraitsNames()
	{
		return _exclusiveTraitsNames.AsReadOnly();
	}

	public void AddAssociatedTrait(Trait trait)
	{
		_associatedTraits.Add(trait);
	}

	public void AddExclusiveTrait(Trait trait)
	{
		_exclusiveTraits.Add(trait);
	}

	/// <summary>
	/// Returns the live list, unlike the read-only name accessors.
	/// </summary>
	public List<Trait> GetAssociatedTraits()
	{
		return _associatedTraits;
	}

	public List<Trait> GetExclusiveTraits()
	{
		return _exclusiveTraits;
	}
}

public class TraitsManager
{
	protected Dictionary<string, Trait>		_traits = new Dictionary<string, Trait>();

	#region constructors
	public TraitsManager()
	{}
	#endregion

	public bool LoadTraitsFromPlist(string fileNameTraits)
	{
		Dictionary<string, object> result = (Dictionary<string, object>)Plist.readPlistSource(DiskTools.LoadTextFileFromResources(fileNameTraits));

		List<object> traits = (List<object>)result["traits"];
		foreach(Dictionary<string, object> entry in traits)
		{
			string tag = (string)entry["tag"];
			Trait trait = new Trait(tag);
			foreach(string atag in (List<object>)entry["associatedTraits"])
			{
				trait.AddAssociatedTraitName(atag);
			}
			foreach(string etag in (List<object>)entry["exclusiveTraits"])
			{
				trait.AddExclusiveTraitName(etag);
			}
			trait.Explicit = (bool)entry["explicit"];
			trait.Primary = (bool)entry["primary"];
			// Dictionary.Add throws on a repeated tag, including a tag left over from an earlier
			// load, because the map is never cleared.
			_traits.Add(trait.Name, trait);
		}

		LoadFillTraitsByNames();

		return true;
	}

	/// <summary>
	/// Returns a fresh list of all traits, so callers can change the list without touching the map.
	/// </summary>
	public List<Trait> GetTraits()
	{
		List<Trait> l = new List<Trait>();
		foreach(var kvp in _traits)
		{
			l.Add(kvp.Value);
		}
		return l;
	}
	
	private void LoadFillTraitsByNames()
	{
		foreach(var kvp in _traits)
		{
			ReadOnlyCollection<string> at = kvp.Value.GetAssociatedTraitsNames();
			foreach(string s in at)
			{
				kvp.Value.AddAssociatedTrait(GetTraitByName(s));
			}
			ReadOnlyCollection<string> et = kvp.Value.GetExclusiveTraitsNames();
			foreach(string s in et)
			{
				kvp.Value.AddExclusiveTrait(GetTraitByName(s));
			}
		}
	}

	/// <summary>
	/// With autocreate, an unknown name gets a new empty trait that is added to the map. Without
	/// it, an unknown name returns null.
	/// </summary>
	public Trait GetTraitByName(string name, bool autocreate = false)
	{
		if(_traits.ContainsKey(name))
			return _traits[name];
		else if (autocreate)
		{
			Trait trait = new Trait(name);
			_traits.Add(name, trait);
			return trait;
		}
		return null;
	}
}
