/*
 * Starts devices against a local server to check boot behaviour: the title and home screens and
 * the background music, maintenance and version prompts, a missing network, the daily heart
 * refill, and a remote wipe request. The partial Device adds StaticPath so that tests can read
 * static game state by reflection. The tests that change server settings set environment variables
 * before constructing Server and clear them in finally, so that later tests start from the
 * defaults.
 */
using Newtonsoft.Json.Linq;
using Xunit;

public sealed partial class Device
{
    /// <summary>
    /// A static field of a type inside this device, followed along fields and properties: ("SoundControllerScript", "instance.bgmAudioSource.clip.name").
    /// </summary>
    public object StaticPath(string type, string path)
    {
        // Starting from null lets the first step read a static member; each later step reads from
        // the object the previous step returned.
        object value = null;
        // Uses the first loaded assembly that resolves the type name; First throws if none does.
        var current = context.Assemblies.Select(a => a.GetType(type)).First(t => t != null);
        foreach (string name in path.Split('.'))
        {
            var field = current.GetField(name);
            // Fields are tried before properties; a name that is neither makes GetProperty return
            // null and the call throw.
            value = field != null ? field.GetValue(value) : current.GetProperty(name).GetValue(value);
            // The next name is looked up on the runtime type of the value; a null value in the
            // middle of a path makes the next step throw.
            current = value?.GetType();
        }
        return value;
    }
}

public class StartTests
{
    [Fact]
    public void StartShowsTitleOverHomeWithCachedSaveAndMusicThenTapStarts()
    {
        using var server = new Server();
        var phone = new Device(server, data: Device.CachedSave("{\"kibidango\":7}"));
        string screen = phone.Screen;
        Assert.Contains("[screenA1]", screen);
        Assert.Contains("[screenB1]", screen); // B1 built behind A1
        Assert.DoesNotContain("[screenLoading]", screen); // the loading shown over A1 was hidden
        // The path runs through instance, then bgmAudioSource, then clip, then name, which gives
        // the name of the clip that is playing.
        Assert.Equal("Sounds/bgm_01", phone.StaticPath("SoundControllerScript", "instance.bgmAudioSource.clip.name"));
        Assert.Equal(true, phone.StaticPath("SoundControllerScript", "instance.bgmAudioSource.isPlaying"));
        phone.Do("tap ScreenA1Script OnTapScreen");
        screen = phone.Screen;
        Assert.DoesNotContain("[screenA1]", screen);
        Assert.Contains("badgeKibidangoText: \"7\"", screen); // the cached save
        // Tapping the title switches the home music from bgm_01 to bgm_02.
        Assert.Equal("Sounds/bgm_02", phone.StaticPath("SoundControllerScript", "instance.bgmAudioSource.clip.name"));
    }

    [Fact]
    public void MaintenanceShowsGAndOtherVersionPromptsUpdateThatOpensStore()
    {
        // These are read when the Server is built, so they must be set before the constructor
        // runs.
        Environment.SetEnvironmentVariable("GAME_SERVER_MAINTAIN", "true");
        Environment.SetEnvironmentVariable("GAME_SERVER_ANDROID_VERSION", "2.0");
        try
        {
            using var server = new Server();
            var phone = new Device(server);
            string screen = phone.Screen;
            Assert.Contains("[screenG]", screen);
            Assert.Contains("[screenA1a]", screen);
            // Do returns the device's output, which records the store address that was opened.
            Assert.Contains("opened: market://details?id=com.example.toulab", phone.Do("tap ScreenA1aScript OpenStore"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_MAINTAIN", null);
            Environment.SetEnvironmentVariable("GAME_SERVER_ANDROID_VERSION", null);
        }
    }

    [Fact]
    public void NoNetworkShowsUnclosableNoticeAndCallsNoServer()
    {
        using var server = new Server();
        // The request count is taken before the device exists, so an equal count at the end means
        // the device sent no request at all.
        int requests = server.Requests;
        var phone = new Device(server, network: "off");
        string screen = phone.Do("wait 5", "print");
        Assert.Contains("messageText: \"インターネットに接続されていません。通信環境をご確認のうえ、アプリを再起動してください。\"", screen);
        // Only the text from the notification header onward is searched, so a closeButton on
        // another screen does not count; if the header were missing, IndexOf would return -1 and
        // Substring would throw.
        Assert.DoesNotContain("closeButton", screen.Substring(screen.IndexOf("[screenNotification]")));
        Assert.Equal(requests, server.Requests);
    }

    [Fact]
    public void HeartsRefillToFiveOnceForEachServerDate()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_DATE", "2027-03-01");
        try
        {
            using var server = new Server();
            // resetHeartDate is one day before the server date, so booting refills hearts to 5 and
            // clears the video count.
            string data = Device.CachedSave("{\"heart\":1,\"resetHeartDate\":\"2027-02-28\",\"watchedVideoPerDayCount\":15}");
            var phone = new Device(server, data: data);
            Assert.Equal(5, (int)phone.Save["heart"]);
            Assert.Equal(0, (int)phone.Save["watchedVideoPerDayCount"]);
            Assert.Equal("2027-03-01", (string)phone.Save["resetHeartDate"]);
            // Started again on the same date with hearts spent: no second refill.
            Device.CachedSave("{\"heart\":2,\"resetHeartDate\":\"2027-03-01\"}", data);
            Assert.Equal(2, (int)new Device(server, data: data).Save["heart"]);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_DATE", null);
        }
    }

    [Fact]
    public void DeviceNodeSetToCleanWipesSaveShowsTitleAndNoticeAndIsWrittenBack()
    {
        using var server = new Server();
        var phone = new Device(server, data: Device.CachedSave("{\"kibidango\":4}"));
        string node = "/firebase/WONDER_LAND/devices/device-1";
        // The node starts with the flag off, so the later true can only come from the Send.
        Assert.Equal("{\"needCleanData\":false}", server.Get(node));
        phone.Do("tap ScreenA1Script OnTapScreen");
        server.Send(node, "{\"needCleanData\":true}");
        string screen = phone.Do("wait 2", "print");
        Assert.Contains("[screenA1]", screen);
        Assert.Contains("messageText: \"データは他の端末に引き継がれました。\"", screen);
        // A missing key and 0 both pass, because the wipe may remove the field entirely.
        Assert.Equal(0, (int?)phone.Save["kibidango"] ?? 0);
        // After the wipe, the device writes the flag back to false on the node.
        Assert.Equal("{\"needCleanData\":false}", server.Get(node));
    }
}
