/*
 * Drives a booted device to a story fetch that is made to fail, then checks the screens and the
 * saved counters; a second test starts from a cached save whose access token the server refuses.
 * Each fault is set up inside the device before the tap: story id 99 in the cached main story, the
 * host pointed at an image so the reply cannot be parsed, or an image path where nothing is
 * served.
 */
using Xunit;

/// <summary>
/// A story fetch that fails in each way a request can fail: a notice, no spinner left, no reader, nothing spent, no progress.
/// </summary>
public class ErrorPathTests
{
    [Theory]
    [InlineData("server error", "ストーリーが見つかりません。")] // the server's own message
    [InlineData("unparseable reply", "サーバーからのデータを読み込めませんでした。")]
    [InlineData("failed download", "データのダウンロードに失敗しました。通信環境をご確認ください。")]
    public void StoryFetchFailureShowsNoticeAndSpendsNothing(string fault, string notice)
    {
        using var server = new Server();
        var phone = new Device(server);
        phone.Do("tap ScreenA1Script OnTapScreen");
        var game = phone.Game;
        // Hidden first so the assertion below sees only a notice raised by the failed fetch, not
        // one left over from the start.
        game.screenNotification.SetActive(false);
        if (fault == "server error") phone.Instance("GameState").mainStory.episodes[0].stories[0].identification = 99;
        if (fault == "unparseable reply") phone.SetStatic("Constants", "HOST", server.Url + "/uploads/images/bg_01.png?");
        if (fault == "failed download") phone.SetStatic("Constants", "IMAGE_RESOURCE_PATH", server.Url + "/uploads/none/");

        phone.Do("tap ScreenB1Script OnMainStoryClick", "wait 2");

        Assert.True((bool)game.screenNotification.activeSelf);
        Assert.Equal(notice, (string)phone.Script("screenNotification", "ScreenNotificationScript").messageText.text);
        Assert.False((bool)game.screenLoading.activeSelf);
        Assert.False((bool)game.screenD1a.activeSelf);
        // Hearts still at 5 and story 1 still current mean nothing was spent and progress did not
        // move.
        Assert.Equal((5, 1), ((int)phone.Instance("UserData").heart, (int)phone.Instance("UserData").currentStoryId));
    }

    [Fact]
    public void StartPullErrorShowsTheServerMessageWithoutCloseAndLaterNoticesCloseAgain()
    {
        using var server = new Server();
        var phone = new Device(server, data: Device.CachedSave("{\"accessToken\":\"unknown\"}"));
        string screen = phone.Screen;
        // Cuts the print at the notice so the close-button check looks only at that screen.
        screen = screen.Substring(screen.IndexOf("[screenNotification]"));
        Assert.Contains("messageText: \"認証に失敗しました。\"", screen);
        Assert.DoesNotContain("closeButton", screen);
        screen = phone.Do("back", "tap ScreenA1Script OnTapScreen", "tap ScreenB1Script UnderDevelopment", "print");
        Assert.Contains("closeButton", screen.Substring(screen.IndexOf("[screenNotification]")));
    }
}
