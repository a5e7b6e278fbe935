/*
 * Reads an XML property list from disk into nested dictionaries and turns its "frames" and
 * "metadata" entries into a SpriteSheet. ReadSheet drives the chain: Read parses the file,
 * ReadValue and ReadDictionary recurse through the tree, and FromDict builds one Frame per entry
 * and loads the texture named in the metadata from the plist's folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace SpriteLib
{
	public class PlistImporter : SpriteSheetImporter
	{
		public object Read(string path)
		{
			var doc = new XmlDocument();
			// With no resolver, the DOCTYPE reference that plist files carry is not fetched during
			// loading.
			doc.XmlResolver = null;
			doc.Load(path);
			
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

			// Children are read as key, value pairs, with j advancing twice per pass. With an odd
			// count such as 5, the last key is dropped, because j reaches 4 and 4 < 4 fails. A
			// repeated key keeps its last value.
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
			
			if (keyValName == "real")
			{
				// Invariant culture, so "0.5" parses the same under any system locale.
				return Single.Parse(keyVal.InnerText, System.Globalization.CultureInfo.InvariantCulture);
			}
			
			if (keyValName == "array")
			{
				// Array contents are not read; the key is stored with a null value.
				return null;
			}
			
			UnityEngine.Debug.Log("Unknown value: " + keyVal.Name);
			return null;
		}
		
		SpriteSheet FromDict(string name, Dictionary<string, object> dict, string dir)
		{
			SpriteSheet sheet = new SpriteSheet();
			sheet.Name = name;
			sheet.Frames = new List<Frame>();
			
			var frames = dict["frames"] as Dictionary<string, object>;
			
			foreach (var kvp in frames)
			{
				Frame sf = Frame.FromDict(kvp.Key, kvp.Value as Dictionary<string, object>);
				sf.SpriteSheet = sheet;
				sheet.Frames.Add(sf);
			}

			var metadata = dict["metadata"] as Dictionary<string, object>;
			sheet.ImageFileName = metadata.Get<string>("realTextureFileName");

			if (sheet.ImageFileName == null) {
				sheet.ImageFileName = metadata.Get<string>("textureFileName");
			}

			string filePath = System.IO.Path.Combine(dir, sheet.ImageFileName);
			FileInfo finfo = new FileInfo(filePath);
			WWW imageData = new WWW("file:///" + finfo.FullName);
			// Spins on isDone, so the caller is blocked until the texture file has been read.
			while (!imageData.isDone) {}
			sheet.Image = imageData.texture;
			imageData.Dispose();
			
			return sheet;
		}

		public override SpriteSheet ReadSheet(string fileName)
		{
			
			FileInfo finfo = new FileInfo(fileName);

			var dict = this.Read(finfo.FullName) as Dictionary<string, object>;
			// FileInfo.Name keeps the extension, so "hero.plist" becomes both the sheet name and
			// its SpriteCache key.
			return FromDict(finfo.Name, dict, finfo.DirectoryName);
		}
	}
}
