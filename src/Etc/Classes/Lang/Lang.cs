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
			
			XmlDocument newElement = new XmlDocument ();
			newElement.LoadXml (load_xml.text);
			
			Strings = new Hashtable();
			
			XmlElement docElement = newElement.DocumentElement;
			
			XmlNodeList childNodes = docElement.GetElementsByTagName(language)[0].ChildNodes;
			
			foreach( XmlNode nodes in childNodes )
			{
				Strings.Add( nodes.Name, nodes.InnerText );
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
