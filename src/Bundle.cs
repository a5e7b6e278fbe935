/*
 * Class to handle bundle in the bundle shop
 */ 
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

public class Bundle
{
    public string appVersion;   // obsolete?
    public string bundleId;     // unique identifier
    public string title;        // text to appear in title
    public string details;      // not currently used?
    public string description;  // "this bundle contains the following": fixed text so same for each bundle
    
    public string upSellText;   // change of pic with title (optional, ignore if null)                                        
    public string upSellText2;  // text to appear on bundle description (optional, ignore if null), can end with \n
    
    public List<BundleDescription> descriptions;    // list of images & text to appear on decription panel, one entry for each pack

    public string shopBannerImage;                  // not for localisation - same image for all languages
    private Sprite _shopBannerSprite;

    //------------------------- new list of pack shop items to replace this.packs -----------------------
    public List<PackShopItem> PackShopItems;        // this is joined later with CoreData.PackShopItems

    public Sprite shopBannerSprite {
        get {
            // Loaded from disk on first access. Setting null, as UnloadAllSprites does, makes the
            // next read reload the file.
            if(_shopBannerSprite == null)
            {
				_shopBannerSprite = LoadSprite(shopBannerImage);
			} 
            return _shopBannerSprite;
        }
        set {
            _shopBannerSprite = value;
        }
    }
    public string price;                             // not localisable as defined in CMS_PriceBundle
    public SKProduct product;
    public string imageUrl;                         // not localisable as same image you buy if upgrading
    public float priceNotFormatted;                // 0.79 etc

    public string BasePath { get; set; }

    // dynamic analytics id - allowed to have underscores if bundle name capitalised Camel style
    // e.g. "Cytera.Disneyjnr.Bundles.MonsterUniPack" is bundle name, needs to be "monster_uni_pack" as only for descriptions not functionality
    public string DMOAnalyticsId
    {
        get
        {
            return GetDMOAnalyticsId(bundleId);
        }
    }

    /// <summary>
    /// Example: with the fixed prefix removed, "MonsterUniPack" becomes "Monster_Uni_Pack", then
    /// "monster_uni_pack". Consecutive capitals each get an underscore, so "ABC" gives "a_b_c".
    /// Throws if bundleID is null.
    /// </summary>
    private static string GetDMOAnalyticsId(string bundleID)
    {
        string trimmedID = bundleID.Replace("Cytera.Disneyjnr.Bundles.", string.Empty);

        // put underscores before caps
        // start at 1 as we don't want to add empty string at beginning
        for (int i = 1; i < trimmedID.Length; i++)
        {
            // if its a capital letter, and the preceding char is not an underscore
            if ((trimmedID[i] >= 'A' && trimmedID[i] <= 'Z') && (trimmedID[i - 1] != '_'))
            {
                // After the insert the capital sits at i + 1, and the extra increment moves past
                // it so it is not tested again.
                trimmedID = trimmedID.Insert(i, "_");

                // increment i - we added an underscore so don't want to check it
                i++; 
            }
        }

        // now make it lower case
        trimmedID = trimmedID.ToLowerInvariant();

        return trimmedID;
    }

 
    // Utility methods
    public Sprite LoadSprite(string imageName)
    {
        // BasePath must be set before any sprite is requested. Path.Combine throws on null, and
        // ReadAllBytes throws if the file is missing.
        string path = Path.Combine(BasePath, imageName);

        // Resources will not find content in Application.persistentDataPath, so open the file directly
        {
            byte[] bytes = File.ReadAllBytes(path);
            return SpriteUtils.CreateSprite(bytes);
        }
        
    }

    /// <summary>
    /// Only drops references so the lazy getters reload from disk next time. descriptions must be
    /// non-null here.
    /// </summary>
    public void UnloadAllSprites()
    {
        shopBannerSprite = null;
        foreach(BundleDescription desc in descriptions)
        {
            desc.Sprite = null;
        }
    }

    // Utility methods

    public static Bundle ReadBundle(Dictionary<string, object> jsonBundle)
    {
        // Every key read below must exist in jsonBundle or the indexer throws. Values of another
        // type become null through as.
        Bundle bundle = new Bundle();
        bundle.appVersion = jsonBundle["appVersion"] as string;
        bundle.bundleId = jsonBundle["bundleId"] as string;
        bundle.title = jsonBundle["title"] as string;
        bundle.details = jsonBundle["details"] as string;
        bundle.description = jsonBundle["description"] as string;
        bundle.upSellText = jsonBundle["upSellText"] as string;
        bundle.upSellText2 = jsonBundle["upSellText2"] as string;

        bundle.descriptions = new List<BundleDescription>();
        // Must be an array of dictionaries, since any other type yields null and the foreach then
        // throws.
        Dictionary<string, object>[] jsonBundleDescRows = jsonBundle["descriptions"] as Dictionary<string, object>[];
        foreach (Dictionary<string, object> jsonBundleDesc in jsonBundleDescRows)
        {
            // Each description keeps its owner so its sprite is loaded from the bundle's BasePath.
            BundleDescription bundleDesc = new BundleDescription(bundle);
            bundleDesc.text = jsonBundleDesc["text"] as string;
            bundleDesc.image = jsonBundleDesc["image"] as string;
            bundle.descriptions.Add(bundleDesc);
        }
        bundle.shopBannerImage = jsonBundle["shopBannerImage"] as string;

        bundle.PackShopItems = new List<PackShopItem>();
        string[] packIds = jsonBundle["packs"] as string[];
        foreach (string packId in packIds)
        {
            // CoreData.PackShopItems must already be populated. Ids with no match are dropped, and
            // the order and duplicates from packs are kept.
            PackShopItem packShopItem = CoreData.PackShopItems.FirstOrDefault(psi =>  psi.packId == packId);
            if (packShopItem != null)
                bundle.PackShopItems.Add(packShopItem);
        }

        return bundle;
    }

    public override string ToString()
    {
        string s = "appVersion: " + appVersion;
        s += ", bundleId: " + bundleId;
        s += ", title: " + title;
        s += ", details: " + details;
        s += ", description: " + description;
        s += ", upSellText: " + upSellText;
        s += ", upSellText2: " + upSellText2;
        return s;
    }
}

public class BundleDescription
{
    private Bundle OwnerBundle;
    public string text;
    public string image;
    private Sprite _Sprite;

    public BundleDescription(Bundle owner)
    {
        OwnerBundle = owner;
    }

    public Sprite Sprite {
        get {
            if (_Sprite == null)
            {
                _Sprite = OwnerBundle.LoadSprite(image);
            }
            return _Sprite;
        }

        set {
            _Sprite = value;
        }
    }
}
