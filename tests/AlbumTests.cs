/*
 * Starts a device from a cached save that has read into story 12, unlocked the normal ending and
 * bought side story ss01. It then walks the album's main story, CG and side story tabs, checking
 * which entries show as read, locked or bought, that opening a story does not cost a heart, and
 * that images load in the full-screen view.
 */
using Newtonsoft.Json.Linq;
using Xunit;

public class AlbumTests
{
    [Fact]
    public void AlbumShowsReadStoriesEndingsCgAndBoughtSideStories()
    {
        using var server = new Server();
        var phone = new Device(server, data: Device.CachedSave(JObject.FromObject(new { currentStoryId = 12, lastReadedMainStoryLineId = 106, isUnlockedNormalEnding = true,
            purchasedSideStoryIds = new[] { "ss01" }, lastReadedSideStoryLineIdMap = new { ss01 = 113 } }).ToString()));
        string c2 = phone.Do("tap ScreenA1Script OnTapScreen", "tap ScreenB1Script OnAlbumStoryClick", "tap ScreenC1Script OnMainStoryClicked", "click EpisodeButton#1", "print");
        Assert.Contains("\"第1章 第11話\" image StoryImage\n", c2);
        Assert.Contains("\"第1章 第12話\" image StoryImage +activeImage", c2);
        Assert.Contains("btn_normalend_done", c2);
        Assert.Contains("btn_specialend_yet", c2);
        Assert.Contains("contentText: \"第1章 第3話。", phone.Do("click 第1章 第3話", "print"));
        Assert.Equal(5, (int)phone.Save["heart"]);
        string cg = phone.Do("back", "click imageButtonTab", "print");
        Assert.Contains("rawImageLeft: button rawimage loaded", cg);
        // Five CG thumbnails stay locked for images not yet reached in the cached save.
        Assert.Equal(5, cg.Split("thmb_still_lock").Length - 1);
        Assert.Contains("[screenFullScreenImage]\n  rawImage: rawimage loaded", phone.Do("click rawImageLeft#1", "print"));
        string c4 = phone.Do("back", "back", "tap ScreenC1Script OnSideStoryClicked", "print");
        Assert.Contains("SideStoryBanner(Clone): button image loaded 2x2 +boughtImage", c4);
        Assert.Contains("contentText: \"ある朝、鬼の子は舟を出した。\"", phone.Do("click SideStoryBanner", "click EpisodeButton", "click 1", "print"));
        Assert.Contains("[screenFullScreenImage]", phone.Do("back", "click imageButtonTab", "click rawImageLeft#1", "print"));
    }
}
