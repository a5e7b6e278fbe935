/*
 * Holds one catalog entry's metadata as read from the server's asset list. ReadFromDictionary is
 * the only code that fills the private setters, mapping JSON keys to properties, and ToString
 * flattens most fields into one line for logging. Only url can be set from outside the class.
 */
using System;
using System.Collections.Generic;

public class DMOAsset {
	public DMOAsset () { }

	public String assetName { get; private set; }

	public String assetVersion { get; private set; }

	public String assetQuality { get; private set; }

	public String userAssetType { get; private set; }

	public String device { get; private set; }

	public String fileName { get; private set; }

	public String locale { get; private set; }

	public String screenSize { get; private set; }

	public long sizeOnServer { get; private set; }

	public const int kFileSizeUnknown = 0;
	public long fileSizeUncompressed { get; private set; }

	public bool isArchive { get; private set; }

	public bool isVerified { get; private set; }

	public bool extractToSubdirectory { get; private set; }

	public DMOAsset.DeploymentType deploymentType { get; private set; }

	public bool isDownloaded { get; private set; }

	public String url { get; set; }

	public enum DeploymentType {
		AssetTypeEmbedded,
		AssetTypeRequired,
		AssetTypeOptional,
		AssetTypePremium
	};

	public const string DMO_Undefined = "Undefined";

	/// <summary>
	/// Leaves out url and deploymentType.
	/// </summary>
	public override string ToString() {
		return "DMOAsset [" +
		"asset=" + assetName + ", ver=" + assetVersion + ", quality=" + assetQuality +
				", type=" + userAssetType + ", device=" + device + ", name=" + fileName +
				", size=" + sizeOnServer + ", sizeUncomp=" + fileSizeUncompressed + ", language=" + locale +
				", screenSize=" + screenSize + ", isArchive=" + isArchive +
				", extractToSubdirectory=" + extractToSubdirectory + ", isDownloaded=" + isDownloaded +
				", isVerified=" + isVerified + "]";
	}

	/// <summary>
	/// Keys map as follows: asset to assetName, assetType to userAssetType, deviceModel to device,
	/// fileSize to sizeOnServer, and archive to isArchive. Both sizes are read as int and widened
	/// to long. Locale, deploymentType, isVerified and isDownloaded are not read here, so they keep
	/// their defaults of null, AssetTypeEmbedded and false.
	/// </summary>
	internal static DMOAsset ReadFromDictionary(Dictionary<string, object> dic){

        return new DMOAsset
        {
        assetName = dic.Get("asset"),
        userAssetType = dic.Get("assetType"),
        device = dic.Get("deviceModel"),
        assetQuality = dic.Get("assetQuality"),
        assetVersion = dic.Get("assetVersion"),
        screenSize = dic.Get("screenSize"),
        fileName = dic.Get("fileName"),
        sizeOnServer = dic.Get<int>("fileSize"),
        fileSizeUncompressed = dic.Get<int>("fileSizeUncompressed"),
        isArchive = dic.Get<bool>("archive"),
        extractToSubdirectory = dic.Get<bool>("extractToSubdirectory"),
        url = dic.Get("url")
        };
	}	
}
