/*
 * Tests the game's rules at two levels. UserDataRuleTests call UserData directly in the test
 * assembly's own load context, so they load a JSON save into PlayerPrefs before each case. The
 * second Device part adds reflection helpers that reach types, singletons, screen scripts and
 * private methods inside a device's separate load context. These helpers return dynamic so that
 * tests can use Unity-like members by name. ScreenRuleTests share one device booted to home
 * through the Home fixture. Each case first sets the UserData progress it depends on with
 * Progress, and some cases restore what they swap out, such as a story slot or environment
 * variables.
 */
using System.Reflection;
using Xunit;

/// <summary>
/// The rules of UserData, called directly in the tests' own load context (its statics are shared, so each test loads the state it needs).
/// </summary>
public class UserDataRuleTests
{
    static readonly string data = Directory.CreateTempSubdirectory("rules").FullName;

    /// <summary>
    /// Sets the host and persistent path, stores the JSON in PlayerPrefs under UserData and has the
    /// singleton reload it, so each case starts from the fields it wrote and not from a previous
    /// case's.
    /// </summary>
    static UserData Load(string json)
    {
        Constants.HOST = "http://127.0.0.1";
        UnityEngine.Application.persistentDataPath = data;
        UnityEngine.PlayerPrefs.SetString("UserData", json);
        UserData.instance.LoadUserData();
        return UserData.instance;
    }

    /// <summary>
    /// Columns are kibidango, kibidangoLeft, heart and heartLeft before, then the same four after.
    /// In the first row one kibidango third becomes a heart third, taking heartLeft from 0 to 1. In
    /// the second row two thirds join the one heartLeft third to make a heart, taking heart from 3
    /// to 4 and heartLeft back to 0.
    /// </summary>
    [Theory]
    [InlineData(0, 1, 3, 0, 0, 0, 3, 1)]
    [InlineData(0, 2, 3, 1, 0, 0, 4, 0)] // 1 + 2 thirds make a heart
    [InlineData(0, 0, 3, 2, 0, 0, 3, 2)] // nothing to spend
    public void RecoverStrength(int kibidango, int kibidangoLeft, int heart, int heartLeft, int kibidangoAfter, int kibidangoLeftAfter, int heartAfter, int heartLeftAfter)
    {
        var user = Load($"{{\"kibidango\":{kibidango},\"kibidangoLeft\":{kibidangoLeft},\"heart\":{heart},\"heartLeft\":{heartLeft}}}");
        user.RecoverStrength();
        Assert.Equal((kibidangoAfter, kibidangoLeftAfter, heartAfter, heartLeftAfter), (user.kibidango, user.kibidangoLeft, user.heart, user.heartLeft));
    }

    /// <summary>
    /// Columns are kibidango and kibidangoLeft before, the bonus, then both after. A 2/3 bonus adds
    /// two thirds, so 1 third plus 2 carries into a whole and takes 4 to 5 with no thirds left.
    /// </summary>
    [Theory]
    [InlineData(4, 1, 2f / 3, 5, 0)]
    [InlineData(0, 2, 2f / 3, 1, 1)] // 2 + 2 thirds: a kibidango, 1 third left
    [InlineData(0, 1, 0.5f, 0, 1)] // other amounts add nothing
    public void BonusKibodango(int kibidango, int kibidangoLeft, float bonus, int kibidangoAfter, int kibidangoLeftAfter)
    {
        var user = Load($"{{\"kibidango\":{kibidango},\"kibidangoLeft\":{kibidangoLeft}}}");
        user.BonusKibodango(bonus);
        Assert.Equal((kibidangoAfter, kibidangoLeftAfter), (user.kibidango, user.kibidangoLeft));
    }

    [Theory]
    [InlineData(3, 5, 0)] // clamped, never negative
    public void UseHeart(int heart, int cost, int heartAfter)
    {
        var user = Load($"{{\"heart\":{heart}}}");
        user.UseHeart(cost);
        Assert.Equal(heartAfter, user.heart);
    }

