/*
 * A content pack read from JSON. ReadPack copies its string fields, parses the "fontColour" text
 * into a color and builds a Content for each entry of the "content" array, each linked back to
 * this pack. GetDMOAnalyticsId turns a dotted pack id into a snake-cased analytics name, which
 * Content also puts in front of its own ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Pack
{
	public string appVersion;
	public string assetPath;
	public Color fontColor;
	public bool isDefault;
	public string packId;
	public string title;
	public string version;
	public string vo_brand;
	public string vo_idle;
	public string vo_intro;
	public string vo_title;
	public string link_pack;
	public bool hasUpdate;
	public Child ChildCurrentPack;
	public HashSet<Content> Content = new HashSet<Content>();
	
	public string DMOAnalyticsId { get { return GetDMOAnalyticsId(packId); }}
	
	public void InsertObject(Content value, int inContentAtIndex)
	{
	}

	public void RemoveObjectFromContentAtIndex(int index)
	{
	}

	public void InsertContent(object[] value, int atIndex)
	{
	}

	public void RemoveContentAtIndexes()
	{
	}

	public void ReplaceObjectInContentAtIndex()
	{
	}

	public void ReplaceContentAtIndexes()
	{
	}

	public void AddContentObject(Content content)
	{
		Content.Add(content);
	}

	public void RemoveContentObject()
	{
	}

	public void AddContent()
	{
	}

	public void RemoveContent()
	{
	}

    public static Pack ReadPack(Dictionary<string, object> jsonObject, string assetPath)
    {
        Pack pack = new Pack();
        pack.assetPath = assetPath;
        pack.title = jsonObject.Get("title");
        pack.version = jsonObject.Get("version");
        pack.appVersion = jsonObject.Get("appVersion");

        pack.vo_brand = jsonObject.Get("vo_brand");
        pack.vo_title = jsonObject.Get("vo_title");
        pack.vo_intro = jsonObject.Get("vo_intro");
        pack.vo_idle = jsonObject.Get("vo_idle");
        pack.link_pack = jsonObject.Get("link_pack");
        pack.fontColor = ParseColor(jsonObject.Get("fontColour"));
        
        // The as-cast yields null if "content" is not an array of dictionaries, and the foreach
        // then throws.
        var contentArray = jsonObject.Get<object>("content") as Dictionary<string, object>[];

        foreach (var eachContent in contentArray)
        {
            
	        // global:: is needed because the Content field hides the Content class name inside
	        // Pack.
	        Content content = global::Content.ReadContent(eachContent, pack);
            pack.AddContentObject(content);
        }

        return pack;
    }
    
    /// <summary>
    /// Expects "R,G,B" with integers from 0 to 255, so "255,128,0" gives (1, 0.502, 0). Fewer than
    /// three parts, or parts that are not numbers, throw.
    /// </summary>
    private static Color ParseColor(string p) {
		string[] split = p.Split(',');
		
		int red = int.Parse(split[0]);
		int green = int.Parse(split[1]);
		int blue = int.Parse(split[2]);
		
		return new Color(red/255f, green/255f, blue/255f);
	}

	public static string GetDMOAnalyticsId(string packID)
	{
		// Example: "a.b.FishTank" keeps "FishTank", becomes "Fish_Tank", then "fish_tank". An id
		// with no dot is used whole, because LastIndexOf returns -1.
		string id = packID.Substring(packID.LastIndexOf(".") + 1);
		
		// Starting at 1 keeps a leading capital from getting an underscore, and the extra i++
		// steps past the inserted character.
		for (int i = 1; i < id.Length; i++)
			{
				if (id[i] >= 'A' && id[i] <= 'Z' &&  id[i - 1] != '_')
				{
					id = id.Insert(i, "_");
					i++;
				}
			}
		
		id = id.ToLowerInvariant();
			
		return id;
	}
}
