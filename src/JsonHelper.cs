/*
 * Converts between objects and JSON through Newtonsoft, using one shared settings object that
 * allows non-public default constructors and leaves date-like strings unparsed.
 */
using Newtonsoft.Json;

public class JsonHelper
{
    // UserData has a private constructor; date-like strings stay strings.
    private static JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        DateParseHandling = DateParseHandling.None
    };

    public static string ToJson(object obj)
    {
        return JsonConvert.SerializeObject(obj, settings);
    }

    public static T ToObject<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json, settings);
    }
}
