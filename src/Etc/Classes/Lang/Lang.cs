/*
 * Loads a localized string table by parsing the named XML resource and turning the children of the
 * first element tagged with the language into name-to-text entries. getString returns an empty
 * string for an unknown name.
 */
using System.Collections;
using System.Xml;

using UnityEngine;

namespace Etc.Classes.Lang
{
	public class Lang
	{
		Hashtable Strings;

		public Lang (string path, string language )
		{
			setLanguage( path, language );
		}

		public void setLanguage( string file_name, string language )
		{
			TextAsset load_xml = Resources.Load<TextAsset> (file_name);
			
			XmlDocument xmlDoc = new XmlDocument ();
			xmlDoc.LoadXml (load_xml.text);
			
			Strings = new Hashtable();
			
			XmlElement docElement = xmlDoc.DocumentElement;
			
			XmlNodeList childNodes = docElement.GetElementsByTagName(language)[0].ChildNodes;
			
			foreach( XmlNode node in childNodes )
			{
				// Hashtable.Add throws on a duplicate child name.
				Strings.Add( node.Name, node.InnerText );
			}
		}

		public string getString( string name )
		{
			if (!Strings.ContainsKey (name))
					return string.Empty;
			
			return Strings [name].ToString ();
		}
	}
}
