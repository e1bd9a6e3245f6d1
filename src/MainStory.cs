using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main story: its episodes (stories without lines), and the fetches of one story, its data,
/// the endings and the CG image names.
/// </summary>
public class MainStory
{
    private const string PATH = "/api/main_story";

    public static MainStory instance = new MainStory();

    public List<Episode> episodes = new List<Episode>();

    public void Get(MonoBehaviour context, Action<HttpError, MainStory> callback)
    {
        ContentRequest.Get(context, PATH, callback);
    }

    public void GetStory(MonoBehaviour context, int episodeId, int storyId, Action<HttpError, Story> callback)
    {
        ContentRequest.Get(context, PATH + "/" + episodeId + "/" + storyId, callback);
    }

    /// <summary>
    /// The story with its lines, imageResources, soundResources and filesMetaData.
    /// </summary>
    public void GetStoryData(MonoBehaviour context, int episodeId, int storyId, Action<HttpError, Story> callback)
    {
        ContentRequest.Get(context, PATH + "/" + episodeId + "/" + storyId + "/data", callback);
    }

    public void GetNormalEndingStoryData(MonoBehaviour context, Action<HttpError, Story> callback)
    {
        ContentRequest.Get(context, PATH + "/ending/normal", callback);
    }

    public void GetSpecialEndingStoryData(MonoBehaviour context, Action<HttpError, Story> callback)
    {
        ContentRequest.Get(context, PATH + "/ending/special", callback);
    }

    /// <summary>
    /// CG image names of that story and of all stories before it.
    /// </summary>
    public void GetCGImages(MonoBehaviour context, int episodeId, int storyId, Action<HttpError, List<string>> callback)
    {
        ContentRequest.Get(context, PATH + "/" + episodeId + "/" + storyId + "/cg_images", callback);
    }

    /// <summary>
    /// CG image names of the lines read up to these last-read line ids; mainStoryLineId -1 means
    /// the whole main story (re-reading).
    /// </summary>
    public void GetCGImagesByLine(MonoBehaviour context, int mainStoryLineId, int normalEndingLineId, int specialEndingLineId, Action<HttpError, List<string>> callback)
    {
        ContentRequest.Get(context, PATH + "/cg_images?mainStoryLineId=" + mainStoryLineId + "&normalEndingLineId=" + normalEndingLineId + "&specialEndingLineId=" + specialEndingLineId, callback);
    }
}
