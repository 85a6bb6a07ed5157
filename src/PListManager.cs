/*
 * Writes a Hashtable as an XML property list and reads one back. Parsing pairs each non-key
 * element with the key just before it.
 */
using System.Collections;
using System.Xml.Linq;

/// <summary>
/// Small key/value files in the XML property-list form: &lt;plist&gt;&lt;dict&gt;&lt;key&gt;k&lt;/key&gt;&lt;string&gt;v&lt;/string&gt;...
/// Values are kept as strings.
/// </summary>
public static class PListManager
{
	public static void SavePlistToFile(string path, Hashtable data)
	{
		XElement dict = new XElement("dict");
		foreach (DictionaryEntry entry in data)
		{
			dict.Add(new XElement("key", entry.Key), new XElement("string", entry.Value));
		}
		new XDocument(new XElement("plist", new XAttribute("version", "1.0"), dict)).Save(path);
	}

	public static void ParsePListFile(string path, out Hashtable data)
	{
		data = new Hashtable();
		string key = null;
		foreach (XElement element in XDocument.Load(path).Root.Element("dict").Elements())
		{
			if (element.Name == "key")
			{
				key = element.Value;
			}
			else
			{
				// A value before any key would use a null key, which Hashtable rejects by
				// throwing; a repeated key keeps its last value.
				data[key] = element.Value;
			}
		}
	}
}
