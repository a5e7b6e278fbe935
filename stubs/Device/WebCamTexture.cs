// Stand-in for Unity's camera access (WebCamTexture, WebCamDevice): one front-facing camera giving a blank frame.
namespace UnityEngine {
	public struct WebCamDevice {
		public string name { get; internal set; }
		public bool isFrontFacing { get; internal set; }
	}

	public class WebCamTexture : Texture {
		public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Front camera (stand-in)", isFrontFacing = true } };

		public WebCamTexture(string deviceName) { name = deviceName; width = 640; height = 480; }
		public bool isPlaying { get; private set; }
		public int videoRotationAngle => 0;

		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;

		// a blank (grey) frame
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
			var frame = new Color[System.Math.Max(0, blockWidth * blockHeight)];
			System.Array.Fill(frame, new Color(0.5f, 0.5f, 0.5f));
			return frame;
		}
	}
}
