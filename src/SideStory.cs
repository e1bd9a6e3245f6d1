using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A side story for sale, with its lines and a free prologue. Urls are paths under Constants.HOST.
/// </summary>
public class SideStory
{
    public static SideStory instance = new SideStory();

    public string _id;
    public string title;
    public int price;
    public string bannerUrl;
    public string imageUrl;
    public string cgImageUrl;
    public List<Line> lines;
    public List<Line> prologueLines;
    public List<string> imageResources;
    public List<string> soundResources;
    public List<string> prologueImageResources;
    public List<string> prologueSoundResources;
    public Dictionary<string, FileMetaData> filesMetaData;

    public void List(MonoBehaviour context, Action<HttpError, List<SideStory>> callback)
    {
        ContentRequest.Get(context, "/api/side_stories", callback);
    }

    public void Get(MonoBehaviour context, string id, Action<HttpError, SideStory> callback)
    {
        ContentRequest.Get(context, "/api/side_stories/" + id, callback);
    }

    /// <summary>
    /// CG image names of this side story's lines read up to lineId.
    /// </summary>
    public void GetCGImagesByLine(MonoBehaviour context, string id, int lineId, Action<HttpError, List<string>> callback)
    {
        ContentRequest.Get(context, "/api/side_stories/" + id + "/cg_images?lineId=" + lineId, callback);
    }
}
