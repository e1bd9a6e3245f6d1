using System.Reflection;
using System.Runtime.Loader;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The server stand-in on a free loopback port, with fresh state.
/// </summary>
public sealed class Server : IDisposable
{
    static readonly HttpClient http = new HttpClient();
    readonly WebApplication app = GameServer.Create("http://127.0.0.1:0");
    public readonly string Url;

    public Server()
    {
        app.StartAsync().Wait();
        Url = app.Urls.First();
    }

    public string Get(string path) => http.GetStringAsync(Url + path).Result;

    public string Send(string path, string json, string token = null)
    {
        var request = new HttpRequestMessage(path.StartsWith("/firebase") ? HttpMethod.Put : HttpMethod.Post, Url + path) { Content = new StringContent(json) };
        if (token != null) request.Headers.Add("accessToken", token);
        return http.Send(request).Content.ReadAsStringAsync().Result;
    }

    public int Requests => int.Parse(Get("/api/_requests"));

    public void Dispose() => app.StopAsync().Wait();
}

/// <summary>
/// One phone: the start (Example) loaded with the game into its own load context, so each device has its own statics,
/// booted with the settings the start reads, and driven by typed commands.
/// </summary>
public sealed partial class Device
{
    sealed class Context : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name is "Example" or "Game" or "Stubs" or "Newtonsoft.Json" ? LoadFromAssemblyPath(path) : null;
        }
    }

    readonly Context context = new Context();
    readonly MethodInfo doCommand;
    public readonly string Data;

    public Device(Server server, string id = "device-1", string data = null, string network = "on")
    {
        Data = data ?? Directory.CreateTempSubdirectory("game").FullName;
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        Environment.SetEnvironmentVariable("GAME_DEVICE_ID", id);
        Environment.SetEnvironmentVariable("GAME_DATA", Data);
        Environment.SetEnvironmentVariable("GAME_NETWORK", network);
        var start = context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Example.dll")).GetType("Start");
        doCommand = start.GetMethod("Do");
        start.GetMethod("Boot").Invoke(null, null);
    }

    /// <summary>
    /// Runs the commands in order and returns what the last one printed.
    /// </summary>
    public string Do(params string[] commands)
    {
        string output = string.Empty;
        foreach (string command in commands) output = (string)doCommand.Invoke(null, new object[] { command });
        return output;
    }

    public string Screen => Do("print");

    /// <summary>
    /// A data folder holding a cached save (the start loads it), for states deep in the game: the given UserData JSON.
    /// </summary>
    public static string CachedSave(string userData, string data = null)
    {
        data ??= Directory.CreateTempSubdirectory("game").FullName;
        File.WriteAllText(Path.Combine(data, "playerprefs.json"), new JObject { ["UserData"] = userData }.ToString());
        return data;
    }

    /// <summary>
    /// The game's save as it stands in PlayerPrefs.
    /// </summary>
    public JObject Save => JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(Data, "playerprefs.json")))["UserData"]);

    /// <summary>
    /// A static member of a type inside this device (stand-ins' own calls, such as the store's).
    /// </summary>
    public object Call(string type, string method, params object[] args) =>
        context.Assemblies.Select(a => a.GetType(type)).First(t => t != null).GetMethod(method).Invoke(null, args);
}
