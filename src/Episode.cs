using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One episode of the main story. Its stories come in order, so story id n is stories[n - 1].
/// </summary>
public class Episode
{
    [JsonProperty("_id")]
    public int identification;
    public List<Story> stories = new List<Story>();
}
