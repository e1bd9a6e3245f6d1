using System;
using UnityEngine;

/// <summary>
/// A new account on the game server.
/// </summary>
public class User
{
    public string uid;
    public string password;
    public string accessToken;

    public User(string uid, string password)
    {
        this.uid = uid;
        this.password = password;
    }

    /// <summary>
    /// Posts the account; the server answers its uid and accessToken.
    /// </summary>
    public void Create(MonoBehaviour context, Action<HttpError, User> callback)
    {
        string json = JsonHelper.ToJson(new JsonUser(uid, password));
        context.StartCoroutine(HttpManager.instance.Post(Constants.HOST + "/api/users", json, (jsonError, jsonData) => {
            if (jsonError != null)
            {
                callback(JsonHelper.ToObject<HttpError>(jsonError), null);
            }
            else
            {
                callback(null, JsonHelper.ToObject<User>(jsonData));
            }
        }));
    }
}
