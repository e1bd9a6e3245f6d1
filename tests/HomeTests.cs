using System.Text.RegularExpressions;
using Xunit;

public class HomeTests
{
    [Fact]
    public void HomeShowsHeartsKibidangoAndCostAndKeepsSoundAndCharacter()
    {
        using var server = new Server();
        var phone = StoryTests.BootWithSave(server, "\"heart\":2,\"heartLeft\":1,\"kibidango\":3,\"currentStoryId\":5");
        string home = phone.Do("tap ScreenA1Script OnTapScreen", "print");
        foreach (string part in new[] { "heart2: image btn_heart_3", "heart3: image btn_heart_1", "heart4: image btn_heart_0",
            "badgeKibidangoText: \"3\"", "heartRequiredText: \"5\"" }) Assert.Contains(part, home);
        // The five characters, downloaded at the start, in the carousel.
        Assert.Equal(5, Regex.Matches(home, @"chara_0\d: rawimage loaded").Count);
        Assert.True(File.Exists(Path.Combine(phone.Data, "chara_04.png")));

        Assert.Contains("btn_sound_off", phone.Do("click soundButton", "print"));
        phone.Do("tap CharactersScrollViewScript Previous");
        Assert.Equal(5, (int)phone.Save["screenB1BackgroundIndex"]);
        phone.Do("tap CharactersScrollViewScript Next");
        Assert.Equal(1, (int)phone.Save["screenB1BackgroundIndex"]);
        phone.Do("drag -1500");
        Assert.Equal(2, (int)phone.Save["screenB1BackgroundIndex"]);
        // The next start keeps the sound off.
        Assert.Contains("soundButton: button image btn_sound_off", new Device(server, data: phone.Data).Do("tap ScreenA1Script OnTapScreen", "print"));
    }

    [Fact]
    public void EventBannersScrollAreClonedAndOpenTheSideStoryOrTheLink()
    {
        using var server = new Server();
        var phone = StoryTests.BootWithSave(server, "\"heart\":5");
        // The server's two banners, doubled; the first is cloned once it has scrolled off the screen, and goes.
        Assert.Equal(4, Regex.Matches(phone.Do("tap ScreenA1Script OnTapScreen", "print"), "EventBannerButton").Count);
        var second = phone.Components((object)phone.Instance("EventsScrollViewScript").content, "EventBannerScript").ElementAt(1).GetComponent(phone.Type("UnityEngine.RectTransform"));
        float x = (float)second.position.x;
        string strip = phone.Do("wait 15", "print");
        Assert.Equal(4, Regex.Matches(strip, "EventBannerButton").Count);
        Assert.Contains("EventBannerButton(Clone)(Clone)", strip);
        // The banners left on the screen only scroll on (50 a second).
        Assert.Equal(x - 750, (float)second.position.x, 0);
        Assert.Contains("opened: https://example.com/", phone.Do("click EventBannerButton#1"));
        Assert.Contains("[screenE2a]", phone.Do("click EventBannerButton#2", "print"));
    }

    [Fact]
    public void AnnouncementsShowOneAfterAnotherOnceThenTheBannerAd()
    {
        using var server = new Server();
        var phone = new Device(server);
        string first = phone.Do("tap ScreenA1Script OnTapScreen", "print");
        Assert.Contains("[screenB1e1]", first);
        Assert.Contains("bannerImageRaw: rawimage loaded", first);
        Assert.Contains("[screenE1]", phone.Do("click noneCheckedButton", "click sideStoryButton", "print"));
        // Back on home: the next one, without an image; its full text on B1e3.
        string second = phone.Do("back", "print");
        Assert.Contains("[screenB1e2]", second);
        Assert.Contains("メンテナンスのお知らせ", second);
        Assert.Contains("ご迷惑をおかけします。", phone.Do("click content", "print"));
        // The last one has no checkbox, so no don't-show-again button.
        Assert.DoesNotContain("CheckedButton", phone.Do("click closeButton", "click okButton", "print"));
        Assert.Contains("opened: https://example.com/", phone.Do("click linkButton"));
        Assert.DoesNotContain("[screenB1e", phone.Do("click okButton", "print"));
        var ads = File.ReadAllLines(Path.Combine(phone.Data, "log.txt")).Where(l => l.StartsWith("Ads stand-in: banner")).ToList();
        Assert.Contains("Ads stand-in: banner hidden", ads);
        Assert.Equal("Ads stand-in: banner shown", ads.Last());
        // Don't-show-again is saved: the next start skips the first one.
        Assert.Contains("msg03", phone.Save["preventMessageIds"].ToString());
        string next = new Device(server, data: phone.Data).Do("tap ScreenA1Script OnTapScreen", "print");
        Assert.DoesNotContain("[screenB1e1]", next);
        Assert.Contains("[screenB1e2]", next);
    }
}
