using System.Text.RegularExpressions;
using Xunit;

public class BackKeyTests
{
    /// <summary>
    /// One walk through the screens: each step is a command and the screen then on top (the last one drawn).
    /// Back closes a dialog over its screen, goes to the screen before, or is held while a dialog is open.
    /// </summary>
    [Fact]
    public void BackKeyLeavesEachScreenForTheOneBefore()
    {
        string[] walk = {
            "tap ScreenA1Script OnPolicyButtonClicked > screenA5", "back > screenA1",
            "tap ScreenA1Script OnSynDataButtonClicked > screenA2", "tap ScreenA2Script OnRegisterButtonClicked > screenA3",
            "back > screenA2", "back > screenA1",
            "tap ScreenA1Script OnTapScreen > screenB1e1", "click content > screenB1e3", "back > screenB1e1",
            "back > screenB1e2", "back > screenB1e2", "back > screenB1", // back closes an announcement as OK does: the next one follows
            "tap ScreenB1Script OnAddHeart > screenB1b", "back > screenB1",
            "tap ScreenB1Script OnGetKibidangClick > screenB1d", "back > screenB1",
            "tap ScreenB1Script UnderDevelopment > screenNotification", "back > screenB1",
            "tap ScreenB1Script OnShopButtonClicked > screenF1", "tap ScreenF1Script OnGotoF2Clicked > screenF2",
            "back > screenF1", "back > screenB1",
            "tap ScreenB1Script OnEventButtonClick > screenE1", "click SideStoryBanner > screenE2a", "back > screenE1", "back > screenB1",
            "tap ScreenB1Script OnAlbumStoryClick > screenC1", "tap ScreenC1Script OnMainStoryClicked > screenC2C3", "back > screenC1",
            "tap ScreenC1Script OnSideStoryClicked > screenC4", "back > screenC1", "back > screenB1",
            "tap ScreenB1Script OnMainStoryClick > screenD1a", "back > screenB1", "back > screenA1" };
        using var server = new Server();
        var phone = new Device(server);
        foreach (string step in walk)
        {
            string[] parts = step.Split(" > ");
            string screen = phone.Do(parts[0], "print");
            Assert.True(Regex.Matches(screen, @"^\[(\w+)\]", RegexOptions.Multiline).Last().Groups[1].Value == parts[1], step + "\n" + screen);
            if (parts[1] == "screenNotification") Assert.Contains("messageText: \"ただいま準備中です。\"", screen); // the in-development notice
        }
    }
}
