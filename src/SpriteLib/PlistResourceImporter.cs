/*
 * Parses plist XML held in a string and builds a SpriteSheet around a texture the caller already
 * has, so no file or metadata lookup is needed. Parsing follows the file importer, except that
 * "real" values are not recognised: they are logged and stored as null. The returned sheet has no
 * Name, so the caller supplies the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace SpriteLib
{
	public class PlistResourceImporter
	{
		object Read(string xml)
		{
			var doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			
			var rootNode = doc.DocumentElement;
			if (rootNode == null)
				throw new Exception("No plist element found.");
			
			
			var dictNode = rootNode.ChildNodes.OfType<XmlNode>().FirstOrDefault(n => n.Name == "dict");
			if (dictNode == null)
				throw new Exception("Invalid plist file format: root node does not contain dict element.");
			
			

			return ReadValue(dictNode);
		}
		
		Dictionary<string, object> ReadDictionary(XmlNode xmlDict)
		{
			var dict = new Dictionary<string, object>();

			// Key, value pairs as in the file importer; an odd child count drops the trailing key.
			for (int i = xmlDict.ChildNodes.Count, j = 0; j < i - 1; j++)
			{
				XmlNode keyNode = xmlDict.ChildNodes.Item(j);
				string key = keyNode.InnerText;
				
				++j;
				XmlNode valueNode = xmlDict.ChildNodes.Item(j);
				dict[key] = ReadValue(valueNode);
			}
			
			return dict;
		}
		
		object ReadValue(XmlNode keyVal)
		{
			string keyValName = keyVal.Name;
			if (keyValName == "dict")
			{
				return ReadDictionary(keyVal);
			}
			
			if (keyValName == "string")
			{
				return keyVal.InnerText;
			}
			
			if (keyValName == "true")
			{
				return true;
			}
			
			if (keyValName == "false")
			{
				return false;
			}
			
			if (keyValName == "integer")
			{
				return Int32.Parse(keyVal.InnerText);
			}
			
			UnityEngine.Debug.Log("Unknown value: " + keyVal.Name);
			return null;
		}
		
		SpriteSheet FromDict(Dictionary<string, object> dict, Texture2D image)
		{
			SpriteSheet sheet = new SpriteSheet();
			sheet.Frames = new List<Frame>();
			
			var frames = dict["frames"] as Dictionary<string, object>;
			
			foreach (var kvp in frames)
			{
				Frame sf = Frame.FromDict(kvp.Key, kvp.Value as Dictionary<string, object>);
				sf.SpriteSheet = sheet;
				sheet.Frames.Add(sf);
			}

			
			// The texture is used as given, and any texture file named in the plist metadata is
			// ignored.
			sheet.Image = image;
			
			
			return sheet;
		}

		public SpriteSheet ReadSheet(string xml, Texture2D image)
		{
			var dict = Read(xml) as Dictionary<string, object>;
			return FromDict(dict, image);
		}
	}
}
