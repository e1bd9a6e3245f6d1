using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// JSON requests to the game server, run as coroutines of the caller. The callback gets
/// (jsonError, null) or (null, jsonData).
/// </summary>
public class HttpManager
{
    public static HttpManager instance = new HttpManager();

    private HttpManager() { }

    public IEnumerator Get(string url, Action<string, string> callback)
    {
        return Send(UnityWebRequest.Get(url), callback);
    }

    public IEnumerator Post(string url, string json, Action<string, string> callback)
    {
        UnityWebRequest request = new UnityWebRequest(url, "POST");
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
        request.downloadHandler = new DownloadHandlerBuffer();
        return Send(request, callback);
    }

    private IEnumerator Send(UnityWebRequest request, Action<string, string> callback)
    {
        request.SetRequestHeader("Content-Type", "application/json");
        if (!String.IsNullOrEmpty(UserData.instance.accessToken))
        {
            request.SetRequestHeader(Constants.ACCESS_TOKEN_KEY, UserData.instance.accessToken);
        }

        yield return request.SendWebRequest();

        string body = request.downloadHandler == null ? null : request.downloadHandler.text;
        if (String.IsNullOrEmpty(request.error) && request.responseCode < 400)
        {
            callback(null, body);
        }
        else if (!String.IsNullOrEmpty(body))
        {
            // The server's own error body, {"message": ...}.
            callback(body, null);
        }
        else
        {
            // No body (the connection failed): the error text as HttpError JSON.
            callback(JsonHelper.ToJson(new HttpError { message = request.error ?? ("HTTP " + request.responseCode) }), null);
        }
    }
}
