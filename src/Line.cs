using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One line of a story. Ids grow along the main story, so the highest one read marks progress.
/// Image and sound fields are file names in Application.persistentDataPath, or empty.
/// </summary>
public class Line
{
    [JsonProperty("_id")]
    public int identification;
    public string name;
    public string content;
    public string background;
    public string character;
    public string effect;
    public string sound;
    public List<Choice> choices;
}
