using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An announcement shown on B1 (B1e1 with an image, B1e2 without). imageUrl is "" or a path under
/// Constants.HOST.
/// </summary>
public class Message
{
    public static Message instance = new Message();

    public string _id;
    public string title;
    public string content;
    public string linkText;
    public string webUrl;
    public string imageUrl;
    public bool isShowCheckbox;
    public bool isShowSideStoryButton;

    public void List(MonoBehaviour context, Action<HttpError, List<Message>> callback)
    {
        ContentRequest.Get(context, "/api/messages", callback);
    }

    /// <summary>
    /// The newest announcement.
    /// </summary>
    public void Get(MonoBehaviour context, Action<HttpError, Message> callback)
    {
        ContentRequest.Get(context, "/api/messages/latest", callback);
    }
}