    /// <summary>
    /// The same whole and thirds go into both the kibidango and the heart fields, so one expected
    /// string checks both display methods. A zero whole is dropped when there are thirds, zero
    /// thirds are dropped when there is a whole, and both at zero show 0.
    /// </summary>
    [Theory]
    [InlineData(2, 1, "2 + 1/3")]
    [InlineData(3, 0, "3")]
    [InlineData(0, 2, "2/3")]
    [InlineData(0, 0, "0")]
    public void KibidangoAndHeartDisplays(int whole, int thirds, string text)
    {
        var user = Load($"{{\"kibidango\":{whole},\"kibidangoLeft\":{thirds},\"heart\":{whole},\"heartLeft\":{thirds}}}");
        Assert.Equal(text, user.kibidangoDisplay());
        Assert.Equal(text, user.HeartDisplay());
    }

    /// <summary>
    /// For each of the four line-id setters, a lower id after a higher one is ignored and a higher
    /// one is taken: 10 then 4 leaves 10, and 12 then replaces it.
    /// </summary>
    [Theory]
    [InlineData("main")]
    [InlineData("special")]
    [InlineData("normal")]
    [InlineData("side")]
    public void LastReadLineIdsOnlyMoveForward(string kind)
    {
        var user = Load("{}");
        // read and set pair the getter and setter of one kind, so the same steps check all four.
        // Side stories keep their ids per story, here s1.
        Func<int> read = kind switch
        {
            "main" => () => user.lastReadedMainStoryLineId,
            "special" => () => user.lastReadedSpecialEndingLineId,
            "normal" => () => user.lastReadedNormalEndingLineId,
            _ => () => user.GetLastReadedSideStoryLineId("s1"),
        };
        Action<int> set = kind switch
        {
            "main" => user.SetLastReadedMainStoryLineId,
            "special" => user.SetLastReadedSpecialEndingLineId,
            "normal" => user.SetLastReadedNormalEndingLineId,
            _ => id => user.SetLastReadedSideStoryLineId("s1", id),
        };
        set(10);
        set(4);
        Assert.Equal(10, read());
        set(12);
        Assert.Equal(12, read());
    }

    [Fact]
    public void FirstChoiceOfALineIsKept()
    {
        var user = Load("{}");
        user.AddChoiceSelectedOfLine(7, 71);
        user.AddChoiceSelectedOfLine(7, 72);
        Assert.Equal(71, user.GetChoiceSelectedOfLine(7));
    }

}

/// <summary>
/// Reaching into a booted device: its classes' singletons, a screen's script, any method (private ones too), objects made from JSON.
/// </summary>
public sealed partial class Device
{
    /// <summary>
    /// Searches the assemblies loaded so far into this device's context and takes the first one
    /// that defines the name. First throws if none does.
    /// </summary>
    public Type Type(string name) => context.Assemblies.Select(a => a.GetType(name)).First(t => t != null);

    /// <summary>
    /// Reads the public static field named instance, the singleton each of these game classes
    /// exposes. It is returned as dynamic so members can be used by name across the load-context
    /// boundary.
    /// </summary>
    public dynamic Instance(string type) => Type(type).GetField("instance").GetValue(null);

    public dynamic Game => Instance("GameControllerScript");

    /// <summary>
    /// Reads the named screen field from the game controller, then gets the script component from
    /// that object. The Type comes from the device, because the test assembly's own type would not
    /// match.
    /// </summary>
    public dynamic Script(string screen, string type)
    {
        object game = Game;
        return ((dynamic)game.GetType().GetField(screen).GetValue(game)).GetComponent(Type(type));
    }

    /// <summary>
    /// Overwrites a public static field in the device, such as the host or image path a test
    /// redirects to make requests fail.
    /// </summary>
    public void SetStatic(string type, string field, object value) => Type(type).GetField(field).SetValue(null, value);

    public dynamic Json(string type, string json) => Json(Type(type), json);

    /// <summary>
    /// Builds the device's own JsonHelper.ToObject for the given type, so the object is an instance
    /// of the device's type and not of the test assembly's.
    /// </summary>
    public dynamic Json(Type type, string json) => Type("JsonHelper").GetMethod("ToObject").MakeGenericMethod(type).Invoke(null, new object[] { json });

    /// <summary>
    /// Takes the first instance method, public or private, with the given name and argument count.
    /// Overloads are told apart only by count, not by parameter types.
    /// </summary>
    public static dynamic Invoke(object target, string method, params object[] args) => target.GetType()
        .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        .First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);

    /// <summary>
    /// Calls GetComponentsInChildren with true, which includes inactive children, and returns the
    /// components as dynamic.
    /// </summary>
    public IEnumerable<dynamic> Components(object gameObject, string type) =>
        (IEnumerable<object>)gameObject.GetType().GetMethod("GetComponentsInChildren").MakeGenericMethod(Type(type)).Invoke(gameObject, new object[] { true });
}

