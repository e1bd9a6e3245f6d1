using Newtonsoft.Json;

/// <summary>
/// One of the three answers ScreenD1bScript offers on a line; its score counts toward the ending.
/// </summary>
public class Choice
{
    [JsonProperty("_id")]
    public int identification;
    public int lineId;
    public string content;
    public int score;
}
