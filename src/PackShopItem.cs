/*
 * A pack's shop entry read from a JSON dictionary; ReadPack fills the id, title, image names and
 * linked packs, and leaves both image path fields null.
 */
using System.Collections.Generic;

public class PackShopItem {
	public string packId;
	public string title;
	public string titleImage;
	public string lockedImage;
	public string titleImagePath;
	public string lockedImagePath;
	public string[] linkedPacks;

	public static PackShopItem ReadPack(Dictionary<string, object> json) {
		return new PackShopItem {
			packId = json.Get("packId"),
			title = json.Get("title"),
			titleImage = json.Get("titleImage"),
			lockedImage = json.Get("lockedImage"),
			linkedPacks = json.Get<string[]>("linkedPacks")
		};
	}
}
