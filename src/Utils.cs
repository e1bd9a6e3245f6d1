/*
 * Static helpers for screen geometry, UI layout, colours, time, the first-launch flag, input
 * checks and opening links. Every ratio check derives from ScreenRatio, which is width over height
 * in portrait, so a taller phone gives a smaller number. GetScale repeats the CanvasScaler blend
 * so layout code can work with the same scale a canvas would use.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace MyUtils
{
    public static class Utils
    {
        /// <summary>
        /// PlayerPrefs key for the first-launch flag: an absent key means first open, and
        /// SetFirstOpened writes 0.
        /// </summary>
        private static string FIRST_OPEN_KEY = "IS_FIRST_OPEN";

        /// <summary>
        /// Width over height: 1080x1920 gives 0.5625, a 2:1 phone 0.5, a 4:3 tablet 0.75.
        /// </summary>
        public static float ScreenRatio()
        {
            return (float)Screen.width / Screen.height;
        }

        /// <summary>
        /// 2:1 (16:8) phones and taller, such as the iPhone X.
        /// </summary>
        public static bool Is1608ScreenRatio()
        {
            // A 1125x2436 screen gives about 0.462, so this returns true, while 1080x1920 gives
            // 0.5625, so it returns false.
            return ScreenRatio() <= 0.5f;
        }

        /// <summary>
        /// Short screens, from 3:2 to 4:3.
        /// </summary>
        public static bool Is0403ScreenRatio()
        {
            // The threshold is about 0.657, so 1536x2048 (0.75) and 640x960 (0.667) pass while a
            // 16:9 screen does not.
            return ScreenRatio() >= 2f / 3f - 0.01f;
        }

        /// <summary>
        /// Exactly 4:3.
        /// </summary>
        public static bool Is0403ScreenRatioRight()
        {
            return Mathf.Abs(ScreenRatio() - 0.75f) < 0.01f;
        }

        /// <summary>
        /// Exactly 3:2.
        /// </summary>
        public static bool Is0302SreenRatio()
        {
            return Mathf.Abs(ScreenRatio() - 2f / 3f) < 0.01f;
        }

        public static int GetScreenWidth()
        {
            return Screen.width;
        }

        public static int GetScreenHeight()
        {
            return Screen.height;
        }

        /// <summary>
        /// The canvas scale for a reference resolution and a width/height match, as CanvasScaler does.
        /// </summary>
        public static float GetScale(Vector2 referenceScreen, float match)
        {
            // Example: with reference 1080x1920, screen 540x960 and match 0.5, the result is
            // 0.5^0.5 x 0.5^0.5 = 0.5; match 0 uses width only and match 1 uses height only.
            return Mathf.Pow(Screen.width / referenceScreen.x, 1 - match) * Mathf.Pow(Screen.height / referenceScreen.y, match);
        }

        public static void MoveUp(GameObject gameObject, float distance)
        {
            gameObject.transform.localPosition += new Vector3(0, distance, 0);
        }

        public static void MoveDown(GameObject gameObject, float distance)
        {
            // Negating the distance moves the object along local y in the opposite direction.
            MoveUp(gameObject, -distance);
        }

        public static void PreserveAspectRatioRawImage(RawImage rawImage, AspectRatioFitter.AspectMode aspectMode)
        {
            AspectRatioFitter fitter = rawImage.GetComponent<AspectRatioFitter>();
            // The fitter is added on first use and reused by later calls.
            if (fitter == null)
            {
                fitter = rawImage.gameObject.AddComponent<AspectRatioFitter>();
            }
            fitter.aspectMode = aspectMode;
            // Without a texture the previous aspectRatio stays; a 1920x1080 texture gives about
            // 1.778.
            if (rawImage.texture != null)
            {
                fitter.aspectRatio = (float)rawImage.texture.width / rawImage.texture.height;
            }
        }

        /// <summary>
        /// "431308" (RRGGBB, an optional leading #) to an opaque Color.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            hex = hex.TrimStart('#');
            // Each pair is parsed as base 16 and divided by 255, so FF8000 gives (1, about 0.502,
            // 0); fewer than six digits after the # makes Substring throw.
            return new Color(Convert.ToInt32(hex.Substring(0, 2), 16) / 255f, Convert.ToInt32(hex.Substring(2, 2), 16) / 255f, Convert.ToInt32(hex.Substring(4, 2), 16) / 255f, 1f);
        }

        public static Color ColorTransparent()
        {
            return new Color(1f, 1f, 1f, 0f);
        }

        public static string GetFileNameFromPath(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, the unit of the server's lastModified.
        /// </summary>
        public static double GetMilliseconds(DateTime dateTime)
        {
            // Local or unspecified times are converted to UTC first, and one second after the
            // epoch gives 1000.
            return (dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public static bool IsEqualInstance(GameObject a, GameObject b)
        {
            // Returns false when either object is null, including when both are null; otherwise it
            // compares Unity instance ids.
            return a != null && b != null && a.GetInstanceID() == b.GetInstanceID();
        }

        public static bool IsFirstOpen()
        {
            // Defaults to 1 when the key has never been written, so a fresh install reads as a
            // first open.
            return PlayerPrefs.GetInt(FIRST_OPEN_KEY, 1) == 1;
        }

        public static void SetFirstOpened()
        {
            PlayerPrefs.SetInt(FIRST_OPEN_KEY, 0);
            // Saved at once so the flag survives a crash that happens before Unity's own save on
            // quit.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Only Latin letters and digits (ids and passwords).
        /// </summary>
        public static bool IsLatin(string text)
        {
            // The * lets an empty string pass, and a null text throws.
            return Regex.IsMatch(text, "^[A-Za-z0-9]*$");
        }

        public static bool IsNetworkReachable()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static void OpenLink(string url)
        {
            Application.OpenURL(url);
        }

        public static void OpenStore(string packageId)
        {
            // iPhone builds open the App Store web address, and every other platform opens the
            // market: scheme used by Google Play.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.OpenURL("https://apps.apple.com/app/" + packageId);
            }
            else
            {
                Application.OpenURL("market://details?id=" + packageId);
            }
        }
    }
}
