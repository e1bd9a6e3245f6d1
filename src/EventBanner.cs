using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A banner of B1's event strip. A tap opens its side story (an id) or, without one, its link.
/// </summary>
public class EventBanner
{
    public static EventBanner instance = new EventBanner();

    public string title;
    public string imageUrl;
    public string link;
    public string sideStory;

    public void List(MonoBehaviour context, Action<HttpError, List<EventBanner>> callback)
    {
        ContentRequest.Get(context, "/api/event_banners", callback);
    }
}
