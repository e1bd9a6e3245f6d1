/*
 * Drives the heart refill, reward-video and shop flows on a booted device and reads the results
 * back from the saved UserData. Each test starts its own server and device, so counts start from
 * the given save or from an empty data folder.
 */
using Xunit;

public class HeartTests
{
    [Fact]
    public void AddHeartSpendsKibidangoOrSendsToShop()
    {
        using var server = new Server();
        // One kibidango in the cached save is enough for one refill, so the second refill below
        // uses it up.
        var phone = new Device(server, data: Device.CachedSave("{\"kibidango\":1}"));
        string screen = phone.Do("tap ScreenA1Script OnTapScreen", "tap ScreenB1Script OnAddHeart", "tap ScreenB1aScript OnOkbutton", "print");
        Assert.Contains("[screenB1f]", screen);
        Assert.Equal((5, 1), ((int)phone.Save["heart"], (int)phone.Save["kibidango"]));
        // Opening the main story and backing out spends one heart, which gives the next refill
        // room to act.
        phone.Do("tap ScreenB1fScript OnOkbutton", "tap ScreenB1Script OnMainStoryClick screenB1", "back");
        Assert.Equal(4, (int)phone.Save["heart"]);
        screen = phone.Do("tap ScreenB1Script OnAddHeart", "tap ScreenB1aScript OnOkbutton", "print");
        Assert.DoesNotContain("[screenB1f]", screen);
        Assert.Equal((5, 0), ((int)phone.Save["heart"], (int)phone.Save["kibidango"]));
        // With no kibidango left, AddHeart opens B1b instead of B1a, and its OK goes to the shop.
        Assert.Contains("[screenB1b]", phone.Do("tap ScreenB1Script OnAddHeart", "print"));
        Assert.StartsWith("[screenF1]", phone.Do("tap ScreenB1bScript OnOkbutton", "print"));
    }

    [Fact]
    public void RewardVideosGiveThirdsUpTo15ADay()
    {
        using var server = new Server();
        var phone = new Device(server);
        phone.Do("tap ScreenA1Script OnTapScreen", "tap ScreenB1Script OnGetKibidangClick", "tap ScreenB1dScript OnWatchVideoButtonClicked");
        // One video gives one third: kibidangoLeft 1 and no whole kibidango yet.
        Assert.Equal((0, 1), ((int)phone.Save["kibidango"], (int)phone.Save["kibidangoLeft"]));
        for (int i = 1; i < 15; i++) phone.Do("tap ScreenB1dScript OnWatchVideoButtonClicked");
        // Fifteen videos give fifteen thirds, which make five whole kibidango, and the day's count
        // reaches the limit that refuses the sixteenth.
        Assert.Equal((5, 0, 15), ((int)phone.Save["kibidango"], (int)phone.Save["kibidangoLeft"], (int)phone.Save["watchedVideoPerDayCount"]));
        Assert.Contains("badgeKibidangoText: \"5\"", phone.Screen);
        Assert.Contains("本日の動画視聴回数の上限に達しました。", phone.Do("tap ScreenB1dScript OnWatchVideoButtonClicked", "print"));
        Assert.Equal(5, (int)phone.Save["kibidango"]);
    }

    [Fact]
    public void ShopBuysKibidangoOnlyWhenPaid()
    {
        using var server = new Server();
        var phone = new Device(server);
        string screen = phone.Do("tap ScreenA1Script OnTapScreen", "tap ScreenB1Script OnShopButtonClicked", "tap ScreenF1Script OnBuyButtonClicked 5", "print");
        Assert.Contains("[screenF1]", screen);
        Assert.Contains("購入に失敗しました。", screen);
        Assert.Equal(0, (int)phone.Save["kibidango"]);
        phone.Call("UnityEngine.Purchasing.StoreStandIn", "PayNextPurchase");
        screen = phone.Do("click closeButton", "tap ScreenF1Script OnBuyButtonClicked 5", "print");
        Assert.Contains("[screenF1a]", screen);
        Assert.Equal(5, (int)phone.Save["kibidango"]);
        screen = phone.Do("tap ScreenF1aScript UseKibidango", "print");
        Assert.Contains("[screenB1a]", screen);
        Assert.Contains("kibidangoText: \"5\"", screen);
        screen = phone.Do("tap ScreenB1aScript OnCloseButtonClicked", "tap ScreenB1Script OnShopButtonClicked", "tap ScreenF1Script OnGotoF2Clicked", "print");
        Assert.StartsWith("[screenF2]", screen);
        Assert.Contains("androidText", screen);
        Assert.DoesNotContain("iosText", screen);
    }
}
