/*
 * Drives one device through the side-story flow: it lists the banners, opens the second story,
 * reads its prologue, fails a purchase and then makes one, reads the story, and checks the bought
 * state on the banner list. Each step chains taps, clicks and "back" presses through Device.Do and
 * checks the printed screen or the save.
 */
using Xunit;

public class SideStoryTests
{
    [Fact]
    public void SideStoryListBuyReadAndPrologue()
    {
        using var server = new Server();
        // The cached save already owns ss01, so only the first banner should carry the bought
        // marker.
        var phone = new Device(server, data: Device.CachedSave("{\"purchasedSideStoryIds\":[\"ss01\"]}"));
        string e1 = phone.Do("tap ScreenA1Script OnTapScreen", "tap ScreenB1Script OnEventButtonClick", "print");
        Assert.Contains("SideStoryBanner(Clone): button image loaded 2x2 +boughtImage\n  SideStoryBanner(Clone): button image loaded 2x2\n", e1);
        string e2a = phone.Do("click SideStoryBanner#2", "print");
        Assert.Contains("thumbImage: image loaded", e2a);
        Assert.Contains("priceButton: button image btn_buyextrastory_240", e2a);
        Assert.Contains("contentText: \"旅の合間の、ある休日。\"", phone.Do("tap ScreenE2aScript OnPrologueClicked", "print"));
        // No payment is queued for the store at this point, so the buy tap ends in the failure
        // notice.
        Assert.Contains("messageText: \"購入に失敗しました。\"", phone.Do("back", "tap ScreenE2aScript OnBuyItemButtonClickWithSound", "print"));
        phone.Do("click closeButton");
        // This queues a payment that the store accepts, so the next buy tap succeeds and opens
        // screenE2c.
        phone.Call("UnityEngine.Purchasing.StoreStandIn", "PayNextPurchase");
        Assert.Contains("[screenE2c]", phone.Do("tap ScreenE2aScript OnBuyItemButtonClickWithSound", "print"));
        Assert.Contains("ss02", phone.Save["purchasedSideStoryIds"].ToString());
        Assert.Contains("contentText: \"今日はのんびりしよう。\"", phone.Do("tap ScreenE2cScript OnOkbutton", "print"));
        Assert.Contains("btn_readextrastory", phone.Do("back", "print"));
        Assert.Contains("contentText: \"今日はのんびりしよう。\"", phone.Do("tap ScreenE2aScript OnBuyItemButtonClickWithSound", "print"));
        Assert.Contains("[screenF2]\n  androidText", phone.Do("back", "tap ScreenE2aScript OnGotoF2Clicked", "print"));
        // Splitting on the marker gives one more piece than there are markers: two bought banners
        // split the screen into three pieces, so the count is 2.
        Assert.Equal(2, phone.Do("back", "back", "print").Split("+boughtImage").Length - 1);
    }
}
