// Stand-in for the game's server: a small loopback web app answering the routes the game's classes call,
// computed from the request, from the data files in data/ and the placeholder files in uploads/ beside it,
// and from in-memory state (accounts, saves, the Firebase realtime database store, a request counter).
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class GameServer
{
    class Account
    {
        public string uid, password, accessToken, jsonData = "", holder;
    }

    static readonly JsonSerializerOptions Out = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly string Dir = AppContext.BaseDirectory;

    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls(url);
        var app = builder.Build();

        // Fresh state for each app.
        var accounts = new Dictionary<string, Account>();
        var firebase = new JsonObject();
        var requests = 0;
        var gate = new object();

        app.Use(async (context, next) =>
        {
            if (context.Request.Path != "/api/_requests") Interlocked.Increment(ref requests);
            await next();
        });
        app.MapGet("/api/_requests", () => Json(JsonValue.Create(Volatile.Read(ref requests))));

        app.MapGet("/api/game_config", () =>
        {
            var config = Data("game_config.json");
            string maintain = Environment.GetEnvironmentVariable("GAME_SERVER_MAINTAIN");
            string android = Environment.GetEnvironmentVariable("GAME_SERVER_ANDROID_VERSION");
            string ios = Environment.GetEnvironmentVariable("GAME_SERVER_IOS_VERSION");
            if (!string.IsNullOrEmpty(maintain)) config["maintain"] = maintain == "true";
            if (!string.IsNullOrEmpty(android)) config["androidCurrentVersion"] = android;
            if (!string.IsNullOrEmpty(ios)) config["iosCurrentVersion"] = ios;
            return Json(config);
        });

        app.MapGet("/api/utils/date/", () =>
        {
            string date = Environment.GetEnvironmentVariable("GAME_SERVER_DATE");
            return Json(JsonValue.Create(string.IsNullOrEmpty(date) ? DateTime.Now.ToString("yyyy-MM-dd") : date));
        });

        // Accounts and saves.
        app.MapPost("/api/users", async (HttpRequest request) =>
        {
            var body = await Body(request);
            string uid = (string)body["uid"];
            lock (gate)
            {
                if (accounts.ContainsKey(uid)) return Error(400, "このIDはすでに使われています。");
                var account = new Account { uid = uid, password = (string)body["password"], accessToken = Guid.NewGuid().ToString() };
                accounts[uid] = account;
                return Json(new JsonObject { ["uid"] = account.uid, ["accessToken"] = account.accessToken });
            }
        });

        app.MapPost("/api/user_data/push", async (HttpRequest request) =>
        {
            var body = await Body(request);
            lock (gate)
            {
                var account = ByToken(accounts, request);
                if (account == null) return Error(401, "認証に失敗しました。");
                string deviceId = (string)body["deviceId"];
                // A device told that its data went to another device pushes again only after clearing it.
                if ((bool?)Get(firebase, "WONDER_LAND/devices/" + deviceId + "/needCleanData") == true)
                {
                    return Error(403, "データは別の端末に移行されています。");
                }
                if (account.holder != null && account.holder != deviceId)
                {
                    Put(firebase, "WONDER_LAND/devices/" + account.holder, new JsonObject { ["needCleanData"] = true });
                }
                account.holder = deviceId;
                account.jsonData = (string)body["jsonData"] ?? "";
                return Results.Text(account.jsonData, "application/json; charset=utf-8");
            }
        });

        app.MapPost("/api/user_data/clone", async (HttpRequest request) =>
        {
            var body = await Body(request);
            lock (gate)
            {
                if (!accounts.TryGetValue((string)body["uid"] ?? "", out var account) || account.password != (string)body["password"])
                {
                    return Error(400, "IDまたはパスワードが正しくありません。");
                }
                return Json(new JsonObject { ["jsonData"] = account.jsonData });
            }
        });

        app.MapGet("/api/user_data/pull", (HttpRequest request, string deviceId) =>
        {
            lock (gate)
            {
                var account = ByToken(accounts, request);
                if (account == null) return Error(401, "認証に失敗しました。");
                return Json(new JsonObject { ["jsonData"] = account.holder == deviceId ? account.jsonData : "" });
            }
        });

        // Files.
        app.MapPost("/api/utils/getFilesMetaData", async (HttpRequest request) =>
        {
            var body = await Body(request);
            var result = new JsonObject();
            foreach (var file in body["files"].AsArray())
            {
                // The album sends full URLs for some images; the file is looked up by its last path segment.
                string path = FilePath(Path.GetFileName((string)file));
                if (path != null) result[(string)file] = MetaData(path);
            }
            return Json(result);
        });

        app.MapGet("/uploads/{kind}/{name}", (string kind, string name) =>
        {
            string path = Path.Combine(Dir, "uploads", kind, name);
            if ((kind != "images" && kind != "sounds") || !File.Exists(path)) return Error(404, "ファイルが見つかりません。");
            string type = name.EndsWith(".png") ? "image/png" : "audio/mpeg";
            return Results.File(path, type);
        });

        // The main story, built from the template in data/story.json.
        app.MapGet("/api/main_story", () =>
        {
            var template = Data("story.json");
            var episodes = new JsonArray();
            for (int e = 1; e <= (int)template["episodes"]; e++)
            {
                var stories = new JsonArray();
                for (int s = 1; s <= (int)template["storiesPerEpisode"]; s++) stories.Add(MainStory(template, e, s, false));
                episodes.Add(new JsonObject { ["_id"] = e, ["stories"] = stories });
            }
            return Json(new JsonObject { ["episodes"] = episodes });
        });

        app.MapGet("/api/main_story/{episodeId:int}/{storyId:int}", (int episodeId, int storyId) => StoryResult(episodeId, storyId, false));
        app.MapGet("/api/main_story/{episodeId:int}/{storyId:int}/data", (int episodeId, int storyId) => StoryResult(episodeId, storyId, true));
        app.MapGet("/api/main_story/ending/{kind}", (string kind) =>
        {
            if (kind != "normal" && kind != "special") return Error(404, "ストーリーが見つかりません。");
            return Json(Ending(Data("story.json"), kind));
        });

        app.MapGet("/api/main_story/{episodeId:int}/{storyId:int}/cg_images", (int episodeId, int storyId) =>
        {
            var template = Data("story.json");
            var names = new JsonArray();
            foreach (var (e, s) in StoryIds(template))
            {
                if (e > episodeId || (e == episodeId && s > storyId)) break;
                foreach (var cg in MainStory(template, e, s, false)["cgImages"].AsArray()) names.Add((string)cg);
            }
            return Json(names);
        });

        app.MapGet("/api/main_story/cg_images", (int? mainStoryLineId, int? normalEndingLineId, int? specialEndingLineId) =>
        {
            var template = Data("story.json");
            var names = new JsonArray();
            int main = mainStoryLineId ?? 0;
            foreach (var (e, s) in StoryIds(template))
            {
                CgImages(MainStory(template, e, s, true)["lines"], main == -1 ? int.MaxValue : main, names);
            }
            CgImages(Ending(template, "normal")["lines"], normalEndingLineId ?? 0, names);
            CgImages(Ending(template, "special")["lines"], specialEndingLineId ?? 0, names);
            return Json(names);
        });

        // Side stories, announcements, event banners.
        app.MapGet("/api/side_stories", () =>
        {
            var list = Data("side_stories.json").AsArray();
            foreach (var sideStory in list) SideStory(sideStory.AsObject());
            return Json(list);
        });
        app.MapGet("/api/side_stories/{id}", (string id) =>
        {
            var sideStory = FindSideStory(id);
            return sideStory == null ? Error(404, "外伝が見つかりません。") : Json(SideStory(sideStory));
        });
        app.MapGet("/api/side_stories/{id}/cg_images", (string id, int? lineId) =>
        {
            var sideStory = FindSideStory(id);
            if (sideStory == null) return Error(404, "外伝が見つかりません。");
            var names = new JsonArray();
            CgImages(Lines(sideStory["lines"]), lineId ?? 0, names);
            return Json(names);
        });

        app.MapGet("/api/messages", () => Json(Data("messages.json")));
        app.MapGet("/api/messages/latest", () => Json(Data("messages.json")[0]));
        app.MapGet("/api/event_banners", () => Json(Data("event_banners.json")));

        // The Firebase realtime database store: a JSON tree addressed by path.
        app.MapGet("/firebase/{**path}", (string path) =>
        {
            lock (gate)
            {
                return Json(Get(firebase, path));
            }
        });
        app.MapPut("/firebase/{**path}", async (HttpRequest request, string path) =>
        {
            string raw = await new StreamReader(request.Body).ReadToEndAsync();
            var value = JsonNode.Parse(raw);
            lock (gate)
            {
                Put(firebase, path, value);
            }
            return Results.Text(raw, "application/json; charset=utf-8");
        });

        app.MapFallback(() => Error(404, "見つかりません。"));
        return app;
    }

    static IResult StoryResult(int episodeId, int storyId, bool full)
    {
        var template = Data("story.json");
        if (episodeId < 1 || episodeId > (int)template["episodes"] || storyId < 1 || storyId > (int)template["storiesPerEpisode"])
        {
            return Error(404, "ストーリーが見つかりません。");
        }
        return Json(MainStory(template, episodeId, storyId, full));
    }

    static IEnumerable<(int, int)> StoryIds(JsonNode template)
    {
        for (int e = 1; e <= (int)template["episodes"]; e++)
            for (int s = 1; s <= (int)template["storiesPerEpisode"]; s++) yield return (e, s);
    }

    // Story (e, s): line k (1-based) has id ((e - 1) * storiesPerEpisode + (s - 1)) * 10 + k; the choice line's choices have ids lineId * 10 + 1..3.
    static JsonObject MainStory(JsonNode template, int e, int s, bool full)
    {
        string Fill(string text) => text.Replace("{e}", e.ToString()).Replace("{s}", s.ToString());
        bool isVoice = s % (int)template["voiceEvery"] == 0;
        string cgImage = s % (int)template["cgEvery"] == 0 ? Fill((string)template["cgImage"]) : "";
        var story = new JsonObject
        {
            ["_id"] = s, ["episodeId"] = e, ["name"] = Fill((string)template["name"]), ["isVoice"] = isVoice,
            ["cgImages"] = cgImage == "" ? new JsonArray() : new JsonArray(cgImage),
        };
        if (full)
        {
            var lines = new JsonArray();
            int k = 0;
            foreach (var lineTemplate in template["lines"].AsArray())
            {
                k++;
                var line = JsonNode.Parse(Fill(lineTemplate.ToJsonString())).AsObject();
                int lineId = ((e - 1) * (int)template["storiesPerEpisode"] + (s - 1)) * 10 + k;
                line["_id"] = lineId;
                if (isVoice && line["voice"] != null) line["sound"] = (string)line["voice"];
                if (k == (int)template["cgLine"]) line["cgImage"] = cgImage;
                if (k == (int)template["choiceLine"])
                {
                    var choices = new JsonArray();
                    int c = 0;
                    foreach (var choice in template["choices"].AsArray())
                    {
                        c++;
                        choices.Add(new JsonObject { ["_id"] = lineId * 10 + c, ["lineId"] = lineId, ["content"] = (string)choice["content"], ["score"] = (int)choice["score"] });
                    }
                    line["choices"] = choices;
                }
                lines.Add(line);
            }
            AddLinesAndResources(story, Lines(lines));
        }
        return Flags(story, false, false);
    }

    static JsonObject Ending(JsonNode template, string kind)
    {
        var data = template["endings"][kind];
        var lines = Lines(data["lines"]);
        var story = new JsonObject { ["_id"] = 1, ["episodeId"] = 0, ["name"] = (string)data["name"], ["isVoice"] = false, ["cgImages"] = CgImages(lines, int.MaxValue, new JsonArray()) };
        AddLinesAndResources(story, lines);
        return Flags(story, true, kind == "special");
    }

    static JsonObject Flags(JsonObject story, bool isEnding, bool isSpecial)
    {
        story["sideStoryId"] = null;
        story["isPrologueStory"] = false;
        story["isEndingStory"] = isEnding;
        story["isSpecialEnding"] = isSpecial;
        return story;
    }

    static JsonObject SideStory(JsonObject sideStory)
    {
        var prologue = Lines(sideStory["prologueLines"]);
        sideStory["prologueLines"] = prologue;
        AddLinesAndResources(sideStory, Lines(sideStory["lines"]));
        var metaData = sideStory["filesMetaData"].AsObject();
        sideStory["prologueImageResources"] = Resources(prologue, false, metaData);
        sideStory["prologueSoundResources"] = Resources(prologue, true, metaData);
        return sideStory;
    }

    static JsonObject FindSideStory(string id) =>
        Data("side_stories.json").AsArray().Select(n => n.AsObject()).FirstOrDefault(n => (string)n["_id"] == id);

    static void AddLinesAndResources(JsonObject story, JsonArray lines)
    {
        var metaData = new JsonObject();
        story["lines"] = lines;
        story["imageResources"] = Resources(lines, false, metaData);
        story["soundResources"] = Resources(lines, true, metaData);
        story["filesMetaData"] = metaData;
    }

    // A copy of the lines with every Line field, in order ("" or [] where the data leaves one out).
    static JsonArray Lines(JsonNode lines)
    {
        string Text(JsonNode line, string key) => (string)line[key] ?? "";
        return new JsonArray(lines.AsArray().Select(line => (JsonNode)new JsonObject
        {
            ["_id"] = (int)line["_id"], ["name"] = Text(line, "name"), ["content"] = Text(line, "content"), ["background"] = Text(line, "background"),
            ["character"] = Text(line, "character"), ["effect"] = Text(line, "effect"), ["sound"] = Text(line, "sound"), ["cgImage"] = Text(line, "cgImage"),
            ["choices"] = line["choices"]?.DeepClone() ?? new JsonArray(),
        }).ToArray());
    }

    // The distinct image (background, character, CG) or sound names the lines use, with their metadata added to metaData.
    static JsonArray Resources(JsonArray lines, bool sounds, JsonObject metaData)
    {
        var keys = sounds ? new[] { "sound" } : new[] { "background", "character", "cgImage" };
        var names = lines.SelectMany(line => keys.Select(key => (string)line[key])).Where(name => name != "").Distinct().ToList();
        foreach (string name in names)
        {
            string path = FilePath(name);
            if (path != null) metaData[name] = MetaData(path);
        }
        return new JsonArray(names.Select(name => (JsonNode)name).ToArray());
    }

    static JsonArray CgImages(JsonNode lines, int upToLineId, JsonArray names)
    {
        foreach (var line in lines.AsArray())
        {
            if ((string)line["cgImage"] != "" && (int)line["_id"] <= upToLineId) names.Add((string)line["cgImage"]);
        }
        return names;
    }

    static string FilePath(string name)
    {
        foreach (string kind in new[] { "images", "sounds" })
        {
            string path = Path.Combine(Dir, "uploads", kind, name);
            if (name != "" && File.Exists(path)) return path;
        }
        return null;
    }

    static JsonObject MetaData(string path) =>
        new JsonObject { ["lastModified"] = new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds() };

    static Account ByToken(Dictionary<string, Account> accounts, HttpRequest request)
    {
        string token = request.Headers["accessToken"];
        return accounts.Values.FirstOrDefault(a => !string.IsNullOrEmpty(token) && a.accessToken == token);
    }

    static string[] Keys(string path) => (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);

    static JsonNode Get(JsonObject root, string path)
    {
        JsonNode node = root;
        foreach (string key in Keys(path)) node = node is JsonObject o && o.TryGetPropertyValue(key, out var child) ? child : null;
        return node;
    }

    // Replaces the node at path (creating the objects above it); a null value removes it.
    static void Put(JsonObject root, string path, JsonNode value)
    {
        var keys = Keys(path);
        var parent = root;
        foreach (string key in keys[..^1])
        {
            if (parent[key] is not JsonObject child) parent[key] = child = new JsonObject();
            parent = child;
        }
        // Removing a key here leaves the parent objects in place even when they end up empty, so a
        // later read of such a parent gives {}. The Firebase Realtime Database keeps no empty
        // nodes, so the same read there would give null.
        if (value == null) parent.Remove(keys[^1]);
        else parent[keys[^1]] = value;
    }

    static JsonNode Data(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, "data", name)));

    static async Task<JsonNode> Body(HttpRequest request) =>
        JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()) ?? new JsonObject();

    static IResult Json(JsonNode node, int status = 200) =>
        Results.Text(node?.ToJsonString(Out) ?? "null", "application/json; charset=utf-8", statusCode: status);

    static IResult Error(int status, string message) => Json(new JsonObject { ["message"] = message }, status);
}
