/*
 * A coroutine-driven download operation with success and error callbacks, and three ways to run
 * it. AFDownloadRequestOperation fetches a plain URL with WWW, writes the bytes to TargetFilePath
 * and passes them to OnSuccess. UnityAmpsDownloadRequestOperation first makes sure the asset
 * catalog and shop data are loaded and checks free space through an Android plugin. It then
 * downloads the asset's URL, writes the file and records the catalog version beside it. The
 * WebClient variant downloads straight to the file and polls for completion every half second.
 * Start needs a live MonoBehaviour to host the coroutine, and Pause throws in all three.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Callers set OnSuccess and OnError before Start. None of the three subclasses here read
/// DownloadPath, ShouldOverwrite or DeleteTempFileOnCancel.
/// </summary>
public abstract class DownloadRequestOperation
{
	public delegate void OnSuccessDelegate(DownloadRequestOperation operation, object response);
	public delegate void OnErrorDelegate(DownloadRequestOperation operation, Exception error);

	public OnSuccessDelegate OnSuccess;
	public OnErrorDelegate OnError;

	public string DownloadPath { get; set; }

	public bool ShouldOverwrite { get; set; }

	public bool DeleteTempFileOnCancel { get; set; }

	public string Url { get; protected set; }

	public string TargetFilePath { get; protected set; }
	
	public abstract void Cancel(MonoBehaviour context);

	public abstract void Start(MonoBehaviour context);

	public abstract void Pause();

	public abstract float GetProgress();
}

public class AFDownloadRequestOperation : DownloadRequestOperation
{
    /// <summary>
    /// Kept as a field so GetProgress can report progress while the coroutine waits on it.
    /// </summary>
    private WWW Www;
    
    public AFDownloadRequestOperation(string url, string targetFilePath)
    {
        Url = url;
		TargetFilePath = targetFilePath;
    }
    
    public override void Cancel(MonoBehaviour context)
	{
		throw new NotSupportedException();
	}

	public override void Start(MonoBehaviour context)
	{
		context.StartCoroutine(Download());
	}			

    private IEnumerator Download()
	{
		Www = new WWW(this.Url);

		// Suspends the coroutine until the request finishes, whether or not it fails.
		yield return Www;
		
		if (Www.error != null)
        {
            if (this.OnError != null)
				this.OnError(this, new Exception(Www.error));
        }
		else
		{
			File.WriteAllBytes(TargetFilePath, Www.bytes);

			if (OnSuccess != null)
				this.OnSuccess(this, Www.bytes);
		}

		// Disposed only after the callbacks have returned.
		Www.Dispose();
    }

	public override void Pause()
	{
		throw new NotSupportedException();
	}

	public override float GetProgress()
	{
		// Returns 0 until Start's coroutine has created the request.
		if (Www != null)
			return Www.progress;
        
        return 0;
	}
}

public class AMPServerManagerDelegateEventArgs : EventArgs
{
	public bool Result { get; set; }

	public bool Downloaded { get; set; }

	public string Message { get; set; }

	public string Error { get; set; }
}

public class UnityAmpsDownloadRequestOperation : DownloadRequestOperation
{
	private DMOAssetManager AmpsAssetManager;
	private string fileCode;
	private Coroutine runner;
	private WWW Www;

	public UnityAmpsDownloadRequestOperation(DMOAssetManager AmpsAssetManager, string fileCode, string targetFilePath)
	{
		this.AmpsAssetManager = AmpsAssetManager;
		this.fileCode = fileCode;
		TargetFilePath = targetFilePath;
	}

	public override void Cancel(MonoBehaviour context)
	{
		// Reports the cancel through OnError first, carrying the request's error text if there is
		// a request, and only then stops the coroutine and releases the request.
		if (OnError != null)
			OnError(this, new Exception(Www == null ? null : Www.error));

		context.StopCoroutine(runner);
		if (Www != null)
			Www.Dispose();
		Www = null;
		runner = null;
	}

	public override void Start(MonoBehaviour context)
	{
		runner = context.StartCoroutine(DownloadCoroutine(context));
	}

	/// <summary>
	/// Callback for GetShopItems: replaces the shared CoreData lists with the downloaded shop data.
	/// </summary>
	private void OnMenuPacksDownloaded(List<PackShopItem> packs, List<Bundle> bundles, List<HomeMessage> homeMessages)
	{
		CoreData.PackShopItems = packs;
		CoreData.Bundles = bundles;
		CoreData.HomeMessage = homeMessages;
	}

	private IEnumerator DownloadCoroutine(MonoBehaviour context)
	{
		// The catalog is needed for the size, URL and version lookups below, so it is fetched
		// first when absent.
		if (AmpsAssetManager.Catalog == null)
			yield return context.StartCoroutine(AmpsAssetManager.DownloadCatalogCoroutine());

		if (!AssetsServer.Default.PacksAndBundlesDownloaded())
			yield return context.StartCoroutine(AssetsServer.Default.GetShopItems(context, OnMenuPacksDownloaded, null));

		// Integer division truncates: a 5,767,168-byte asset gives 5 MB, and any file under 1 MB
		// gives 0.
		long fileSizeInMegabytes = AmpsAssetManager.GetSizeForAsset(fileCode) / (1024L * 1024L);

		AndroidJavaClass activityClass = new AndroidJavaClass("com.disney.disneyjuniorplay.plugins.DJPMainActivity");
		AndroidJavaObject pluginActivity = activityClass.CallStatic<AndroidJavaObject>("getInstance");
		// Asks for four times the file size, for example 20 MB for a 5 MB asset. The answer is
		// read back by a separate call.
		pluginActivity.Call("CheckEnoughFreeSpace", fileSizeInMegabytes * 4L);
		bool hasEnoughSpace = pluginActivity.Call<bool>("HasEnoughFreeSpace");
		pluginActivity.Dispose();
		activityClass.Dispose();

		// After the not-enough-space coroutine finishes, the download still goes ahead.
		if (!hasEnoughSpace)
			yield return context.StartCoroutine(SceneMonoSingleton<PackManager>.Instance.NotEnoughFreeSpace());

		string url = AmpsAssetManager.GetUrlForAsset(fileCode);
		Debug.Log("Requesting url: " + url);

		Www = new WWW(url);
		yield return Www;

		if (Www.error != null)
		{
			Debug.Log("DownloadCoroutine 1" + Www.error);
			if (OnError != null)
				OnError(this, new Exception(Www.error));
		}
		else
		{
			Debug.Log("Download successful");
			byte[] bytes = Www.bytes;
			Debug.Log("Downloaded bytes: " + bytes.Length);
			File.WriteAllBytes(TargetFilePath, bytes);
			// the catalog version the pack is installed with, beside the info assets' versions
			string versionPath = Path.Combine(Configuration.GetPacksDirectory(), "Info", fileCode + "_assetVersion");
			// Looks up the catalog entry whose name equals fileCode and writes its version text as
			// the whole file.
			File.WriteAllText(versionPath, AmpsAssetManager.Catalog.Find(asset => asset.assetName == fileCode).assetVersion);

			if (OnSuccess != null)
				OnSuccess(this, null);
		}

		Www.Dispose();
		// Nulling the request makes GetProgress return 0 after completion.
		Www = null;
	}

	public override void Pause()
	{
		throw new NotSupportedException();
	}

	public override float GetProgress()
	{
		if (Www == null)
			return 0;

		return Www.progress;
	}
}

public class UnityAmpsDownloadRequestOperationWithWebClient : DownloadRequestOperation
{
	private DMOAssetManager AmpsAssetManager;
	private string fileCode;
	private Coroutine runner;
	private WebClient webClient;
	/// <summary>
	/// Set from the WebClient progress event as a fraction from 0 to 1, so 45 percent gives 0.45.
	/// </summary>
	private float progress;

	public UnityAmpsDownloadRequestOperationWithWebClient(DMOAssetManager AmpsAssetManager, string fileCode, string targetFilePath)
	{
		this.AmpsAssetManager = AmpsAssetManager;
		this.fileCode = fileCode;
		TargetFilePath = targetFilePath;
	}

	public override void Cancel(MonoBehaviour context)
	{
		// Reports an OperationCanceledException to OnError before stopping the coroutine and
		// cancelling the client.
		if (OnError != null)
			OnError(this, new OperationCanceledException());

		context.StopCoroutine(runner);
		if (webClient != null)
		{
			webClient.CancelAsync();
			webClient.Dispose();
		}
		webClient = null;
		runner = null;
	}

	public override void Start(MonoBehaviour context)
	{
		runner = context.StartCoroutine(DownloadCoroutine(context));
	}

	private IEnumerator DownloadCoroutine(MonoBehaviour context)
	{
		if (AmpsAssetManager.Catalog == null)
			yield return context.StartCoroutine(AmpsAssetManager.DownloadCatalogCoroutine());

		string url = AmpsAssetManager.GetUrlForAsset(fileCode);
		Debug.Log("Requesting url: " + url);

		// Captured by the lambdas below: the completion event sets them, and the loop polls them.
		bool isDone = false;
		Exception error = null;

		webClient = new WebClient();
		webClient.DownloadFileCompleted += (object sender, AsyncCompletedEventArgs e) =>
		{
			error = e.Error;
			isDone = true;
		};
		webClient.DownloadProgressChanged += (object sender, DownloadProgressChangedEventArgs e) =>
		{
			progress = e.ProgressPercentage / 100f;
		};
		// Writes directly to TargetFilePath as data arrives, unlike the WWW variants, which write
		// only after the download ends.
		webClient.DownloadFileAsync(new Uri(url), TargetFilePath);

		// Checks every half second, so completion is noticed up to 0.5 s late.
		while (!isDone)
			yield return new WaitForSeconds(0.5f);
		webClient.Dispose();

		if (error != null)
		{
			Debug.Log("Could not download " + url);
			if (OnError != null)
				OnError(this, error);
		}
		else
		{
			Debug.Log("Download successful");
			if (OnSuccess != null)
				OnSuccess(this, null);
		}
	}

	public override void Pause()
	{
		throw new NotSupportedException();
	}

	public override float GetProgress()
	{
		return progress;
	}
}