/// <summary>
/// Class fixture that boots one server and device and taps past the title once. Every
/// ScreenRuleTests case therefore starts from home and shares that state, and disposing the fixture
/// stops the server.
/// </summary>
public sealed class Home : IDisposable
{
    public readonly Server Server = new Server();
    public readonly Device Phone;

    public Home()
    {
        Phone = new Device(Server);
        Phone.Do("tap ScreenA1Script OnTapScreen");
    }

    public void Dispose() => Server.Dispose();
}

/// <summary>
/// Rules of the screen scripts, called on the scripts of one booted device.
/// </summary>
public class ScreenRuleTests : IClassFixture<Home>
{
    readonly Home home;
    readonly Device phone;

    public ScreenRuleTests(Home home)
    {
        this.home = home;
        phone = home.Phone;
    }

    /// <summary>
    /// Properties, so each use fetches the singleton and script as they stand now.
    /// </summary>
    dynamic User => phone.Instance("UserData");
    dynamic B1 => phone.Script("screenB1", "ScreenB1Script");

    /// <summary>
    /// Writes the progress and completion flags onto the live UserData singleton. The device is
    /// shared, so earlier cases leave their own values behind.
    /// </summary>
    void Progress(int episode, int story, bool again = false, bool doneAll = false, bool normalEndingDone = false, bool specialEndingDone = false)
    {
        var user = User;
        user.currentEpisodeId = episode;
        user.currentStoryId = story;
        user.isReadingMainStoryAgain = again;
        user.isReadingMainStoryDoneAll = doneAll;
        user.isReadingNormalEndingStoryDoneAll = normalEndingDone;
        user.isReadingSpecialEndingStoryDoneAll = specialEndingDone;
    }

    /// <summary>
    /// Columns are voice, ending, special ending, re-reading, special ending done and normal ending
    /// done, then the hearts required. An ending costs nothing only once that same ending is done:
    /// row two is special with the special ending done, and row five is normal with the normal
    /// ending done.
    /// </summary>
    [Theory]
    [InlineData(true, false, false, true, false, false, 0)] // re-reading
    [InlineData(false, true, true, false, true, false, 0)]
    [InlineData(false, true, false, false, true, false, 5)] // the other ending was read, not this one
    [InlineData(false, true, false, true, false, false, 5)] // re-reading does not make an unread ending free
    [InlineData(false, true, false, true, false, true, 0)]
    public void RequiredHeart(bool voice, bool ending, bool special, bool again, bool specialDone, bool normalDone, int hearts)
    {
        Progress(1, 1, again, false, normalDone, specialDone);
        var story = phone.Json("Story", $"{{\"_id\":1,\"episodeId\":1,\"isVoice\":{J(voice)},\"isEndingStory\":{J(ending)},\"isSpecialEnding\":{J(special)}}}");
        Assert.Equal(hearts, (int)B1.GetRequiredHeart(story));
    }

    /// <summary>
    /// JSON needs lowercase booleans, which bool.ToString does not give.
    /// </summary>
    static string J(bool value) => value ? "true" : "false";

    /// <summary>
    /// Columns are the current episode and story, the read story's episode and id, then episode and
    /// story after. Reading story 50 of episode 1 while it is current moves to episode 2, story 1.
    /// </summary>
    [Theory]
    [InlineData(1, 50, 1, 50, 2, 1)] // rolls over to the next episode
    [InlineData(2, 10, 1, 10, 2, 10)] // the same story of an older episode moves nothing
    public void SaveCurrentStoryEpisode(int episode, int current, int readEpisode, int read, int episodeAfter, int currentAfter)
    {
        Progress(episode, current);
        Device.Invoke(B1, "SaveCurrentStoryEpisode", phone.Json("Story", $"{{\"_id\":{read},\"episodeId\":{readEpisode}}}"));
        Assert.Equal((episodeAfter, currentAfter), ((int)User.currentEpisodeId, (int)User.currentStoryId));
    }

