/*
 * Reads the string table and language tag that LocalizationScript.Awake fills in. GetString never
 * returns null: a missing table, an unknown id or an empty value each logs an error and yields an
 * empty string.
 */
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using System;

public static class TextLocalization
{
	[NonSerialized]
	public static string currentLanguage;

	public static string GetString(string stringID)
	{
		string str;
		if (LocalizationScript.allStrings == null)
		{
			Debug.LogError("Bad XML Document or Localization not initialized!!!");
			str = string.Empty;
		}
		else if (LocalizationScript.allStrings.ContainsKey(stringID) == false)
		{
			Debug.LogError("There is no '" + stringID + "' key in the XML document.");
			str = string.Empty;
		}
else
		{
			string tmp = LocalizationScript.allStrings[stringID];
			if (!string.IsNullOrEmpty(tmp))
				str = tmp;
			else
			{
				Debug.LogError("There is '" + stringID + "' key in the XML document but the string is empty!");
				str = string.Empty;
			}
		}
		return str;
	}

	/// <summary>
	/// Appends an underscore and the current tag, e.g. Cover with fr gives Cover_fr; before Awake
	/// has run the tag is null and the result is Cover_.
	/// </summary>
	public static string GetLocalisedName(string str)
	{
		str += "_" + currentLanguage;
		return str;
	}
}
