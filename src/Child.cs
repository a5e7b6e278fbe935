using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using UnityEngine;
using System.IO;

/// <summary>
/// Saved in PlayerPrefs under keys made by joining IdNum, sometimes a packId, and a suffix, so id 3
/// gives "3.Child".
/// </summary>
public class Child  {

	private static string StickersOwnedReg = ".StickersOwned"; // registry base key for the stickers owned
	private static string StickersPlacedReg = ".Stickers"; // registry base key for the stickers placed
	private static string ChildDetailsReg = ".Child"; // registry base key for the child save data

	public int IdNum; // id number of the child
	public int ImageIdx; // index of the selected child's avatar
	public string Name; // full name of the child
	public string Photo; // local path to the custom child's avatar image
	public Content CurrentContent; // last played content
	public Pack CurrentPack; // last played pack
	public HashSet<Sticker> Stickers = new HashSet<Sticker> (); // list of stickers currently owned

	/// <summary>
	/// Needs a ChildManager in the scene to allocate the id.
	/// </summary>
	public Child()
	{
		// create a new child, assigning it a new id not already taken
		IdNum = SceneMonoSingleton<ChildManager>.Instance.GetNextAvailableId();
	}

	public Child(int i)
	{
		// load a child with the id of i
		var settings = new JsonFx.Json.JsonReaderSettings();
		settings.TypeHintName = "__type";
		string input = PlayerPrefs.GetString (i + ChildDetailsReg);
		// Values are read back in the exact order Save writes them: name, image index, photo, id.
		JsonReader reader = new JsonReader (input, settings);
		Name = reader.Deserialize ().ToString ();
		ImageIdx = reader.Deserialize<int> ();
		Photo = reader.Deserialize<string> ();
		IdNum = reader.Deserialize<int> ();
	}

	public void Delete()
	{
		// remove the child from the registry
		string dir = Application.persistentDataPath + "/Photos";
		// Only a photo stored under the persistent Photos folder is removed.
		if (Directory.Exists (dir)) 
		{
			string path = dir + "/" + Photo;
			if (File.Exists(path))
			{
				File.Delete (path);
			}
		}

		// Only packs listed in PackIds.AllPacks have their sticker keys cleared.
		foreach (var packId in PackIds.AllPacks) 
		{
			PlayerPrefs.DeleteKey (IdNum + packId + StickersOwnedReg);
			PlayerPrefs.DeleteKey (IdNum + packId + StickersPlacedReg);
		}
		PlayerPrefs.DeleteKey (IdNum + ChildDetailsReg);
		PlayerPrefs.Save ();
	}

	public void Save()
	{
		// save all child details to the registry
		var settings = new JsonFx.Json.JsonWriterSettings();
		settings.TypeHintName = "__type";
		StringBuilder output = new StringBuilder();
		JsonWriter writer = new JsonWriter(output, settings);
		writer.Write (Name);
		writer.Write (ImageIdx);
		writer.Write (Photo);
		writer.Write (IdNum);

		PlayerPrefs.SetString (IdNum + ChildDetailsReg, output.ToString ());
		PlayerPrefs.Save ();
	}

	public int NumberOfContentLogsForContent(Content content)
	{
		// Requires CurrentPack, and returns 0 for content never logged.
		string key = IdNum + CurrentPack.packId + content.Path;
		if (PlayerPrefs.HasKey (key)) 
		{
			return PlayerPrefs.GetInt (key);
		} 
		else 
		{
			return 0;
		}
	}

	public void LogContent()
	{
		// increment the current content's log counter by one
		string key = IdNum + CurrentPack.packId + CurrentContent.Path;
		if ( PlayerPrefs.HasKey(key) == true )
		{
			int lastValue = PlayerPrefs.GetInt( key);
			PlayerPrefs.SetInt( key, ++lastValue );
		}
		else
		{
			// The first log for this content starts the count at 1.
			PlayerPrefs.SetInt( key, 1);
		}
		PlayerPrefs.Save ();
	}

