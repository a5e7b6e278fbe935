/*
 * Holds loaded sprite sheets by name and resolves frame names to SpriteFrames, caching each
 * result. Load picks an importer by file suffix and stores the sheet. GetFrameByName checks Cache
 * first, then asks each sheet in turn and records the first hit, so each name's frame is built
 * only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpriteLib
{
    [ExecuteInEditMode]
    public class SpriteCache : SceneMonoSingleton<SpriteCache>
    {
		private Dictionary<string, SpriteSheet> _Sheets = new Dictionary<string, SpriteSheet>();

		public Dictionary<string, SpriteFrame> Cache = new Dictionary<string, SpriteFrame>();


		public Dictionary<string, SpriteSheet> Sheets
        {
            get { return _Sheets; }
        }

        public void Load(string fileName)
        {
			SpriteSheetImporter importer = null;
			
			// The suffix test ignores case, so "Hero.PLIST" matches; files with other suffixes are
			// logged and skipped.
			if (fileName.EndsWith("plist", StringComparison.OrdinalIgnoreCase))
			{
				importer = new PlistImporter();
			}
			else if (fileName.EndsWith("tpsheet", StringComparison.OrdinalIgnoreCase))
			{
				importer = new TpsheetImporter();
			}
			
			if (importer == null)
			{
				Debug.Log("SpriteCache: Unknown file type: " + fileName);
				return;
			}
			
			var sheet = importer.ReadSheet(fileName);
			
			// A second sheet with the same file name is rejected with an error and does not
			// replace the first.
			if (Sheets.ContainsKey(sheet.Name) == false) {
				Sheets.Add(sheet.Name, sheet);
			}
			else {
				Debug.LogError("SpriteCache: Sheets ContainsKey: "+sheet.Name);
			}
        }

        internal SpriteFrame GetFrameByName(string name)
        {
			SpriteFrame sf;
			if (this.Cache.TryGetValue(name, out sf)) {
				return sf;
			}
            // If two sheets share a frame name, the one enumerated first by the dictionary wins.
            foreach (var sheet in Sheets.Values)
            {
                var result = sheet.GetSpriteByName(name);
                if (result != null) {
                    this.Cache.Add(name, result);
                    return result;
                }
            }

            return null;
        }

        
        void Update()
        {
        }

        void OnDestroy()
        {
            Sheets.Clear();
        }

        void Load(string name, string psheet, Texture2D image)
        {
            Debug.Log("Load "+name);

            var importer = new PlistResourceImporter();
			var sheet = importer.ReadSheet(psheet, image);
			
			// Dictionary.Add throws if the name is already taken, unlike the public Load, which
			// only logs.
			Sheets.Add(name, sheet);
        }
    }



}
