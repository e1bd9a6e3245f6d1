using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A story of the main story, an ending, or one built by ScreenB1Script for a side story or its
/// prologue. The episode list carries no lines; GetStoryData brings them with the file lists.
/// </summary>
public class Story
{
    [JsonProperty("_id")]
    public int identification;
    public int episodeId;
    public string name;
    public bool isVoice;
    public List<string> cgImages;
    public List<Line> lines;
    public List<string> imageResources;
    public List<string> soundResources;
    public Dictionary<string, FileMetaData> filesMetaData;
    public string sideStoryId;
    public bool isPrologueStory;
    public bool isEndingStory;
    public bool isSpecialEnding;

    public bool IsHasCGImage()
    {
        return cgImages != null && cgImages.Count > 0;
    }
}
