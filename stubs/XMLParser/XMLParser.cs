// Stand-in for the UnityScript XMLParser script: XMLParser.Parse turns XML text into nested
// XMLNode hashtables. Each child element is listed under its element name in a
// UnityScript.Lang.Array of XMLNode, each attribute is stored under "@" + its name as a string,
// and an element's text content under "_text". The node returned holds the document element as
// its child, so root["strings"][0] is the <strings> element.
using System;
using System.Collections;
using System.IO;
using System.Xml;

public class XMLNode : Hashtable
{
}

public class XMLParser
{
	/// <summary>Parses the text; malformed or empty text gives an empty root node.</summary>
	public XMLNode Parse(string text)
	{
		XMLNode root = new XMLNode();
		if (string.IsNullOrEmpty(text))
			return root;
		text = text.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.DtdProcessing = DtdProcessing.Ignore;
		settings.IgnoreComments = true;
		settings.IgnoreProcessingInstructions = true;
		settings.IgnoreWhitespace = true;
		try
		{
			using (XmlReader reader = XmlReader.Create(new StringReader(text), settings))
				ReadChildren(reader, root);
		}
		catch (XmlException)
		{
			return new XMLNode();
		}
		return root;
	}

	// Reads nodes until the end tag of the current element (or the end of the document),
	// adding each child element to parent.
	static void ReadChildren(XmlReader reader, XMLNode parent)
	{
		string content = null;
		while (reader.Read())
		{
			switch (reader.NodeType)
			{
				case XmlNodeType.Element:
					XMLNode child = new XMLNode();
					string name = reader.Name;
					bool isEmpty = reader.IsEmptyElement;
					if (reader.MoveToFirstAttribute())
					{
						do child["@" + reader.Name] = reader.Value;
						while (reader.MoveToNextAttribute());
						reader.MoveToElement();
					}
					if (isEmpty)
						child["_text"] = string.Empty;
					else
						ReadChildren(reader, child);
					UnityScript.Lang.Array list = parent[name] as UnityScript.Lang.Array;
					if (list == null)
						parent[name] = list = new UnityScript.Lang.Array();
					list.Push(child);
					break;
				case XmlNodeType.Text:
				case XmlNodeType.CDATA:
				case XmlNodeType.SignificantWhitespace:
					content += reader.Value;
					break;
				case XmlNodeType.EndElement:
					parent["_text"] = content ?? string.Empty;
					return;
			}
		}
	}
}
