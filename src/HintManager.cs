/*
 * Loads named hint lists from a plist resource into a dictionary and hands out read-only copies of
 * them by name. ParseHintsFromPlist must run before GetHintByName, which finds nothing otherwise.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using PlistCS;

public class HintManager
{
	public enum HintType
	{
		Studio = 1,
		Boutique = 2,
		Design = 3,
	}

    public Dictionary<string, List<string>> _hint = new Dictionary<string, List<string>>();

	public HintManager()
	{
	}

    /// <summary>
    /// Copies the hints into a new list, so callers can't change the stored ones; an unknown name
    /// throws KeyNotFoundException.
    /// </summary>
    public ReadOnlyCollection<string> GetHintByName(string hintName)
    {
        List<string> hints = new List<string>();
        foreach (string hint in _hint[hintName])
        {
            hints.Add(hint);
        }
        return hints.AsReadOnly();
    }
	
	public void ParseHintsFromPlist(string fileNameHints)
	{
        Dictionary<string, object> xmlContent   = (Dictionary<string, object>)Plist.readPlistSource(DiskTools.LoadTextFileFromResources(fileNameHints));

        foreach (KeyValuePair<string, object> keyValue in xmlContent)
        {
            List<object> oldHintList = (List<object>)keyValue.Value;
            List<string> hintList = oldHintList.ConvertAll(s => (string)s);
            _hint.Add(keyValue.Key, hintList);
        }
	}
}
