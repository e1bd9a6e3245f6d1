using System;
using UnityEngine;

/// <summary>
/// One GET of the game's content at Constants.HOST + path, shared by the content classes. A failure
/// gives the HttpError parsed from the error body; a reply that can't be parsed gives (null, null),
/// which the screens show as CANNOT_PARSE_DATA_RESPONSE_FROM_SERVER.
/// </summary>
public class ContentRequest
{
    public static void Get<T>(MonoBehaviour context, string path, Action<HttpError, T> callback)
    {
        context.StartCoroutine(HttpManager.instance.Get(Constants.HOST + path, (jsonError, jsonData) =>
        {
            if (jsonError != null)
            {
                Debug.Log("Get " + path + " Error : " + jsonError);
                callback(JsonHelper.ToObject<HttpError>(jsonError), default(T));
                return;
            }

            T result = default(T);
            try
            {
                result = JsonHelper.ToObject<T>(jsonData);
            }
            catch (Exception e)
            {
                Debug.Log("Get " + path + " Json Convert Error : " + e.Message);
            }
            // Called outside the try, so a fault in the caller's code is not taken for a parse error.
            callback(null, result);
        }));
    }
}
