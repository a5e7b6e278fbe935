/*
 * Static lists of bundles, packs, shop items, home messages and children, plus help copy, shared
 * across the program. Save keeps only the ids of Packs, joined by PackManager.CombinePackIds, in
 * PlayerPrefs. Load reads them back, splits them on commas and asks the scene's PackManager to
 * parse each id, and it appends only the packs it finds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class CoreData
{
	public static List<Bundle> Bundles = new List<Bundle>();
    public static List<Pack> Packs = new List<Pack>();
    public static List<PackShopItem> PackShopItems = new List<PackShopItem>();
	public static List<HomeMessage> HomeMessage = new List<HomeMessage>();
    public static HelpCopy HelpCopy { get; set; }
    public static List<Child> Children = new List<Child>();
    
    public static void Save() 
    {
        PlayerPrefs.SetString("CoreData_Packs", PackManager.CombinePackIds(Packs.Select(p => p.packId)));
        PlayerPrefs.Save();
    }
    
    public static void Load()
    {
        var packString = PlayerPrefs.GetString("CoreData_Packs");
        if(packString != null)
        {
            // RemoveEmptyEntries makes an empty stored string, or stray commas, yield no ids.
            var splitStrings = packString.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
            foreach(var s in splitStrings)
            {
                var foundPack = SceneMonoSingleton<PackManager>.Instance.ParsePackWithName(s);
                if(foundPack != null)
                    Packs.Add(foundPack);
            }
        }
    }
}
