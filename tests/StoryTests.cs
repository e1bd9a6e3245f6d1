/*
 * Checks main-story reading on devices booted from a prepared save: paying hearts for the next
 * story and downloading its assets, choices that stay fixed when a story is read again, unlocking
 * and paying for the special ending, and rereading from the album. BootWithSave builds every save,
 * so the heart refill and the announcements do not change the starting state. TAP advances the
 * reader by one line.
 */
using Newtonsoft.Json.Linq;
using Xunit;

public class StoryTests
{
    const string TAP = "tap ScreenD1aScript OnTapScreen";

    /// <summary>
    /// A device started over a save written before Boot (the start loads the cached save): the given fields, today's hearts
    /// already refilled, the announcements turned off.
    /// </summary>
    internal static Device BootWithSave(Server server, string fields)
    {
        // The server date response is pasted in unquoted, so it must already be a JSON string;
        // matching the server date stops the refill at boot.
        string save = "{" + fields + ",\"resetHeartDate\":" + server.Get("/api/utils/date/") + ",\"preventMessageIds\":[\"msg01\",\"msg02\",\"msg03\"]}";
        return new Device(server, data: Device.CachedSave(save));
    }

    [Fact]
    public void NextStoryAsksForHeartsThenDownloadsOpensAndSpends()
    {
        using var server = new Server();
        var phone = BootWithSave(server, "\"heart\":4,\"kibidango\":1,\"currentStoryId\":5");
        // This file exists with a year-2000 timestamp, so the download should replace it; the
        // assert below checks that the text "old" is gone.
        string stale = Path.Combine(phone.Data, "bg_01.png");
        File.WriteAllText(stale, "old");
        File.SetLastWriteTimeUtc(stale, new DateTime(2000, 1, 1));
        // A voice story costs 5: B1c, then B1a spends a kibidango.
        Assert.Contains("requiredHeartText: \"5\"", phone.Do("tap ScreenA1Script OnTapScreen", "tap ScreenB1Script OnMainStoryClick", "print"));
        string reader = phone.Do("tap ScreenB1cScript OnRecoverButtonClicked", "tap ScreenB1aScript OnOkbutton", "print");
        Assert.Contains("contentText: \"第1章 第5話。鬼ヶ島への旅はつづく。\"", reader);
        Assert.Contains("backgroundImage: rawimage bg_01.png", reader);
        Assert.True(File.Exists(Path.Combine(phone.Data, "voice_momo.mp3")));
        Assert.NotEqual("old", File.ReadAllText(stale));
        // The device starts with 4 hearts and ends with 0 after a cost of 5, so the recovery step
        // must have added the missing heart.
        Assert.Equal(0, (int)phone.Save["heart"]);
        // Opening story 5 moves the current story id on to 6.
        Assert.Equal(6, (int)phone.Save["currentStoryId"]);
    }

    [Fact]
    public void ReaderShowsLinesKeepsTheFirstChoiceAndUnlocksAnEndingAtTheEnd()
    {
        using var server = new Server();
        // A score of 19 before the choice makes the single point from the first read bring it to
        // 20 below.
        var phone = BootWithSave(server, "\"heart\":10,\"currentEpisodeId\":5,\"currentStoryId\":50,\"score\":19");
        string line2 = phone.Do("tap ScreenA1Script OnTapScreen", "tap ScreenB1Script OnMainStoryClick", TAP, "print");
        Assert.Contains("contentText: \"さあ、先へ進もう。\"", line2);
        Assert.Contains("backgroundImage: rawimage bg_05.png", line2);
        Assert.Contains("characterImage: rawimage chara_momo.png", line2);
        string line4 = phone.Do(TAP, "click 左の道へ行く", "print");
        Assert.Contains("よし、決めたぞ。", line4);
        Assert.DoesNotContain("characterImage", line4);
        Assert.Contains("[screenB1]", phone.Do("back", "print"));
        // Read again: D1b offers only the first choice, which scores nothing more.
        Assert.Contains("buttonChoice1: button \"右の道へ行く\" (disabled)", phone.Do("tap ScreenB1Script OnMainStoryClick", TAP, TAP, "print"));
        phone.Do("click 左の道へ行く", TAP, TAP, TAP);
        var save = phone.Save;
        // Still 20 after the second read, so choosing again adds nothing.
        Assert.Equal(20, (int)save["score"]);
        Assert.Equal(24932, (int)save["choiceSelectedOfLine"]["2493"]);
        Assert.Equal(2496, (int)save["lastReadedMainStoryLineId"]);
        Assert.True((bool)save["isReadingMainStoryDoneAll"]);
        Assert.True((bool)save["isUnlockedSpecialEnding"]);
    }

    [Fact]
    public void SpecialEndingCostsFiveOnceThenTheRestartRereadsForFree()
    {
        using var server = new Server();
        // Five hearts exactly cover the cost of the ending, so 0 are left after reading it.
        var phone = BootWithSave(server, "\"heart\":5,\"currentEpisodeId\":5,\"currentStoryId\":50,\"score\":20,\"isReadingMainStoryDoneAll\":true,\"isUnlockedSpecialEnding\":true");
        Assert.Contains("鬼は心を開き、仲間になった。", phone.Do("tap ScreenA1Script OnTapScreen", "tap ScreenB1Script OnMainStoryClick", "print"));
        Assert.Contains("heartRequiredText: \"0\"", phone.Do(TAP, TAP, TAP, TAP, TAP, "print"));
        Assert.Equal(0, (int)phone.Save["heart"]);
        // Reading five lines moves the last read special-ending line to 4005.
        Assert.Equal(4005, (int)phone.Save["lastReadedSpecialEndingLineId"]);
        Assert.Contains("[screenB1g]", phone.Do("tap ScreenB1Script OnMainStoryClick", "print"));
        Assert.Contains("第1章 第1話。", phone.Do("click okButton", "print"));
        var save = phone.Save;
        Assert.Equal(0, (int)save["heart"]);
        // After the restart, the current story id is 2 and the rereading flag is set.
        Assert.Equal(2, (int)save["currentStoryId"]);
        Assert.True((bool)save["isReadingMainStoryAgain"]);
        // Re-reading the last story from the album changes no progress.
        phone.Do("back", "tap ScreenB1Script OnAlbumStoryClick", "tap ScreenC1Script OnMainStoryClicked", "click EpisodeButton#5", "click 第5章 第50話", TAP, TAP, "click 左の道へ行く", TAP, TAP, TAP);
        // After the album reread, isReadingMainStoryDoneAll is still false.
        Assert.False((bool)phone.Save["isReadingMainStoryDoneAll"]);
    }
}
