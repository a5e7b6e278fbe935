/*
 * Holds one content item of a pack, built from a parsed JSON dictionary by ReadContent.
 * ReadContent stores the lowercased type, the path and the title, joins the thumbnail path onto
 * the pack's asset path, and wraps each sticker image name in a Sticker that copies the item's
 * type and title. The analytics id joins the pack's analytics id to a snake-cased form of the
 * thumbnail file name, so ReadContent must be given a non-null pack. The analytics type maps known
 * game types to underscored names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Content  
{
    public string Path;
    public string ThumbImage;
    public string Title;
    public string Type;
    public Child ChildCurrentContent;
    public HashSet<Sticker> Stickers = new HashSet<Sticker>();
    public Pack Pack;
    
    public string DMOAnalyticsId { 
        get { 
            // Example: a thumbnail ending in "FishTankThumb.png" becomes "FishTank.png" once
            // "Thumb" is removed, then "FishTank", then "Fish_Tank", giving the pack id, an
            // underscore and "fish_tank".
            string id = ThumbImage.Substring(ThumbImage.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1); 
			
			// Also cuts at a forward slash, which covers paths whose separator character is not
			// "/".
			id = id.Substring(id.LastIndexOf("/") + 1);        
            id = id.Replace("Thumb", string.Empty); 
			
			int dotIndex = id.IndexOf('.');
			if (dotIndex != -1) {
				id = id.Substring(0, dotIndex);
			}
			
			// Same snake-casing as Pack.GetDMOAnalyticsId. A capital that already follows an
			// underscore is left alone.
			for (int i = 1; i < id.Length; i++)
			{
				if (id[i] >= 'A' && id[i] <= 'Z' && id[i - 1] != '_')
				{
					id = id.Insert(i, "_");
					i++;
				}
			}
			
			id = Pack.DMOAnalyticsId + "_" + id.ToLowerInvariant();
            return id; 
        } 
    }
	
	public string DMOAnalyticsType {
		get {
			switch(Type) {
				case "whackamole":
					return "whack_a_mole";
				case "ruboutgame":
					return "rub_out_game";
				case "placementgame":
					return "placement_game";	
				case "sequencegame":
					return "sequence_game";
				case "catchinggame":
					return "catching_game";
				default:
					// Any other type, such as "video", is returned unchanged.
					return Type;
			}
		}
	}

	public void InsertObject()
	{
	}

	public void RemoveObject()
	{
	}

	public void InsertStickers()
	{
	}

	public void InsertStickersAtIndexes()
	{
	}

	public void RemoveStickersAtIndexes()
	{
	}

	public void ReplaceObjectInStickersAtIndex()
	{
	}

	public void AddStickersObject(Sticker sticker)
	{
		Stickers.Add(sticker);					
	}

	public void RemoveStickersObject()
	{
	}

	public void AddStickers()
	{
	}

	public void RemoveStickers()
	{
	}

	public static Content ReadContent(Dictionary<string,object> jsonContent, Pack pack) {   
		Content content = new Content();
		// Lowercased so this switch and the type switches in GameModel and LevelModel match the
		// value.
		content.Type = jsonContent.Get("type").ToLowerInvariant();
		content.Path = jsonContent.Get("contentPath");
		content.Title = jsonContent.Get("title");
		content.Pack = pack;
		string thumbRelativePath = jsonContent.Get("thumbImage");
		content.ThumbImage = System.IO.Path.Combine(pack.assetPath, thumbRelativePath);  
		
		var stickers = jsonContent.Get<string[]>("stickers");
		foreach(var stickerImage in stickers) {
		    Sticker sticker = new Sticker();
			sticker.Image = stickerImage;
			sticker.ContentType = content.Type;
			sticker.ContentTitle = content.Title;
			
			content.AddStickersObject(sticker);
		}
		
	 	return content;
	 }
}
