/*
 * Holds the player's saved state in one static instance: story progress, read and purchase
 * records, choices made, and counts of kibidango and hearts kept as whole units plus thirds. The
 * whole object is stored as one JSON string in PlayerPrefs under one key and, when an access token
 * is set, pushed to the server. ResetUserProcessData, ResetHeart, RecoverStrength, UseHeart and
 * BonusKibodango save and sync by themselves. The plain setters and Mark methods only change
 * memory, so a caller must save afterwards. Server calls run as coroutines on a MonoBehaviour the
 * caller passes in and report back through callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using Proyecto26;

using MiniJSON;
using System;

[Serializable]
public class UserData
{
    /// <summary>
    /// The PlayerPrefs key that holds the whole serialized object.
    /// </summary>
    private static string KEY = "UserData";

    /// <summary>
    /// LoadUserData replaces this object, so any reference held elsewhere keeps pointing at the
    /// older one.
    /// </summary>
    public static UserData instance = new UserData();

    private string URL_SYNC_DATA_FROM_SERVER = Constants.HOST + "/api/user_data/clone";
    private string URL_SYNC_DATA_TO_SERVER = Constants.HOST + "/api/user_data/push";
    private string URL_GET_DATA_FROM_SERVER = Constants.HOST + "/api/user_data/pull";
    private string URL_GET_DATE_FROM_SERVER = Constants.HOST + "/api/utils/date/";

    public string uid = string.Empty;
    /// <summary>
    /// A non-empty token counts as logged in. Without one, SyncDataToServer stops after saving
    /// locally.
    /// </summary>
    public string accessToken = string.Empty;

    public int kibidango = 0;
    /// <summary>
    /// Thirds of a kibidango. After BonusKibodango it stays in 0 to 2 if it started there.
    /// </summary>
    public int kibidangoLeft = 0;
    /// <summary>
    /// Thirds of a heart. RecoverStrength turns every three of them into one heart.
    /// </summary>
    public int heartLeft = 0;

    /// <summary>
    /// The server date of the last heart reset, compared as plain text.
    /// </summary>
    public string resetHeartDate = string.Empty;
    public int heart = Constants.MAX_HEART;
    /// <summary>
    /// The page (1 to 5) chosen in the character scroll view.
    /// </summary>
    public int screenB1BackgroundIndex = 1;

    public int currentEpisodeId = 1;
    public int currentStoryId = 1;

    /// <summary>
    /// These three ids only grow, through their setters.
    /// </summary>
    public int lastReadedMainStoryLineId;
    public int lastReadedSpecialEndingLineId;
    public int lastReadedNormalEndingLineId;

    public HashSet<string> preventMessageIds = new HashSet<string>();
    public HashSet<string> purchasedSideStoryIds = new HashSet<string>();
    public HashSet<string> readedSideStoryIds = new HashSet<string>();

    /// <summary>
    /// Line id to choice id. Only the first choice recorded for a line is kept.
    /// </summary>
    public Dictionary<int, int> choiceSelectedOfLine = new Dictionary<int, int>();
    public Dictionary<string, int> lastReadedSideStoryLineIdMap = new Dictionary<string, int>();

    public int score = 0;

    public int watchedVideoPerDayCount = 0;

    public bool isReadingMainStoryDoneAll = false;

    public bool isReadingMainStoryAgain = false;
    public bool isReadingNormalEndingStoryDoneAll = false;
    public bool isReadingSpecialEndingStoryDoneAll = false;

    public bool isUnlockedNormalEnding = false;
    public bool isUnlockedSpecialEnding = false;

    public bool isNeedResetUserProcessData = false;

    private UserData() { }

    /// <summary>
    /// Resets the story position, score and choices, and marks the story as being read again. It
    /// keeps the read-line ids, currencies, purchases and unlocked endings.
    /// </summary>
    public void ResetUserProcessData()
    {
        currentEpisodeId = 1;
        currentStoryId = 1;

        score = 0;

        isReadingMainStoryDoneAll = false;
        isNeedResetUserProcessData = false;

        choiceSelectedOfLine.Clear();

        isReadingMainStoryAgain = true;

        SaveAsJson();
        SyncDataToServer();
    }

    /// <summary>
    /// Lower ids are ignored. For example, 40 and then 35 leaves 40.
    /// </summary>
    public void SetLastReadedMainStoryLineId(int id)
    {
        if (id > lastReadedMainStoryLineId)
        {
            lastReadedMainStoryLineId = id;
        }
    }

    public void SetLastReadedSpecialEndingLineId(int id)
    {
        if (id > lastReadedSpecialEndingLineId)
        {
            lastReadedSpecialEndingLineId = id;
        }
    }

    public void SetLastReadedNormalEndingLineId(int id)
    {
        if (id > lastReadedNormalEndingLineId)
        {
            lastReadedNormalEndingLineId = id;
        }
    }          

    /// <summary>
    /// A story with no entry counts as 0, so an id of 0 or below is never stored.
    /// </summary>
    public void SetLastReadedSideStoryLineId(string sideStoryId, int id)
    {
        int currentLastReadedSideStoryLineId = GetLastReadedSideStoryLineId(sideStoryId);

        if (id > currentLastReadedSideStoryLineId)
        {
            if (lastReadedSideStoryLineIdMap.ContainsKey(sideStoryId))
            {
                lastReadedSideStoryLineIdMap[sideStoryId] = id;
            }
            else
            {
                lastReadedSideStoryLineIdMap.Add(sideStoryId, id);
            }

        }
    }

    public int GetLastReadedSideStoryLineId(string sideStoryId)
    {
        int lastReadedSideStoryLineId = 0;

        if (lastReadedSideStoryLineIdMap.ContainsKey(sideStoryId))
        {
            lastReadedSideStoryLineId = lastReadedSideStoryLineIdMap[sideStoryId];
        }

        return lastReadedSideStoryLineId;
    }

    public bool IsReadedSideStory(string storyId)
    {
        return readedSideStoryIds.Contains(storyId);
    }

    /// <summary>
    /// The Mark and UnMark methods return true only if the set actually changed, as HashSet.Add and
    /// Remove do.
    /// </summary>
    public bool MarkReadedSideStory(string storyId)
    {
        return readedSideStoryIds.Add(storyId);
    }

    public bool IsPurchasedSideStory(string storyId)
    {
        return purchasedSideStoryIds.Contains(storyId);
    }

    public bool MarkPurchasedSideStory(string storyId)
    {
        return purchasedSideStoryIds.Add(storyId);
    }

    public bool UnMarkPurchasedSideStory(string storyId)
    {
        return purchasedSideStoryIds.Remove(storyId);
    }

    public bool IsPreventMessage(string messageId)
    {
        return preventMessageIds.Contains(messageId);
    }

    public bool MarkPreventMessage(string messageId)
    {
        return preventMessageIds.Add(messageId);
    }

    public bool UnMarkPreventMessage(string messageId)
    {
        return preventMessageIds.Remove(messageId);
    }

    public void SetIsReadingMainStoryDoneAll(bool isReadingMainStoryDoneAll)
    {
        this.isReadingMainStoryDoneAll = isReadingMainStoryDoneAll;
    }

    public bool IsReadingMainStoryAgain()
    {
        return this.isReadingMainStoryAgain;
    }

    public bool IsReadingMainStoryDoneAll()
    {
        return this.isReadingMainStoryDoneAll;
    }

    public void SetIsUnlockedNormalEnding(bool isUnlockedNormalEnding)
    {
        this.isUnlockedNormalEnding = isUnlockedNormalEnding;
    }

    public bool IsUnlockedNormalEnding()
    {
        return this.isUnlockedNormalEnding;
    }

    public void SetIsUnlockedSpecialEnding(bool isUnlockedSpecialEnding)
    {
        this.isUnlockedSpecialEnding = isUnlockedSpecialEnding;
    }

    public bool IsUnlockedSpecialEnding()
    {
        return this.isUnlockedSpecialEnding;
    }

    public void AddChoiceSelectedOfLine(int lineId, int choiceId)
    {
        if (!choiceSelectedOfLine.ContainsKey(lineId))
        {
            choiceSelectedOfLine.Add(lineId, choiceId);
        }
    }

    /// <summary>
    /// Returns 0 when no choice is recorded, so use IsThisLineSelectecChoice to tell that apart
    /// from a choice whose id is 0.
    /// </summary>
    public int GetChoiceSelectedOfLine(int lineId)
    {
        int choiceSelected = 0;

        if (choiceSelectedOfLine.ContainsKey(lineId))
        {
            choiceSelected = choiceSelectedOfLine[lineId];
        }

        return choiceSelected;
    }

    public bool IsThisLineSelectecChoice(int lineId)
    {
        return choiceSelectedOfLine.ContainsKey(lineId);
    }

    public void AddScore(int number)
    {
        score += number;
    }

    public int GetWatchedVideoPerDayCount()
    {
        return this.watchedVideoPerDayCount;
    }

    public void SetWatchedVideoPerDay(int count)
    {
        this.watchedVideoPerDayCount = count;
    }

    public void IncreaseWatchedVideoPerDay()
    {
        this.watchedVideoPerDayCount++;
    }

    /// <summary>
    /// Fetches the server date and passes it, or an HttpError parsed from the error body, to the
    /// callback. It changes no field itself.
    /// </summary>
    public void ResetHeartWithTimeFromServer(MonoBehaviour mono, Action<HttpError, string> callback)
    {
        mono.StartCoroutine(HttpManager.instance.Get(URL_GET_DATE_FROM_SERVER, (jsonError, jsonData) => {
            if (jsonError != null)
            {
                Debug.Log("Get Date FromServer Error : " + jsonError);

                HttpError error = JsonHelper.ToObject<HttpError>(jsonError);

                callback.Invoke(error, null);
            }
            else
            {
                Debug.Log("Get Date FromServer Success : " + jsonData);

                string DateResult = JsonHelper.ToObject<string>(jsonData);

                callback.Invoke(null, DateResult);
            }
        }));
    }

    /// <summary>
    /// Any difference between the stored date and currentDate counts, not only a later date. A
    /// refill sets heart to MAX_HEART and zeroes the daily video count. The logged local date plays
    /// no part in the decision. It saves and syncs in both cases.
    /// </summary>
    public void ResetHeart(string currentDate)
    {
        Debug.Log("System.DateTime.Now.Date: " + System.DateTime.Now.Date);

        if (String.IsNullOrEmpty(resetHeartDate) || resetHeartDate != currentDate)
        {
            
            Debug.Log("Reset Heart");
            heart = Constants.MAX_HEART;
            watchedVideoPerDayCount = 0;

            resetHeartDate = currentDate;

        }
        else
        {
            Debug.Log("Heart already reset on today");
        }

        SaveAsJson();
        SyncDataToServer();
    }

    /// <summary>
    /// One whole kibidango buys one heart. With no whole kibidango, 1 or 2 leftover thirds move
    /// into heartLeft. Then every three heart thirds fold into one heart. For example, kibidango 0,
    /// kibidangoLeft 2 and heartLeft 1 gives heartLeft 3, so heart goes up by 1 and heartLeft
    /// becomes 0. A heartLeft of 7 would add 2 hearts and leave 1.
    /// </summary>
    public void RecoverStrength()
    {
        if (kibidango >= 1)
        {
            kibidango--;
            heart = heart + 1;
        }
        else if (kibidangoLeft == 1)
        {
            kibidangoLeft = 0;
            heartLeft = heartLeft + 1;
        }
        else if (kibidangoLeft == 2)
        {
            kibidangoLeft = 0;
            heartLeft = heartLeft + 2;
        }

        if (heartLeft >= 3)
        {
            heart = heart + (heartLeft - heartLeft % 3) / 3;
            heartLeft = heartLeft % 3;
        }

        SaveAsJson();
        UserData.instance.SyncDataToServer(GameControllerScript.instance);
    }

    /// <summary>
    /// Heart stops at 0 and never goes negative. For example, heart 2 and number 3 gives 0.
    /// </summary>
    public void UseHeart(int number)
    {
        if (heart >= number)
        {
            heart = heart - number;
        }
        else {
            heart = 0;
        }

        SaveAsJson();
        UserData.instance.SyncDataToServer(GameControllerScript.instance);
    }

    /// <summary>
    /// The float is matched to the two constants with Mathf.Approximately. Any other value adds
    /// nothing, but the data is still saved and synced.
    /// </summary>
    public void BonusKibodango(float number)
    {
        if (Mathf.Approximately(number, Constants.HEART_1_PER_3))
        {
            kibidangoLeft = kibidangoLeft + 1;
        }
        else if (Mathf.Approximately(number, Constants.HEART_2_PER_3))
        {
            kibidangoLeft = kibidangoLeft + 2;
        }

        // Three thirds make a kibidango. Example: 2 + 2 = 4 gives kibidango +1 and leaves 1.
        if (kibidangoLeft >= 3)
        {
            kibidango = kibidango + 1;
            kibidangoLeft = kibidangoLeft - 3;
        }

        SaveAsJson();
        UserData.instance.SyncDataToServer(GameControllerScript.instance);
    }

    /// <summary>
    /// For example, kibidango 2 with kibidangoLeft 1 shows "2 + 1/3", 0 with 2 shows "2/3", and
    /// both at 0 or below show "0".
    /// </summary>
    public string kibidangoDisplay()
    {
        string text = "0";

        if (kibidango > 0)
        {
            if (kibidangoLeft > 0)
            {
                text = kibidango + " + " + kibidangoLeft + "/3";
            }
            else
            {
                text = kibidango + string.Empty;
            }
        }
        else if (kibidangoLeft > 0)
        {
            text = kibidangoLeft + "/3";
        }
        else
        {

        }   

        return text;
    }

    /// <summary>
    /// Same format as kibidangoDisplay, using heart and heartLeft.
    /// </summary>
    public string HeartDisplay()
    {
        string text = "0";

        if (heart > 0)
        {
            if (heartLeft > 0)
            {
                text = heart + " + " + heartLeft + "/3";
            }
            else
            {
                text = heart + string.Empty;
            }
        }
        else if (heartLeft > 0)
        {
            text = heartLeft + "/3";
        }
        else
        {

        }   

        return text;
    }

    public void SaveAsJson()
    {
        string jsonString = JsonHelper.ToJson(this);

        PlayerPrefs.SetString(KEY, jsonString);
        PlayerPrefs.Save();

        Debug.Log("SaveAsJson jsonString length: " + jsonString.Length);

    }

    /// <summary>
    /// Returns "{}" when nothing has been saved yet.
    /// </summary>
    public string GetAsJson()
    {
        string jsonString = PlayerPrefs.GetString(KEY, "{}");

        Debug.Log("GetAsJson jsonString length: " + (jsonString == null ? 0 : jsonString.Length));

        return jsonString;
    }

    /// <summary>
    /// Sets the static instance from the stored JSON, whichever object this is called on.
    /// </summary>
    public void LoadUserData()
    {
        instance = JsonHelper.ToObject<UserData>(GetAsJson());
    }

    /// <summary>
    /// Overwrites only the stored JSON with a heart value of 5. The object in memory is unchanged
    /// until the next LoadUserData.
    /// </summary>
    public void ClearUserData()
    {
        PlayerPrefs.SetString(KEY, "{\"heart\": 5}");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Posts uid and password. The reply's jsonData field is itself a UserData JSON string, so it
    /// is parsed twice. An empty jsonData gives a callback with both arguments null. This method
    /// does not touch instance.
    /// </summary>
    public void SyncDataFromServer(string uid, string password, MonoBehaviour context, Action<HttpError, UserData> callback)
    {
        JsonUser jsonUser = new JsonUser(uid, password);

        string json = JsonHelper.ToJson(jsonUser);

        context.StartCoroutine(HttpManager.instance.Post(URL_SYNC_DATA_FROM_SERVER, json, (jsonError, jsonData) => {
            if (jsonError != null)
            {
                Debug.Log("SyncDataFromServer Error : " + jsonError);

                HttpError error = JsonHelper.ToObject<HttpError>(jsonError);

                callback.Invoke(error, null);
            }
            else
            {
                Debug.Log("SyncDataFromServer Success : " + jsonData);

                JsonUserData jsonUserDataResult = JsonHelper.ToObject<JsonUserData>(jsonData);

                if (String.IsNullOrEmpty(jsonUserDataResult.jsonData))
                {
                    callback.Invoke(null, null);
                    return;
                }

                UserData userData = JsonHelper.ToObject<UserData>(jsonUserDataResult.jsonData);

                callback.Invoke(null, userData);
            }

        }));

    }

    /// <summary>
    /// Looks up saved data by device id, passed as a query parameter, and hands the parsed UserData
    /// to the callback without touching instance.
    /// </summary>
    public void GetDataFromServer(string deviceId, MonoBehaviour context, Action<HttpError, UserData> callback)
    {

        context.StartCoroutine(HttpManager.instance.Get(URL_GET_DATA_FROM_SERVER + "?deviceId=" + deviceId, (jsonError, jsonData) => {
            if (jsonError != null)
            {
                Debug.Log("GetDataFromServer Error : " + jsonError);

                HttpError error = JsonHelper.ToObject<HttpError>(jsonError);

                callback.Invoke(error, null);
            }
            else
            {
                Debug.Log("GetDataFromServer Success : " + jsonData);

                JsonUserData jsonUserDataResult = JsonHelper.ToObject<JsonUserData>(jsonData);

                UserData userData = JsonHelper.ToObject<UserData>(jsonUserDataResult.jsonData);

                callback.Invoke(null, userData);
            }

        }));
    }

    

    /// <summary>
    /// Uses GameControllerScript.instance as the coroutine host.
    /// </summary>
    public void SyncDataToServer()
    {
        SyncDataToServer(GameControllerScript.instance);
    }

    /// <summary>
    /// Saves first, so the local copy is current even when offline or logged out. It uploads the
    /// stored JSON string wrapped with the device id. Errors are only logged, and the parsed reply
    /// is assigned nowhere, so the object in memory stays as it was.
    /// </summary>
    public void SyncDataToServer(MonoBehaviour context)
    {
        SaveAsJson();

        if (!IsLoggedIn())
        {
            return;
        }

        string userDataJson = JsonHelper.ToJson(new JsonUserData(GetAsJson()));

        Debug.Log("SyncDataToServer Started ...");

        context.StartCoroutine(HttpManager.instance.Post(URL_SYNC_DATA_TO_SERVER, userDataJson, (jsonError, jsonData) => {
            if (jsonError != null)
            {
                Debug.Log("SyncDataToServer Error : " + jsonError);

                HttpError error = JsonHelper.ToObject<HttpError>(jsonError);
            }
            else
            {
                Debug.Log("SyncDataToServer Success : " + jsonData);

                UserData userData = JsonHelper.ToObject<UserData>(jsonData);
            }

        }));
    }


    public bool IsLoggedIn()
    {
        return !String.IsNullOrEmpty(accessToken);
    }
}

/// <summary>
/// Envelope for a UserData carried as a JSON string, together with the device id from
/// Constants.UUID. It is used for uploads and for reading server replies.
/// </summary>
[Serializable]
class JsonUserData
{
    public string jsonData;
    public string deviceId = Constants.UUID;

    public JsonUserData(string jsonData)
    {
        this.jsonData = jsonData;
    }
}