    /// <summary>
    /// Columns are the current story, all main stories done, re-reading, ending done and whether
    /// the cached slot is emptied, then the text shown. Story 5 while re-reading shows 0.
    /// </summary>
    [Theory]
    [InlineData(1, false, false, false, false, "1")]
    [InlineData(5, false, true, false, false, "0")]
    [InlineData(5, false, false, false, true, "1")] // a slot the cached main story leaves empty
    public void HeartText(int story, bool doneAll, bool again, bool endingDone, bool emptySlot, string text)
    {
        Progress(1, story, again, doneAll, endingDone);
        var stories = phone.Instance("GameState").mainStory.episodes[0].stories;
        var kept = stories[story - 1];
        // The slot is set to null only for the call and is put back in finally, since GameState is
        // shared with later cases.
        if (emptySlot) stories[story - 1] = null;
        try { Device.Invoke(B1, "RenderHeartRequired"); }
        finally { stories[story - 1] = kept; }
        Assert.Equal(text, (string)B1.heartRequiredText.text);
    }

    /// <summary>
    /// Each letter stands for the tile of episode and story 1-3, 1-5, 2-4, 2-5 and 3-1, where O is
    /// open and L is locked. With episode 2, story 5 current, the three earlier tiles are open, and
    /// the current one and the one after it are locked.
    /// </summary>
    [Theory]
    [InlineData(2, 5, false, false, "OOOLL")]
    public void StoryTilesLock(int episode, int story, bool again, bool doneAll, string expected)
    {
        var tab = phone.Script("screenC2C3", "ScreenC2C3Script").storyTab;
        // C2C3 is opened once and left open; the wait lets the device run its pending work before
        // the tiles are read.
        if (!(bool)phone.Game.screenC2C3.activeSelf) phone.Game.GoToScreenC2C3();
        phone.Do("wait 2");
        Progress(episode, story, again, doneAll);
        tab.GetComponent(phone.Type("StoryTabContentScript")).RefreshStoryImages();
        // Tiles without a story are skipped. Each expected tile is found by its story's episode
        // and id, so a missing tile makes First throw.
        var tiles = phone.Components((object)tab, "StoryImageScript").Where(t => t.GetStory() != null).ToList();
        string locks = string.Concat(new[] { (1, 3), (1, 5), (2, 4), (2, 5), (3, 1) }.Select(id =>
            tiles.First(t => (int)t.GetStory().episodeId == id.Item1 && (int)t.GetStory().identification == id.Item2).activeImage.gameObject.activeSelf ? 'L' : 'O'));
        Assert.Equal(expected, locks);
    }

    /// <summary>
    /// Columns are the normalized position set before the drag ends, the page stored in
    /// screenB1BackgroundIndex and the position snapped to. Five pages sit at 0, 0.25, 0.5, 0.75
    /// and 1, so 0.45 snaps to 0.5 (page 3) and 0.8 snaps to 0.75 (page 4).
    /// </summary>
    [Theory]
    [InlineData(-0.05f, 5, 1f)] // past the first page: wraps to the last
    [InlineData(0.1f, 1, 0f)]
    [InlineData(0.45f, 3, 0.5f)]
    [InlineData(0.8f, 4, 0.75f)]
    [InlineData(0.9f, 5, 1f)]
    [InlineData(1.05f, 1, 0f)] // past the last page: wraps to the first
    public void CarouselSnapsToNearestPage(float dragged, int page, float snapped)
    {
        var carousel = phone.Instance("CharactersScrollViewScript");
        var scroll = carousel.GetComponent(phone.Type("UnityEngine.UI.ScrollRect"));
        scroll.horizontalNormalizedPosition = dragged;
        carousel.OnEndDrag(null);
        Assert.Equal(page, (int)User.screenB1BackgroundIndex);
        Assert.Equal(snapped, (float)scroll.horizontalNormalizedPosition, 3);
    }

    /// <summary>
    /// The gauge is first drawn with 2 hearts and 2 thirds, so each row checks a redraw over an
    /// earlier state. Each digit is the last character of a heart image's sprite name: 3 is full
    /// and 0 is empty. With 0 hearts and 2 thirds the gauge reads 20000.
    /// </summary>
    [Theory]
    [InlineData(0, 2, "20000")]
    [InlineData(5, 1, "33333")] // a full gauge has no room for the third
    public void HeartGauge(int heart, int heartLeft, string levels)
    {
        var gauge = phone.Instance("HeartContainerScript");
        gauge.RenderHearts(2, 2);
        gauge.RenderHearts(heart, heartLeft);
        Assert.Equal(levels, string.Concat(((IEnumerable<dynamic>)gauge.heartImages).Select(i => ((string)i.sprite.name).Last())));
    }

