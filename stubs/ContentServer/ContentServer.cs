// Stand-in for the AMPS content server (the outside asset server the app downloads its catalog,
// shop data and packs from). A small HTTP server on 127.0.0.1 serving a content folder:
//   GET /amps/api/listassets/<app>?...  the catalog, one asset per top-level folder, .zip or other file
//   GET /amps/api/assets/<fileName>      the asset's bytes (folders are zipped on request and cached)
// A folder's asset version is the text of its top-level `version` file (not zipped), else "1".
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public class ContentServer {
	readonly string contentDir = Path.Combine(AppContext.BaseDirectory, "content");
	readonly string cacheDir = Path.Combine(Path.GetTempPath(), "amps-standin-" + Guid.NewGuid().ToString("N"));
	readonly object zipLock = new object();
	HttpListener listener;

	public int Port { get; private set; }
	public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/amps/api/"; } }

	public ContentServer(int port = 0) {
		if (port == 0) {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
	}

	public void Start() {
		if (listener != null) return;
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
		listener.Start();
		var l = listener;
		new Thread(() => Serve(l)) { IsBackground = true, Name = "ContentServer" }.Start();
	}

	// After Stop the port refuses connections (no internet / failed download); the zip cache goes.
	public void Stop() {
		if (listener == null) return;
		listener.Close();
		listener = null;
		lock (zipLock) {
			try { Directory.Delete(cacheDir, true); } catch (DirectoryNotFoundException) { }
		}
	}

	void Serve(HttpListener l) {
		while (l.IsListening) {
			HttpListenerContext ctx;
			try { ctx = l.GetContext(); } catch { return; }
			ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
		}
	}

	void Answer(HttpListenerContext ctx) {
		var path = ctx.Request.Url.AbsolutePath;
		byte[] body = null;
		string type = "application/octet-stream";
		try {
			if (path.StartsWith("/amps/api/listassets/")) {
				body = Encoding.UTF8.GetBytes(Catalog(ctx.Request.QueryString));
				type = "application/json";
			} else if (path.StartsWith("/amps/api/assets/")) {
				var asset = Assets().FirstOrDefault(a => a.FileName == Uri.UnescapeDataString(path.Substring(17)));
				if (asset != null) body = File.ReadAllBytes(FileOf(asset));
			}
		} catch (Exception e) {
			Console.WriteLine("[ContentServer] " + path + ": " + e.Message);
		}
		var resp = ctx.Response;
		resp.StatusCode = body == null ? 404 : 200;
		body = body ?? Encoding.UTF8.GetBytes("not found");
		resp.ContentType = type;
		resp.ContentLength64 = body.Length;
		try { resp.OutputStream.Write(body, 0, body.Length); resp.Close(); } catch { }
	}

	class Asset { public string Name, FileName, Source; public bool IsFolder, IsArchive; }

	List<Asset> Assets() {
		var list = new List<Asset>();
		foreach (var dir in Directory.GetDirectories(contentDir).OrderBy(d => d, StringComparer.Ordinal))
			list.Add(new Asset { Name = Path.GetFileName(dir), FileName = Path.GetFileName(dir) + ".zip", Source = dir, IsFolder = true, IsArchive = true });
		foreach (var file in Directory.GetFiles(contentDir).OrderBy(f => f, StringComparer.Ordinal)) {
			bool zip = file.EndsWith(".zip", StringComparison.OrdinalIgnoreCase);
			list.Add(new Asset { Name = Path.GetFileNameWithoutExtension(file), FileName = Path.GetFileName(file), Source = file, IsArchive = zip });
		}
		return list;
	}

	// The file served for an asset: the file itself, or the folder zipped into the cache.
	string FileOf(Asset a) {
		if (!a.IsFolder) return a.Source;
		var zipPath = Path.Combine(cacheDir, a.FileName);
		lock (zipLock) {
			if (File.Exists(zipPath)) return zipPath;
			Directory.CreateDirectory(cacheDir);
			var tmp = zipPath + ".tmp";
			using (var zip = ZipFile.Open(tmp, ZipArchiveMode.Create)) {
				foreach (var f in Directory.GetFiles(a.Source, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)) {
					var rel = Path.GetRelativePath(a.Source, f).Replace('\\', '/');
					if (rel != "version") zip.CreateEntryFromFile(f, rel);
				}
			}
			File.Move(tmp, zipPath);
		}
		return zipPath;
	}

	string Catalog(System.Collections.Specialized.NameValueCollection query) {
		var data = new List<Dictionary<string, object>>();
		foreach (var a in Assets()) {
			var versionFile = Path.Combine(a.Source, "version");
			long uncompressed = a.IsFolder
				? Directory.GetFiles(a.Source, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length)
				: new FileInfo(a.Source).Length;
			data.Add(new Dictionary<string, object> {
				{ "asset", a.Name },
				{ "assetType", "required" },
				{ "deviceModel", query["deviceModel"] ?? "android" },
				{ "assetQuality", query["assetQuality"] ?? "hq" },
				{ "assetVersion", a.IsFolder && File.Exists(versionFile) ? File.ReadAllText(versionFile).Trim() : "1" },
				{ "screenSize", query["screenSize"] ?? "" },
				{ "fileName", a.FileName },
				{ "fileSize", new FileInfo(FileOf(a)).Length },
				{ "fileSizeUncompressed", uncompressed },
				{ "archive", a.IsArchive },
				{ "extractToSubdirectory", false },
				{ "url", BaseUrl + "assets/" + Uri.EscapeDataString(a.FileName) },
			});
		}
		var answer = new Dictionary<string, object> {
			{ "response", new Dictionary<string, object> { { "status", "ok" }, { "code", 200 } } },
			{ "result", new Dictionary<string, object> { { "data", data } } },
		};
		return JsonSerializer.Serialize(answer);
	}
}
