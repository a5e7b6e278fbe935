// Stand-in for Unity's audio (UnityEngine): AudioClip and AudioSource. Nothing is heard: a source keeps its state,
// logs "Play <clip name>" (and "Stop <clip name>" when stopped while playing) and is playing until the clip's length
// has passed on Time.time (or until stopped when looping).
using System;
using System.Text;

namespace UnityEngine {
public sealed class AudioClip : Object {
	AudioClip(string name, float length, bool ready) { this.name = name; this.length = length; isReadyToPlay = ready; }
	public float length { get; }
	public bool isReadyToPlay { get; }
	// a blank named clip (for Resources.Load, LanguageManager.GetAudioClip and the like)
	public static AudioClip CreateBlank(string name, float length = 1f) => new AudioClip(name, length, true);
	internal static AudioClip FromData(string name, byte[] b, bool ready) {
		float length = 1f;
		if (b.Length >= 12 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF" && Encoding.ASCII.GetString(b, 8, 4) == "WAVE") {
			int rate = 0;
			for (int i = 12; i + 8 <= b.Length; ) {
				string id = Encoding.ASCII.GetString(b, i, 4); long size = BitConverter.ToUInt32(b, i + 4);
				if (id == "fmt " && i + 20 <= b.Length) rate = BitConverter.ToInt32(b, i + 16);
				if (id == "data" && rate > 0) { length = (float)Math.Min(size, b.Length - i - 8) / rate; break; }
				i += (int)Math.Min(8 + size + (size & 1), int.MaxValue - i);
			}
		}
		return new AudioClip(name, length, ready);
	}
}

public sealed class AudioSource : Behaviour {
	float start = -1;
	public AudioClip clip { get; set; }
	public float volume { get; set; } = 1;
	public bool loop { get; set; }
	public bool playOnAwake { get; set; } = true;
	public bool isPlaying => start >= 0 && clip != null && (loop || Time.time - start < clip.length);
	public void Play() { if (clip == null) return; start = Time.time; Debug.Log("Play " + clip.name); }
	public void Stop() { if (isPlaying) Debug.Log("Stop " + clip.name); start = -1; }
}
}
