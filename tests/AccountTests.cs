/*
 * Each test drives whole account flows through scripted Device sessions against its own Server,
 * then checks both the printed screens and the save the server holds. Register goes from
 * ScreenA1's sync button to the A3 registration form, and Restore to A2's form; each ends by
 * printing the screen. Stored reads an account's save back through the clone route, so a test can
 * compare it with the device's own Save. Passing an earlier device's Data to a new Device stands
 * for restarting the app on the same phone.
 */
using Newtonsoft.Json.Linq;
using Xunit;

public sealed partial class Device
{
    /// <summary>
    /// A1 -> A2 -> A3, the id and password typed, the form sent.
    /// </summary>
    public string Register(string id, string password) => Do("tap ScreenA1Script OnSynDataButtonClicked", "tap ScreenA2Script OnRegisterButtonClicked",
        "type idInputField " + id, "type passwordInputField " + password, "tap ScreenA3Script ValidateForm", "print");

    /// <summary>
    /// Unlike Register, this skips A2's register button and submits A2's own form, so the id and
    /// password are used to restore an existing account.
    /// </summary>
    public string Restore(string id, string password) => Do("tap ScreenA1Script OnSynDataButtonClicked",
        "type idInputField " + id, "type passwordInputField " + password, "tap ScreenA2Script ValidateForm", "print");
}

public class AccountTests
{
    /// <summary>
    /// The clone route returns the save as a JSON string in jsonData, so the reply is parsed once
    /// and that string is parsed again.
    /// </summary>
    static JObject Stored(Server server, string id, string password) =>
        JObject.Parse((string)JObject.Parse(server.Send("/api/user_data/clone", "{\"uid\":\"" + id + "\",\"password\":\"" + password + "\"}"))["jsonData"]);

    [Fact]
    public void RegisterCreatesAccountPushesDataAndShowsIdAndPassword()
    {
        using var server = new Server();
        var phone = new Device(server);
        // The form rejects these values, so the device stays on A3 with both error labels shown;
        // valid values typed into the same form then move it on to A3a.
        string form = phone.Register("ab", "pass-1");
        Assert.Contains("[screenA3]", form);
        Assert.Contains("idTextError", form);
        Assert.Contains("passwordTextError", form);
        string screen = phone.Do("type idInputField player1", "type passwordInputField secret1", "tap ScreenA3Script ValidateForm", "print");
        Assert.Contains("[screenA3a]", screen);
        Assert.Contains("idTextValue: \"player1\"", screen);
        Assert.Contains("passwordTextValue: \"secret1\"", screen);
        Assert.NotEqual("", (string)phone.Save["accessToken"]);
        // Matching tokens show that registering pushed the new save, token included, to the server
        // under the typed id.
        Assert.Equal((string)phone.Save["accessToken"], (string)Stored(server, "player1", "secret1")["accessToken"]);
    }

    [Fact]
    public void RestoreClonesServerDataAndResetsHearts()
    {
        using var server = new Server();
        // This account is made straight through /api/users and never has data pushed to it, so
        // restoring it shows the handed-over message instead of a save.
        server.Send("/api/users", "{\"uid\":\"nodata1\",\"password\":\"secret1\"}");
        var first = new Device(server, "device-1");
        first.Register("player1", "secret1");
        first.Do("tap ScreenA3aScript OnOkButtonClicked", "tap ScreenA1Script OnTapScreen", "tap ScreenB1Script OnGetKibidangClick", "tap ScreenB1dScript OnWatchVideoButtonClicked");
        var second = new Device(server, "device-2");
        string screen = second.Restore("abc", "secret1");
        Assert.Contains("idTextError", screen);
        Assert.DoesNotContain("passwordTextError", screen);
        Assert.Contains("IDまたはパスワードが正しくありません。", second.Do("type passwordInputField wrong11", "tap ScreenA2Script ValidateForm", "type idInputField player1", "tap ScreenA2Script ValidateForm", "print"));
        Assert.Contains("データは他の端末に引き継がれました。", second.Do("click closeButton", "type idInputField nodata1", "type passwordInputField secret1", "tap ScreenA2Script ValidateForm", "print"));
        try
        {
            // The server reads this date when the restore runs, so the reset date comes out as
            // this value; the finally clears it so later requests get today's date again.
            Environment.SetEnvironmentVariable("GAME_SERVER_DATE", "2030-01-01");
            screen = second.Do("click closeButton", "type idInputField player1", "tap ScreenA2Script ValidateForm", "print");
        }
        finally { Environment.SetEnvironmentVariable("GAME_SERVER_DATE", null); }
        Assert.Contains("[screenB1]", screen);
        Assert.DoesNotContain("[screenA2]", screen);
        Assert.Equal(("player1", 1, 0, "2030-01-01"), ((string)second.Save["uid"], (int)second.Save["kibidangoLeft"], (int)second.Save["watchedVideoPerDayCount"], (string)second.Save["resetHeartDate"]));
    }

    [Fact]
    public void LoggedInStartPullsDataAndLosesItToAnotherDevice()
    {
        using var server = new Server();
        var first = new Device(server, "device-1");
        first.Register("player1", "secret1");
        first = new Device(server, "device-1", first.Data);
        Assert.Equal("player1", (string)first.Save["uid"]);
        var second = new Device(server, "device-2");
        second.Restore("player1", "secret1");
        // Opening the main story costs device-2 one heart and pushes its save, which flags
        // device-1, the previous holder, to clear its data.
        second.Do("tap ScreenB1Script OnMainStoryClick screenB1", "back");
        Assert.Equal(4, (int)Stored(server, "player1", "secret1")["heart"]);
        first = new Device(server, "device-1", first.Data);
        // After the restart, device-1 drops its uid and token instead of pushing its older save,
        // so the server still shows four hearts.
        Assert.True(string.IsNullOrEmpty((string)first.Save["uid"]));
        Assert.True(string.IsNullOrEmpty((string)first.Save["accessToken"]));
        Assert.Equal(4, (int)Stored(server, "player1", "secret1")["heart"]);
        Assert.NotEqual("true", server.Get("/firebase/WONDER_LAND/devices/device-2/needCleanData"));
    }
}
