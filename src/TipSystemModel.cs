/*
 * Builds random hint sentences that reveal one hidden taste of a client. ParseTipsFromPlist loads
 * four word pools from a plist resource, grouping lines by their identifier. GetTipForClient picks
 * an unrevealed, not-yet-tipped taste, marks it as tipped, and joins random pool entries around
 * the client's name and the taste name. CanGetTipForClient tests the same taste condition without
 * changing anything, and GetNoMoreTipsText supplies the reply when nothing is left. Empty pools
 * fall back to built-in words.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PlistCS;

public class TipSystemModel
{
	private const string _tipIntro = "tipIntro";
	private const string _tipVerb = "tipVerb";
	private const string _tipDescriptor = "tipDescriptor";
	private const string _tipNoMoreTips = "noMoreTips";
	
	List<string> _intros;
	List<string> _verbs;
	List<string> _descriptors;
	List<string> _noMoreTips;
	
	public TipSystemModel()
	{
		_intros = new List<string>();
		_verbs = new List<string>();
		_descriptors = new List<string>();
		_noMoreTips = new List<string>();
	}

	/// <summary>
	/// The pools are cleared first, so a second call replaces them rather than appending. Lines
	/// with any other identifier are dropped. Returns true whenever it completes.
	/// </summary>
	public bool ParseTipsFromPlist(string filenameDialogues)
	{
		_intros.Clear();
		_verbs.Clear();
		_descriptors.Clear();
		_noMoreTips.Clear();

		Dictionary<string, object> result = (Dictionary<string, object>)Plist.readPlistSource(DiskTools.LoadTextFileFromResources(filenameDialogues));

		List<object> lines = (List<object>)result["lines"];
		foreach(Dictionary<string, object> entry in lines)
		{
			string identifier = (string)entry["identifier"];
			List<string> texts = new List<string>();
			foreach(string t in (List<object>)entry["text"])
			{
				texts.Add(t);
			}
			string tipLine = string.Empty;
			// Several texts are joined with ", ", so ["a","b"] gives "a, b".
			if(texts.Count == 1)
			{
				tipLine = texts[0];
			}
			else
			{
				foreach(string t in texts)
				{
					tipLine += (tipLine.Length == 0 ? "" : ", ") + t;
				}
			}

			if(identifier.Equals(_tipIntro))
			{
				_intros.Add(tipLine);
			}
			else
			if(identifier.Equals(_tipVerb))
			{
				_verbs.Add(tipLine);
			}
			else
			if(identifier.Equals(_tipDescriptor))
			{
				_descriptors.Add(tipLine);
			}
			else
			if(identifier.Equals(_tipNoMoreTips))
			{
				_noMoreTips.Add(tipLine);
			}
		}
		return true;
	}

	public bool CanGetTipForClient(Client client)
	{
		ReadOnlyCollection<ClientTaste> tastes = client.GetTastes();
		
		foreach(ClientTaste taste in tastes)
		{
			if(!taste.Revealed && !taste.TipPurchased)
				return true;
		}
		return false;
	}

	public string GetNoMoreTipsText()
	{
		if(_noMoreTips == null || _noMoreTips.Count == 0)
			return "Hi again! Nothing new right now, I'm working on getting you more hints!";
		// Unity's integer Random.Range excludes the upper bound, so r is always a valid index.
		int r = Random.Range(0, _noMoreTips.Count);
		return _noMoreTips[r];
	}

	public string GetTipForClient(Client client)
	{
		// This client always gets a fixed line, and none of their tastes is marked as tipped.
		if(client.Name.Equals("Anna"))
		{
			return "I love everything you make, just have fun with it!";
		}

		ReadOnlyCollection<ClientTaste> tastes = client.GetTastes();
		List<ClientTaste> tastesList = new List<ClientTaste>();
		
		foreach(ClientTaste taste in tastes)
		{
			if(!taste.Revealed && !taste.TipPurchased)
				tastesList.Add(taste);
		}

		if(tastesList.Count == 0)
		{
			return null;
		}

		int r = Random.Range(0, tastesList.Count);
		ClientTaste selectedTaste = tastesList[r];
		// Marking the taste here is what stops later calls, and CanGetTipForClient, from offering
		// it again.
		selectedTaste.TipPurchased = true;
		string tasteName = selectedTaste.TasteTrait.Name;

		string intro, verb, descriptor;

		if(_intros == null || _intros.Count == 0)
			intro = "Word on the street is that";
		else
		{
			r = Random.Range(0, _intros.Count);
			intro = _intros[r];
		}

		if(_verbs == null || _verbs.Count == 0)
			verb = "loves";
		else
		{
			r = Random.Range(0, _verbs.Count);
			verb = _verbs[r];
		}

		if(_descriptors == null || _descriptors.Count == 0)
			descriptor = "fashions";
		else
		{
			r = Random.Range(0, _descriptors.Count);
			descriptor = _descriptors[r];
		}

		string space = " ";
		// With all pools empty this gives "Word on the street is that <name> loves <taste>
		// fashions".
		string tip = intro + space + client.Name + space + verb + space + tasteName + space + descriptor;

		return tip;
	}
}
