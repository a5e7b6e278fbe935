/*
 * Holds global settings: a screen resolution built when the class is first used, and the device
 * language. The language is read once from the Android default locale, mapped to one of the app's
 * language codes, and cached. Pack directory paths and localization codes are built from that
 * cached value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public static class Configuration {
    /// <summary>
    /// Null until the first GetDeviceLanguage call, then it holds the cached result.
    /// </summary>
    private static string DeviceLanguage;
    public static DeviceResolution Resolution {
        get;
        private set;
    }
    private static readonly string[] _AllLanguages = new string[] {
        "ar", "br", "de", "dk",  "en", "es", "fr", "it",  "nl", "no", "se"
    };
    public static bool IsKFTU = false;
    public const string SplashSceneName = "Splash";
    /// <summary>
    /// Runs before first use of the class, so Resolution is never null when read.
    /// </summary>
    static Configuration() {
        InitResolution();
    }
    public static void InitResolution() {
        Resolution = new DeviceResolution();
    }
    public static string GetDeviceLanguage() {
        if (DeviceLanguage == null) {
            DeviceLanguage = FindDeviceLanguage();
        }
        return DeviceLanguage;
    }
    private static string FindDeviceLanguage() {
        string languageCode = "en";
        // Placeholder used when the locale cannot be read; it matches no country below.
        string languageCountry = "<NONE>";
        try {
            var androidJavaClass = new AndroidJavaClass("java/util/Locale");
            var androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("getDefault");
            languageCode = androidJavaObject.Call<String>("getLanguage");
            languageCountry = androidJavaObject.Call<String>("getCountry");
        }
        catch (Exception ex) {
            Debug.Log(ex);
            Debug.Log(ex.StackTrace);
        }
        Debug.Log("System language: " + languageCode);
        Debug.Log("System country:  " + languageCountry);
        languageCode = languageCode.ToLower();
        languageCountry = languageCountry.ToLower();
        // Latin American Spanish is sent to "ar" before the table. For example, "es" with "mx"
        // returns "ar", while "es" with "es" falls through to the table and gives "es".
        if (languageCode == "es") {
            if (languageCountry == "mx" ||
                languageCountry == "la" ||
                languageCountry == "419" ||
                languageCountry == "ar" ||
                languageCountry == "us") {
                return "ar";
            }
        }
        var mapping = new Dictionary<string, string>();
        mapping.Add("es_ar", "ar");
        mapping.Add("es", "es");
        mapping.Add("pt_br", "br");
        mapping.Add("pt", "br");
        mapping.Add("de", "de");
        mapping.Add("da_dk", "dk");
        mapping.Add("da", "dk");
        mapping.Add("en", "en");
        mapping.Add("fr", "fr");
        mapping.Add("it", "it");
        mapping.Add("nl", "nl");
        mapping.Add("nb_no", "no");
        mapping.Add("se_no", "no");
        mapping.Add("nn_no", "no");
        mapping.Add("smj_no", "no");
        mapping.Add("sma_no", "no");
        mapping.Add("nb", "no");
        mapping.Add("sv-se", "se");
        mapping.Add("se-se", "se");
        mapping.Add("smj-se", "se");
        mapping.Add("sma-se", "se");
        mapping.Add("sv", "se");
        string languageToUse = string.Empty;
        // Only the language code is tested, with a prefix match. "pt" matches "pt" and gives "br",
        // while keys with a country part match only codes that start with them. If several keys
        // match, the last one visited wins.
        foreach (KeyValuePair<string, string> keyValuePair in mapping) {
            if (languageCode.StartsWith(keyValuePair.Key)) {
                languageToUse = keyValuePair.Value;
            }
        }
        Debug.Log("Configuration.FindDeviceLanguage: " + languageToUse);
        // An unmatched code, such as "ja", falls back to "en".
        return languageToUse == string.Empty ? "en" : languageToUse;
    }
    public static string GetPacksDirectory() {
        // For example, this gives persistentDataPath + "/Downloads/en" for English.
        return GetPacksDirectoryWithoutLanguage() + "/" + GetLanguage();
    }
    public static string GetPacksDirectoryWithoutLanguage() {
        return Application.persistentDataPath + "/Downloads";
    }
    public static string GetLanguage() {
        string language = GetDeviceLanguage();
        Debug.Log("Configuration.GetLanguage: " + language);
        return language;
    }
    public static IEnumerable<string> AllLanguages {
        get { return _AllLanguages; }
    }
    internal static string GetResourceResolutionAsString() {
        return "1136x640";
    }
    internal static string GetLocalizationLanguage() {
        string lang = GetLanguage();
        // Turns the app's codes into localization codes. For example, "dk" becomes "da" and "br"
        // becomes "pt-BR", and other codes pass through unchanged.
        switch (lang) {
            case "dk":
                lang = "da";
                break;
            case "ar":
                lang = "es-AR";
                break;
            case "br":
                lang = "pt-BR";
                break;
            case "se":
                lang = "sv";
                break;
        }
        Debug.Log("Configuration.GetLocalizedLanguage: " + lang);
        return lang;
    }
    internal static string GetIAPPlatform() {
        return "Google";
    }
}
