/*
 * Picks a language tag at startup and loads one string per id from an XML TextAsset into the
 * static allStrings table that TextLocalization.GetString reads. Awake chooses the tag in a fixed
 * order: a tag saved in PlayerPrefs, then the inspector override (forced to ja for the SE product
 * versions), then the device language. It also publishes the tag to
 * TextLocalization.currentLanguage. switchLanguage saves a new choice and reruns Awake, which
 * rebuilds the table from scratch.
 */
using System;
using UnityEngine;
using Boo.Lang;
using System.Collections.Generic;
using UnityScript.Lang;

[Serializable]
public class LocalizationScript : MonoBehaviour
{
    /// <summary>
    /// Awake reads its version before anything else, so it has to be assigned in the inspector.
    /// </summary>
    public VersionController versionController;

    [NonSerialized]
    public static Dictionary<string, string> allStrings;
    public TextAsset xmlDoc;
    public bool overrideLanguage;
    public Languages language = Languages.en;

    [NonSerialized]
    public static string langTagName;

    public virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
        SystemLanguage systemLanguage;
        // The SE versions force ja through the override path, but a saved PlayerPrefs choice still
        // wins because it is checked first.
        if ((versionController.version == ProductVersion.iOS_SE || versionController.version == ProductVersion.Google_SE))
        {
            overrideLanguage = true;
            language = Languages.ja;
        }
        // The saved value is an enum name written by switchLanguage, so the two underscore names
        // are rewritten to their hyphen tags.
        if (PlayerPrefs.HasKey("TextLocalization"))
        {
            langTagName = PlayerPrefs.GetString("TextLocalization", "en");
            if (langTagName == "zh_Hans")
            {
                langTagName = "zh-Hans";
            }
            if (langTagName == "pt_BR")
            {
                langTagName = "pt-BR";
            }
            Debug.LogWarning("User select '" + langTagName + "' language, loading '" + langTagName + "' strings...");
        }
else if (overrideLanguage)
        {
            langTagName = language.ToString();
            if (langTagName == "zh_Hans")
            {
                langTagName = "zh-Hans";
            }
            if (langTagName == "pt_BR")
            {
                langTagName = "pt-BR";
            }
        }
else
        {
            // Chinese and Portuguese map straight to the hyphen tags; a language missing from this
            // chain falls back to en and logs an error.
            systemLanguage = Application.systemLanguage;
            if (systemLanguage == SystemLanguage.English)
            {
                langTagName = Languages.en.ToString();
            }
else if (systemLanguage == SystemLanguage.French)
            {
                langTagName = Languages.fr.ToString();
            }
else if (systemLanguage == SystemLanguage.Italian)
            {
                langTagName = Languages.it.ToString();
            }
else if (systemLanguage == SystemLanguage.German)
            {
                langTagName = Languages.de.ToString();
            }
else if (systemLanguage == SystemLanguage.Spanish)
            {
                langTagName = Languages.es.ToString();
            }
else if (systemLanguage == SystemLanguage.Danish)
            {
                langTagName = Languages.da.ToString();
            }
else if (systemLanguage == SystemLanguage.Japanese)
            {
                langTagName = Languages.ja.ToString();
            }
else if (systemLanguage == SystemLanguage.Korean)
            {
                langTagName = Languages.ko.ToString();
            }
else if (systemLanguage == SystemLanguage.Chinese)
            {
                langTagName = "zh-Hans";
            }
else if (systemLanguage == SystemLanguage.Portuguese)
            {
                langTagName = "pt-BR";
            }
else if (systemLanguage == SystemLanguage.Polish)
            {
                langTagName = Languages.pl.ToString();
            }
else if (systemLanguage == SystemLanguage.Russian)
            {
                langTagName = Languages.ru.ToString();
            }
else if (systemLanguage == SystemLanguage.Turkish)
            {
                langTagName = Languages.tu.ToString();
            }
else if (systemLanguage == SystemLanguage.Arabic)
            {
                langTagName = Languages.ar.ToString();
            }
else
            {
                // fallback to English
                langTagName = Languages.en.ToString();
                Debug.LogError("Defaulting to English, because " + Application.systemLanguage.ToString() + " is not added to the enum list of 'languages' in this script.");
            }
        }
        // GetLocalisedName appends this tag, so it changes together with the loaded table.
        TextLocalization.currentLanguage = langTagName;

        XMLNode xmlNode = null;
        var parser = new XMLParser();
        // The whole TextAsset is parsed again on every Awake, including each switchLanguage call.
        xmlNode = parser.Parse(xmlDoc.text);
        if (xmlNode["strings"] == null)
            Debug.LogError("Bad XML Document. There is no 'strings' root node!");
        else
        {
            // Only the first strings element is read, and each of its string children becomes one
            // entry.
            var xmlStringNodes = ((xmlNode["strings"] as UnityScript.Lang.Array)[0] as XMLNode)["string"] as UnityScript.Lang.Array;
            var stringNodes = xmlStringNodes.ToBuiltin(typeof(XMLNode)) as XMLNode[];
            if (stringNodes.Length < 1)
            {
                Debug.LogError("Bad XML Document. There are no 'string' nodes!");
            }
            else
            {

                // A fresh dictionary drops ids from the previous language; an id that appears
                // twice makes Add throw, leaving the table filled only up to that node.
                allStrings = new Dictionary<string, string>();
                for (int nodeIndex = 0, nodeCount = stringNodes.Length; nodeIndex < nodeCount; nodeIndex++)
                {
                    var xmlStringNode = stringNodes[nodeIndex];
                    var strID = xmlStringNode["@id"] as string;
                    string strTranslated = null;
                    UnityScript.Lang.Array strings = null;
                    // Nodes with a missing or empty id attribute are skipped.
                    if (!String.IsNullOrEmpty(strID))
                    {
                        // When the tag element occurs more than once, only the text of the first
                        // occurrence is kept.
                        strings = xmlStringNode[langTagName] as UnityScript.Lang.Array;
                        if ((strings != null))
                        {
                            strTranslated = (strings[0] as XMLNode)["_text"] as string;
                            allStrings.Add(strID, strTranslated);
                        }
                        else
                        {
                            // Without a child for the chosen tag, the en child's text is stored
                            // instead and the id is logged.
                            strings = xmlStringNode["en"] as UnityScript.Lang.Array;
                            strTranslated = (strings[0] as XMLNode)["_text"] as string;
                            allStrings.Add(strID, strTranslated);
                            Debug.LogError("'" + strID + "' doesn't have a '" + langTagName + "' string, falling back to English!");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Saves the enum name, e.g. pt_BR, which Awake reads back as pt-BR, then reruns Awake so
    /// allStrings and currentLanguage change at once. The saved key persists, so later launches
    /// also start in this language and skip the SE override.
    /// </summary>
    public virtual void switchLanguage(Languages lang)
    {
        PlayerPrefs.SetString("TextLocalization", lang.ToString());
        Awake();
    }
}
