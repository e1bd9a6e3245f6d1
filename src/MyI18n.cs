/*
 * Looks up translated messages by key. The current locale's JSON dictionary is loaded on first use
 * and loaded again whenever the Mgl locale has changed since the last call. The static key
 * constants are spelled the same as their values, so an untranslated message shows its own key
 * name.
 */
using System.Collections.Generic;
using Mgl;
using UnityEngine;

/// <summary>
/// The game's messages for the locale set with I18n.SetLocale, read from Resources/Locales/&lt;locale&gt;.json.
/// </summary>
public class MyI18n
{
    public static MyI18n instance = new MyI18n();

    public static string CANNOT_CONNECT_TO_SERVER = "CANNOT_CONNECT_TO_SERVER";
    public static string CANNOT_PARSE_DATA_RESPONSE_FROM_SERVER = "CANNOT_PARSE_DATA_RESPONSE_FROM_SERVER";
    public static string DATA_IS_MISSING = "DATA_IS_MISSING";
    public static string DOWNLOAD_DATA_ERROR = "DOWNLOAD_DATA_ERROR";
    public static string IN_DEVELOPMENT = "IN_DEVELOPMENT";
    public static string NO_INTERNET_CONNECTION = "NO_INTERNET_CONNECTION";
    public static string PURCHASE_FAILED = "PURCHASE_FAILED";
    public static string REACHED_MAX_WATCH_VIDEO_PER_DAY = "REACHED_MAX_WATCH_VIDEO_PER_DAY";
    public static string STORY_DATA_IS_NULL = "STORY_DATA_IS_NULL";
    public static string SYNCHRONIZED_TO_ORHER_DEVICE = "SYNCHRONIZED_TO_ORHER_DEVICE";
    public static string VIDEO_IS_NOT_READY = "VIDEO_IS_NOT_READY";

    /// <summary>
    /// The locale that messages was last loaded for, compared against the current locale on every
    /// lookup.
    /// </summary>
    private string locale;
    private Dictionary<string, string> messages = new Dictionary<string, string>();

    private MyI18n() { }

    /// <summary>
    /// The message for key; the key itself when the locale has none.
    /// </summary>
    public string __(string key)
    {
        // Because this is checked on each call, a locale switch takes effect on the next lookup
        // without any reset call.
        if (locale != I18n.GetLocale())
        {
            locale = I18n.GetLocale();
            TextAsset textAsset = Resources.Load<TextAsset>("Locales/" + locale);
            // A missing locale resource leaves an empty dictionary, so every key then falls back
            // to itself.
            messages = textAsset == null ? new Dictionary<string, string>() : JsonHelper.ToObject<Dictionary<string, string>>(textAsset.text);
        }
        string message;
        return messages.TryGetValue(key, out message) ? message : key;
    }
}