    /// <summary>
    /// Columns are the title, content and link text given, then the title, content and underline
    /// shown. In row two the 19-character title keeps its first 16 characters plus an ellipsis. The
    /// underline is a run of underscores, and an empty link gives none.
    /// </summary>
    [Theory]
    [InlineData("Title", "short text", "ab", "Title", "short text", "___")]
    [InlineData("0123456789abcdefXYZ", "0123456789abcdefghijklmnopqrstuvwxyzABCD", "a1", "0123456789abcdef...", "0123456789abcdefghijklmnopqrstuv...", "____")]
    [InlineData("T", "first\nsecond line is far too long to fit", "", "T", "first\nsecond line is f...", "")]
    [InlineData("T", "a first line that is long\nnext\nthird", "123", "T", "a first line that is long...", "____")]
    public void AnnouncementTextCutAndLinkUnderline(string title, string content, string link, string titleShown, string contentShown, string underline)
    {
        var message = phone.Json("Message", Newtonsoft.Json.JsonConvert.SerializeObject(new { _id = "cut", title, content, linkText = link, webUrl = "", imageUrl = "" }));
        var dialog = phone.Script("screenB1e1", "ScreenB1e1Script");
        // A callback that does nothing is passed, since only the texts are checked.
        dialog.Show(message, (Action<string>)(_ => { }));
        Assert.Equal((titleShown, contentShown, underline), ((string)dialog.title.text, (string)dialog.content.text, (string)dialog.linkTextUnderLine.text));
    }

    /// <summary>
    /// Columns are the screen, id and password, then whether each error shows. An id is first
    /// registered on the server with another password, so a form that passes validation is refused
    /// for the taken id.
    /// </summary>
    [Theory]
    [InlineData("screenA3", "abcdef", "123456", false, false)] // 6 characters pass
    [InlineData("screenA2", "abcdefghijk", "12345", true, true)]
    public void FormChecks(string screen, string id, string password, bool idError, bool passwordError)
    {
        home.Server.Send("/api/users", Newtonsoft.Json.JsonConvert.SerializeObject(new { uid = id, password = "other1" }));
        // Hidden so the check below sees only a notice raised by this form.
        phone.Game.screenNotification.SetActive(false);
        if (screen == "screenA2") phone.Game.GoToScreenA2(); else phone.Game.GoToScreenA3();
        phone.Do("wait 1");
        var form = phone.Script(screen, screen == "screenA2" ? "ScreenA2Script" : "ScreenA3Script");
        form.idInputField.text = id;
        form.passwordInputField.text = password;
        form.ValidateForm();
        phone.Do("wait 1");
        Assert.Equal((idError, passwordError), ((bool)form.idTextError.gameObject.activeSelf, (bool)form.passwordTextError.gameObject.activeSelf));
        // A form that passes asks the server, which refuses the taken id with its message.
        Assert.Equal(!idError && !passwordError, (bool)phone.Game.screenNotification.activeSelf);
        if (!idError && !passwordError) Assert.Equal("このIDはすでに使われています。", (string)phone.Script("screenNotification", "ScreenNotificationScript").messageText.text);
    }

