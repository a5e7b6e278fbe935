/*
 * Fetches the server's asset catalog and answers size and URL lookups by asset name.
 * DownloadCatalogCoroutine requests the list, and on success BuildCatalog parses it into Catalog.
 * On a request error Catalog is left as it was, which is null if it was never loaded. The lookup
 * methods return 0 or null until a catalog exists or when no entry matches, so the coroutine must
 * finish first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using JsonFx.Json;

public class DMOAssetManager {

	public static readonly string AppName = "YOUR_AMPS_APP_NAME";
	private const string Device = "android";
	private const string Locale = "ge";
	private const string SizeString = "0768x1024";
	private const string Quality = "hq";

	public DMOAssetManager () { }

	/// <summary>
	/// When the environment variable is set, it replaces the default base URL; the value must end
	/// with a slash because paths are appended directly.
	/// </summary>
	string ServerToUse ()
	{
        return System.Environment.GetEnvironmentVariable("AMPS_SERVER_URL") ?? "https://amps.content-server.example/amps/api/";
	}

	public List<DMOAsset> Catalog { get; private set; }

	public IEnumerator DownloadCatalogCoroutine() {
		var url = ServerToUse () + "listassets/" + AppName
			+ "?deviceModel=" + Device + "&language=" + Locale + "&screenSize=" + 
				SizeString
				+ "&assetQuality=" + Quality + "&api=2";

		Debug.Log ("[DMOAssetManager] request catalog at: " + url);

		var www = new WWW (url);
		yield return www;

		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("DownloadAssetAndUnzip 3" + www.error);
		} else {
			BuildCatalog (www.bytes);
		}

		www.Dispose();
		www = null;

		Debug.Log ("[DMOAssetManager] completed");
	}

	/// <summary>
	/// Expects a root with response.status, which is only logged, and result.data, an array of
	/// objects that become DMOAsset entries in server order.
	/// </summary>
	void BuildCatalog (byte[] jsonBytes)
	{
        var jsonText = Encoding.UTF8.GetString(jsonBytes);
        var jsonReader = new JsonReader (jsonText);
		var dic = jsonReader.Deserialize<Dictionary<string, object>> ();

		var status = dic.Get<Dictionary<string, object>>("response").Get ("status");
		Debug.Log ("BuildCatalog status: " + status);
		var dataDictionaries = dic.Get<Dictionary<string, object>>("result").Get<Dictionary<string, object>[]>("data");
		Catalog = new List<DMOAsset>();

		foreach (var d in dataDictionaries) {
			var asset = DMOAsset.ReadFromDictionary(d);
			Catalog.Add(asset);
		}
	}

	internal long GetSizeForAsset(string assetName)
	{
		if (Catalog == null) {
		return 0;
		}
		// FirstOrDefault takes the first entry with this exact name, so later duplicates are never
		// returned.
		var asset = Catalog.FirstOrDefault(asset1 => asset1.assetName == assetName);

		if (asset == null) {
		Debug.Log("Catalog does not contain an asset with name " + assetName);
		return 0;
		}

		return asset.sizeOnServer;
	}

	internal string GetUrlForAsset(string assetName) {

		if (Catalog == null) {
		return null;
		}
		var asset = Catalog.FirstOrDefault(asset1 => asset1.assetName == assetName);

		if (asset == null) {
		Debug.Log("Catalog does not contain an asset with name " + assetName);
		return null;
		}
		return asset.url;
	}
}