	public static bool HasSave(int i)
	{
		// true if the child with id i has saved data in the registry
		return PlayerPrefs.HasKey(i + ChildDetailsReg);
	}

	public void AddStickersObject(Sticker sticker)
	{
		// add the sticker to the list of stickers currently owned
		
		Stickers.Add (sticker);
	}

	public void SaveOwnedStickers()
	{
		// save the list of currently owned stickers to the registry.
		if (CurrentPack != null) 
		{
			var settings = new JsonFx.Json.JsonWriterSettings();
			settings.TypeHintName = "__type";
			StringBuilder output = new StringBuilder();
			JsonWriter writer = new JsonWriter(output, settings);
			// Three values per sticker, in the order LoadOwnedStickers reads them, so changing one
			// side breaks the other.
			foreach (var sticker in Stickers) 
			{
				writer.Write (sticker.Image);
				writer.Write (sticker.ContentTitle);
				writer.Write (sticker.ContentType);
			}

			PlayerPrefs.SetString (IdNum + CurrentPack.packId + StickersOwnedReg, output.ToString ());
			PlayerPrefs.Save ();
		}
	}

	public void LoadOwnedStickers()
	{
		// load the current child's owned stickers from the registry
		// for the currently set pack
		if (Stickers != null) 
		{
			// Clearing first also empties any set a caller took from Stickers earlier.
			Stickers.Clear();
			Stickers = null;
		}
		if (Stickers == null) 
		{
			Stickers = new HashSet<Sticker> ();
		}

		if (CurrentPack != null && PlayerPrefs.HasKey (IdNum + CurrentPack.packId + StickersOwnedReg)) 
		{
			var settings = new JsonFx.Json.JsonReaderSettings();
			settings.TypeHintName = "__type";
			string input = PlayerPrefs.GetString (IdNum + CurrentPack.packId + StickersOwnedReg);
			JsonReader reader = new JsonReader (input, settings);
			while (true) 
			{
				string image = reader.Deserialize<string>();
				// A null image marks the end of the stored values.
				if (image == null)
				{
					break;
				}
                string title = reader.Deserialize<string>();
				string type = reader.Deserialize<string>();
				Sticker sticker = new Sticker() { Image = image, ContentTitle = title, ContentType = type };
				AddStickersObject (sticker);
			}
		}
	}

	public void SavePlacedStickers(List<string> stickerPositions)
	{
		// save the placed stickers for the currently active content
		var settings = new JsonFx.Json.JsonWriterSettings();
		settings.TypeHintName = "__type";
		StringBuilder output = new StringBuilder();
		JsonWriter writer = new JsonWriter(output, settings);
		foreach (var stickerPosition in stickerPositions) 
		{
			writer.Write (stickerPosition);
		}

		// Keyed per pack, not per content, so all content in one pack shares this list.
		// CurrentContent.Pack must be set.
		PlayerPrefs.SetString (IdNum + CurrentContent.Pack.packId + StickersPlacedReg, output.ToString ());
		PlayerPrefs.Save ();
	}

	public List<string> LoadPlacedStickers()
	{
		// load the placed stickers for the current active content
		List<string> stickers = new List<string> ();
		if (PlayerPrefs.HasKey (IdNum + ChildManager.CurrentChild.CurrentContent.Pack.packId + StickersPlacedReg)) 
		{
			var settings = new JsonFx.Json.JsonReaderSettings();
			settings.TypeHintName = "__type";
			string input = PlayerPrefs.GetString (IdNum + ChildManager.CurrentChild.CurrentContent.Pack.packId + StickersPlacedReg);
			JsonReader reader = new JsonReader (input, settings);
			while (true) 
			{
				// Reads until the end of input, and each value is stored as its string form.
				object stickerPosition = reader.Deserialize ();
				if (stickerPosition == null) 
				{
					break;
				}
				stickers.Add(stickerPosition.ToString());
			}
		}
        return stickers;
	}
}