    /// <summary>
    /// The versions and maintenance flag go to the server through these variables. With both
    /// versions at 1.0 and maintenance off, neither the update screen A1a nor the maintenance
    /// screen G opens.
    /// </summary>
    [Theory]
    [InlineData("1.0", "1.0", "false", false, false)]
    public void VersionAndMaintenanceChecks(string android, string ios, string maintain, bool update, bool maintenance)
    {
        try
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_ANDROID_VERSION", android);
            Environment.SetEnvironmentVariable("GAME_SERVER_IOS_VERSION", ios);
            Environment.SetEnvironmentVariable("GAME_SERVER_MAINTAIN", maintain);
            var game = phone.Game;
            game.screenA1a.SetActive(false);
            game.screenG.SetActive(false);
            phone.Instance("GameConfig").CompareVersion(game);
            phone.Instance("GameConfig").CheckIsMaintain(game);
            phone.Do("wait 1");
            Assert.Equal((update, maintenance), ((bool)game.screenA1a.activeSelf, (bool)game.screenG.activeSelf));
        }
        finally
        {
            // Cleared in finally so later tests see no leftover values even when an assertion
            // fails.
            foreach (string name in new[] { "GAME_SERVER_ANDROID_VERSION", "GAME_SERVER_IOS_VERSION", "GAME_SERVER_MAINTAIN" }) Environment.SetEnvironmentVariable(name, null);
        }
    }

    /// <summary>
    /// A one-byte file gets a fixed UTC write time, and the story's filesMetaData gives it a
    /// lastModified that is the row's offset ahead in Unix milliseconds, or no entry at all. Equal
    /// times and a missing entry both keep the file out of the URL list and out of
    /// storyResourceUpdatedOnServer.
    /// </summary>
    [Theory]
    [InlineData(0L, false)]
    [InlineData(null, false)] // no metadata for the file
    public void FileUpdatedOnServerChecks(long? serverAhead, bool updated)
    {
        // The offset is part of the name, so rows write different files; null gives check_.png.
        string name = "check_" + serverAhead + ".png", path = Path.Combine(phone.Data, name);
        File.WriteAllBytes(path, new byte[] { 1 });
        var written = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        File.SetLastWriteTimeUtc(path, written);
        long local = (long)(written - DateTime.UnixEpoch).TotalMilliseconds;
        string meta = serverAhead == null ? "{}" : $"{{\"{name}\":{{\"lastModified\":{local + serverAhead}}}}}";

        var urls = new List<string>();
        // Cleared first because GameState is shared and an earlier case may have added names.
        phone.Instance("GameState").storyResourceUpdatedOnServer.Clear();
        Device.Invoke(B1, "CheckIfFileUpdatedOnServer", phone.Json("Story", "{\"filesMetaData\":" + meta + "}"), phone.Data + "/" + name, name, urls, "url/" + name);
        Assert.Equal(updated, urls.Contains("url/" + name));
        Assert.Equal(updated, (bool)phone.Instance("GameState").storyResourceUpdatedOnServer.Contains(name));
    }

    [Fact]
    public void EmptyChoiceSlotCannotBeChosen()
    {
        // The list type is built from the device's Choice type, so the list JsonHelper returns can
        // be passed to the screen.
        var choices = phone.Json(typeof(List<>).MakeGenericType(phone.Type("Choice")), "[{\"_id\":1,\"lineId\":9,\"content\":\"a\"},{\"_id\":2,\"lineId\":9,\"content\":\"b\"},null]");
        phone.Game.GoToScreenD1b(choices, (Action<int>)(_ => { }));
        var d1b = phone.Script("screenD1b", "ScreenD1bScript");
        Assert.Equal((true, false, ""), ((bool)d1b.buttonChoice2.interactable, (bool)d1b.buttonChoice3.interactable, (string)d1b.textChoice3.text));
        // Closed again so the shared device is not left on D1b.
        phone.Game.screenD1b.SetActive(false);
    }

    /// <summary>
    /// Columns are the story's fields, the score and the flags expected afterwards. A one-line
    /// story is opened over home and a tap ends it. A side story with id s9 marks only that side
    /// story as read.
    /// </summary>
    [Theory]
    [InlineData("\"_id\":50,\"episodeId\":5", 19, "done normal")] // the last main story, read as the current one, unlocks the ending its score earns
    [InlineData("\"sideStoryId\":\"s9\"", 20, "side")]
    public void EndOfStory(string story, int score, string expected)
    {
        Progress(5, 50);
        var user = User;
        user.score = score;
        // All flags are cleared and the read side stories emptied first, so only flags set by this
        // read show up.
        user.isReadingMainStoryDoneAll = user.isUnlockedSpecialEnding = user.isUnlockedNormalEnding = user.isNeedResetUserProcessData = false;
        user.readedSideStoryIds.Clear();
        phone.Game.GoToScreenD1a(phone.Json("Story", "{" + story + ",\"lines\":[{\"_id\":2491,\"name\":\"n\",\"content\":\"c\",\"choices\":[]}]}"), phone.Game.screenB1);
        phone.Do("wait 1", "tap ScreenD1aScript OnTapScreen");
        Assert.False((bool)phone.Game.screenD1a.activeSelf);
        user = User;
        string flags = string.Join(" ", new[] { ((bool)user.isReadingMainStoryDoneAll, "done"), ((bool)user.isUnlockedSpecialEnding, "special"),
            ((bool)user.isUnlockedNormalEnding, "normal"), ((bool)user.isNeedResetUserProcessData, "reset"), ((bool)user.IsReadedSideStory("s9"), "side") }
            .Where(f => f.Item1).Select(f => f.Item2));
        Assert.Equal(expected, flags);
    }
}
