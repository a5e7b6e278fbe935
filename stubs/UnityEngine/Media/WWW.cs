// Stand-in for Unity's WWW (UnityEngine): http(s) fetched with HttpClient in the background (isDone turns true by
// itself, so busy-waiting works), file:// read from disk at once. Yieldable in coroutines until done.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
public class WWW : CustomYieldInstruction, IDisposable {
	static readonly HttpClient http = new HttpClient();
	readonly CancellationTokenSource cancel = new CancellationTokenSource();
	volatile bool done;
	byte[] data;
	string err;
	long received, total;

	public WWW(string url) {
		this.url = url;
		if (string.IsNullOrEmpty(url)) { err = "<url> malformed"; done = true; return; } // as Unity: an error, not an exception
		if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) { Task.Run(Fetch); return; }
		var p = url.Substring(5).TrimStart('/');
		p = Path.IsPathRooted(p) ? p : "/" + p;
		if (!File.Exists(p)) p = Uri.UnescapeDataString(p);
		try { data = File.ReadAllBytes(p); } catch (Exception) { err = "Couldn't open file " + p; }
		done = true;
	}
	async Task Fetch() {
		try {
			using var r = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
			total = r.Content.Headers.ContentLength ?? 0;
			using var s = await r.Content.ReadAsStreamAsync(cancel.Token);
			var m = new MemoryStream(); var buf = new byte[65536]; int n;
			while ((n = await s.ReadAsync(buf, cancel.Token)) > 0) { m.Write(buf, 0, n); Interlocked.Add(ref received, n); }
			data = m.ToArray();
			if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
		} catch (Exception e) { err = e is OperationCanceledException ? "Aborted" : e.GetBaseException().Message; }
		done = true;
	}

	public string url { get; }
	public bool isDone => done;
	public override bool keepWaiting => !done;
	public string error => done ? err : null;
	public byte[] bytes => done && data != null ? data : new byte[0];
	public float progress => done ? 1 : total > 0 ? (float)Interlocked.Read(ref received) / total : 0;
	string FileName => Path.GetFileName(Uri.UnescapeDataString(url.Split('?')[0]));
	public Texture2D texture { get { var t = new Texture2D(2, 2) { name = FileName }; t.LoadImage(bytes); return t; } }
	// a clip named after the file; length from the file when it is a WAV
	public AudioClip GetAudioClip(bool threeD = false, bool stream = false) => AudioClip.FromData(FileName, bytes, done && err == null);
	public void Dispose() { if (!done) cancel.Cancel(); }
}
}
