using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTitleOverHomeAndTapStarts()
    {
        using var server = new Server();
        var phone = new Device(server);
        string screen = phone.Screen;
        System.Console.Error.WriteLine(screen); Assert.Contains("[screenA1]", screen);
        Assert.Contains("[screenB1]", screen);
        phone.Do("tap ScreenA1Script OnTapScreen");
        Assert.DoesNotContain("[screenA1]", phone.Screen);
    }
}
