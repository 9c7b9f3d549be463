/*
 * Sign-up tests drive the game with Game.Run commands against a local SimpleIdWebApp. They check
 * the row the app receives, the console output, the Log text, the saved data file and which forms
 * are shown.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine.UI;
using Xunit;

public class SignUpTests : HomeFolder
{
    private readonly SimpleIdWebApp webApp = new SimpleIdWebApp();

    private string SignUp(string password, string confirmPassword)
    {
        Game.Start();
        Game.Run("displayname=Ann");
        Game.Run("password=" + password);
        Game.Run("confirmPassword=" + confirmPassword);
        // Only the CreateButton step is captured, so the returned output holds the request log and
        // not the field entries.
        return Output(() => Game.Run("CreateButton"));
    }

    [Fact]
    public void MatchingPasswordsCreateASimpleId()
    {
        Game.webAppUrl = webApp.url;
        string output = SignUp("pw", "pw");
        Assert.Equal(new[] { "create", "Ann", "pw", "0", "0" }, Assert.Single(webApp.rows));
        Assert.Contains("Google Sheets 요청 성공: create: Ann", output);
        Assert.Equal("Success. Created a SIMPLE ID\n", Find<Text>("Log").text);
        Assert.Equal("[new-user:Ann/0],[value:1],[create-id:1],[how-to-play:1],[audio-size:0.2],[window-mode:0]", File.ReadAllText(path));
        Assert.False(Shown("Id Form"));
        Assert.True(Shown("Help Form"));
        Game.Run("wait 0");
        Assert.Equal("Ann", Find<Text>("Name").text);
    }

    [Fact]
    public void DifferentPasswordsOrAnEmptyPasswordPostNothing()
    {
        Game.webAppUrl = webApp.url;
        // Each failing case is checked the same way: the output has no Sending, the web app gets
        // no row, and no data file is written.
        Assert.DoesNotContain("Sending", SignUp("pw", "pW"));
        Assert.Equal("Error. Password does not match.\n", Find<Text>("Log").text);
        Assert.Empty(webApp.rows);
        Assert.False(File.Exists(path));

        Assert.DoesNotContain("Sending", SignUp("", ""));
        Assert.Equal("Error. The display name is either identical or empty, and the password is empty.\n", Find<Text>("Log").text);
        Assert.Empty(webApp.rows);
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void AnUnreachableWebAppIsLoggedAsAFailure()
    {
        // Port 0 lets the system pick a free loopback port. Stopping the listener before sign-up
        // leaves that port closed, so the request cannot connect.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        Game.webAppUrl = $"http://127.0.0.1:{((IPEndPoint)closed.LocalEndpoint).Port}/exec";
        closed.Stop();
        Assert.Contains("Error: Google Sheets 요청 실패", SignUp("pw", "pw"));
    }
}
