// Stand-in for Unity's Android Java bridge (AndroidJavaClass/AndroidJavaObject): answers the few Java classes the game
// names from this machine (java.util.Locale, the DJPMainActivity plugin); anything else throws, as off-device.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public class AndroidJavaException : Exception {
		public AndroidJavaException(string message) : base(message) {}
	}

	public class AndroidJavaObject : IDisposable {
		readonly string javaClass;
		static bool enoughFreeSpace = true;

		/// <summary>
		/// Unity passes args to the Java constructor; here they are ignored, so a Locale built with
		/// a language still answers with this machine's culture.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) {
			javaClass = className.Replace('/', '.');
			if (javaClass != "java.util.Locale" && javaClass != "com.disney.disneyjuniorplay.plugins.DJPMainActivity")
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className + " (no Android device here)");
		}

		public T Call<T>(string methodName, params object[] args) => (T)Answer(methodName, args, false);
		public void Call(string methodName, params object[] args) => Answer(methodName, args, false);
		public T CallStatic<T>(string methodName, params object[] args) => (T)Answer(methodName, args, true);
		public void Dispose() {} // no Java reference to release off-device

		object Answer(string method, object[] args, bool isStatic) {
			var culture = CultureInfo.CurrentCulture;
			switch ((javaClass.Substring(javaClass.LastIndexOf('.') + 1), method, isStatic)) {
			case ("Locale", "getDefault", true): return new AndroidJavaObject(javaClass);
			case ("Locale", "getLanguage", false): return culture.Name == "" ? "en" : culture.TwoLetterISOLanguageName;
			case ("Locale", "getCountry", false): return culture.Name.Contains('-') ? new RegionInfo(culture.Name).TwoLetterISORegionName : "";
			case ("DJPMainActivity", "getInstance", true): return new AndroidJavaObject(javaClass);
			case ("DJPMainActivity", "getVersionName", true): return Environment.GetEnvironmentVariable("APP_VERSION_NAME") is string v && v != "" ? v : "1.0";
			case ("DJPMainActivity", "HasCameraPermission", false): return true;
			case ("DJPMainActivity", "RequestCameraPermission", false): return null;
			case ("DJPMainActivity", "CheckEnoughFreeSpace", false):
				enoughFreeSpace = FreeBytes(Application.persistentDataPath) >= Convert.ToInt64(args[0]) * 1024L * 1024L;
				return null;
			case ("DJPMainActivity", "HasEnoughFreeSpace", false): return enoughFreeSpace;
			default: throw new AndroidJavaException("java.lang.NoSuchMethodError: " + javaClass + "." + method + " (no Android device here)");
			}
		}

		// free space of the drive (mount) holding the folder
		static long FreeBytes(string folder) {
			string path = Path.GetFullPath(folder);
			var drive = DriveInfo.GetDrives().Where(d => path.StartsWith(d.RootDirectory.FullName)).OrderByDescending(d => d.RootDirectory.FullName.Length).First();
			return drive.AvailableFreeSpace;
		}
	}

	/// <summary>
	/// Unity's AndroidJavaClass reaches any class's static members; here it passes the same
	/// two-name check as objects.
	/// </summary>
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {}
	}
}
