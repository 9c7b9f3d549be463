/*
 * These tests drive the two scenes that Game builds, through Game.Run and PlayerLoop.Frame. They
 * check the screen state, the saved data and the time arithmetic of a round. Each test begins with
 * Game.Start, which resets the player loop and builds the menu. StartRound seeds a user, presses
 * Play and steps single frames until the round begins, recording each distinct countdown text. Key
 * types either the current digit or the next one up, so a test can force a right or a wrong key.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

// The scenes as example/ builds them, run frame by frame.
public class GameTests : HomeFolder
{
    /// <summary>
    /// FindFirstObjectByType looks only at active objects, so this is null while the menu scene is
    /// loaded.
    /// </summary>
    private GameManager game => Object.FindFirstObjectByType<GameManager>();

    private void StartRound()
    {
        data.add(path, "new-user", "Ann/0");
        data.add(path, "value", "1");
        Game.Start();
        Game.Run("PlayButton");
        List<string> countDown = new List<string>();
        // Frames are stepped one at a time, not through Run, so that every countdown text is seen.
        // The text starts and ends empty.
        while (!game.isStart)
        {
            PlayerLoop.Frame(Game.frameTime);
            if (countDown.LastOrDefault() != game.startTimeText.text)
            {
                countDown.Add(game.startTimeText.text);
            }
        }
        Assert.Equal(new[] { "", "3", "2", "1", "QUIECT!", "" }, countDown);
    }

    private void Key(bool right)
    {
        // currentValue holds digit characters, so subtracting '0' gives the digit. (digit + 1) %
        // 10 always differs from it; for example, 9 gives 0.
        int digit = game.currentValue[game.currentIndex] - '0';
        Game.Run("input=" + (right ? digit : (digit + 1) % 10));
    }

    [Fact]
    public void DisplayNameFormIsShownUntilANameIsCreated()
    {
        Game.Start();
        Assert.True(Shown("Id Form"));
        Game.Run("displayname=Ann");
        Game.Run("Create");
        // Create stores the name as "Ann/0", value as 1 and score1 as 0, and hides the Id Form.
        Assert.Equal("Ann/0", data.load(path, "new-user"));
        Assert.Equal("1", data.load(path, "value"));
        Assert.Equal("0", data.load(path, "score1"));
        Assert.False(Shown("Id Form"));

        // The file survives the restart, so the form stays hidden when a user already exists.
        Game.Start();
        Assert.False(Shown("Id Form"));
    }

    [Fact]
    public void MenuButtons()
    {
        Game.Start();
        data.add(path, "how-to-play", "0");
        Game.Run("HelpCheckButton");
        Assert.False(Shown("How To Play"));
        Assert.Equal("1", data.load(path, "how-to-play"));
        Find<Volume>("Volume").profile.TryGet(out DepthOfField dof);
        // Besides hiding How To Play and saving "1", the help check turns the Volume's
        // DepthOfField off.
        Assert.False(dof.active);
        string output = Output(() => Game.Run("PolicyButton"));
        output += Output(() => Game.Run("SignupButton"));
        Assert.Contains("Open URL: https://lanrelia.example/policy/", output);
        Assert.Contains("Open URL: https://account.lanrelia.example/signup", output);

        Game.Run("PlayButton");
        Assert.NotNull(game);
        // GameExitButton loads the menu scene, so no GameManager is found. RestartButton brings
        // the game scene back.
        Game.Run("GameExitButton");
        Assert.Null(game);
        Game.Run("RestartButton");
        Assert.NotNull(game);
        Game.Run("ExitButton");
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void ARoundScoresRightAndWrongDigits()
    {
        StartRound();
        string next = game.nextValue;
        Key(true);
        Assert.Equal(100, game.score);
        // Each Key costs two frames (one for the typed character, one at the end of Run), so after
        // n keys 2n/60 s have passed. The asserts expect 120 after a right key, 10 s off per wrong
        // key (90 after three), and 0.5 s back for a later right key (90.5).
        Assert.Equal(120 - 2 / 60.0, game.gameTime, 0.001);
        Key(false);
        Key(false);
        Key(false);
        Assert.Equal(0, game.score);
        Assert.Equal(90 - 8 / 60.0, game.gameTime, 0.001);
        Key(true);
        Assert.Equal(100, game.score);
        Assert.Equal(90.5 - 10 / 60.0, game.gameTime, 0.001);
        // Two right keys out of five give 40.00%, and the score falls from 100 to 0 over the three
        // wrong keys before the last right one.
        Assert.Equal("SCORE / 100\nACCURACY / 40.00%", game.displayText.text);
        Color[] colours = game.content.transform.Cast<Transform>().Select(key => key.GetComponent<Image>().color).ToArray();
        Assert.Equal(new[] { game.successColor, game.failureColor, game.failureColor, game.failureColor, game.successColor }, colours.Take(5));

        // Five more right keys finish all ten digits. The preset next value then becomes current,
        // the index returns to 0, and the key names spell it out.
        for (int i = 0; i < 5; i++)
        {
            Key(true);
        }
        Assert.Equal(next, game.currentValue);
        Assert.Equal(0, game.currentIndex);
        Assert.Equal(next, string.Concat(game.content.transform.Cast<Transform>().Select(key => key.name[0])));
        Assert.Equal("NEXT / " + string.Join(" ", game.nextValue.ToCharArray()), game.nextValueText.text);
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        StartRound();
        Game.Run("Escape");
        float time = game.gameTime;
        Assert.True(Shown("Pause Menu"));
        Assert.Equal(0f, Time.timeScale);
        // While timeScale is 0, neither a typed key nor a second of frames changes keyCount or
        // gameTime.
        Game.Run("input=1");
        Game.Run("wait 1");
        Assert.Equal(0, game.keyCount);
        Assert.Equal(time, game.gameTime);

        Game.Run("Escape");
        Assert.False(Shown("Pause Menu"));
        Assert.Equal(1f, Time.timeScale);
        Key(true);
        Assert.Equal(1, game.keyCount);

        Game.Run("Escape");
        Game.Run("GameExitButton");
        // Leaving from the pause menu must set timeScale back to 1.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void GameOverWhenTheTimeRunsOut()
    {
        StartRound();
        Key(true);
        // "wait 121" runs 7260 frames, 121 s, which is more than the roughly 120 s left after one
        // right key.
        Game.Run("wait 121");
        Assert.True(Shown("Over"));
        Assert.Equal("Ann\n100\n100%", game.resultText.text);
        Assert.Equal("100", data.load(path, "score1"));
        // The finished round saves its score as score1 and moves value from 1 to 2.
        Assert.Equal("2", data.load(path, "value"));
    }

    [Fact]
    public void ShowUserDataShowsTheBestScores()
    {
        Game.Start();
        Assert.Equal(new[] { "NULL", "SCORE | 0", "No History" }, new[] { "Name", "Score", "History" }.Select(t => Find<Text>(t).text));

        data.add(path, "new-user", "Ann/0");
        data.add(path, "value", "10");
        int[] scores = { 300, 100, 900, 0, 500, 800, 200, 700, 400 };
        for (int i = 0; i < scores.Length; i++)
        {
            data.add(path, $"score{i + 1}", scores[i].ToString());
        }
        // "wait 0" runs one frame, in which ShowUserData picks up the new entries.
        Game.Run("wait 0");
        Assert.Equal("Ann", Find<Text>("Name").text);
        Assert.Equal("HIGH SCORE | 900", Find<Text>("Score").text);
        // Nine scores are sorted high to low, and only seven are listed, so 100 and 0 drop out.
        Assert.Equal("1. 900\n2. 800\n3. 700\n4. 500\n5. 400\n6. 300\n7. 200\n", Find<Text>("History").text);
    }

    [Fact]
    public void MainBackgroundShowsNewDigitsEverySecond()
    {
        Game.Start();
        string digits = Find<Text>("Background").text;
        Assert.Equal(10000, digits.Count(char.IsDigit));
        // Start already ran one frame, and "wait 0.9" adds 54, so 55/60 s pass without a change.
        // "wait 0.1" adds 6 and passes one second.
        Game.Run("wait 0.9");
        Assert.Equal(digits, Find<Text>("Background").text);
        Game.Run("wait 0.1");
        Assert.NotEqual(digits, Find<Text>("Background").text);
    }
}
