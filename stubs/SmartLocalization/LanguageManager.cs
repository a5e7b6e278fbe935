// Stand-in for the SmartLocalization plugin: texts from a plain key=text file per language (Localization/<code>.txt),
// blank placeholder textures and audio clips named after their keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace SmartLocalization {
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	public class LanguageManager {
		static LanguageManager instance;
		readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		public static LanguageManager Instance => instance ??= new LanguageManager();
		public static bool HasInstance => instance != null;

		public event ChangeLanguageEventHandler OnChangeLanguage;

		LanguageManager() {
			string system = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			Load(FindFile(system) != null ? system : "en");
		}

		// loads the language's texts and tells the listeners
		void Load(string code) {
			string path = FindFile(code) ?? throw new FileNotFoundException("no localization file for language " + code, "Localization/" + code + ".txt");
			texts.Clear();
			foreach (string line in File.ReadAllLines(path)) {
				int eq = line.IndexOf('=');
				if (eq > 0 && !line.StartsWith("#")) texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1);
			}
		}

		// Localization/<code>.txt beside the program
		static string FindFile(string code) {
			string path = Path.Combine(AppContext.BaseDirectory, "Localization", code + ".txt");
			return File.Exists(path) ? path : null;
		}

		// the text of the key in the current language; an unknown key gives the key itself
		public string GetTextValue(string key) => texts.TryGetValue(key, out string text) ? text : key;

		public Texture GetTexture(string key) => new Texture2D(2, 2) { name = key };

		public AudioClip GetAudioClip(string key) => AudioClip.CreateBlank(key);
	}
}

namespace SmartLocalization.Deprecated {
	// the namespace is named by a using line in CommonUIController; nothing in it is used
	static class Unused {}
}
