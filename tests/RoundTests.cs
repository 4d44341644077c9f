/*
 * Plays whole rounds on GameScene: Start seeds the highscore file with 100, 250 and 50 and loads
 * the scene, and each test drives time through Round and Host and reads UI texts by object name.
 * Each round ends in a reload, seen as the old manager comparing equal to null.
 */
using System.IO;
using System.Linq;
using Humanoid_Basics.Core.Helpers;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Rounds played on the example's game scene, as the player plays them.
/// </summary>
public class RoundTests
{
    private static SpiritoLibroManager Start()
    {
        File.WriteAllText(Scenes.HighscoreFile, "100\n250\n50\n");
        Scenes.Load(GameScene.Build);
        return SpiritoLibroManager.instance;
    }

    [Fact]
    public void WonRoundSavesTheHighscoreCountsDownAndReloads()
    {
        SpiritoLibroManager round = Start();
        Round.Frames(0.1f);
        Assert.True(GameObject.Find("Slide 1"));
        Round.PlayIntro();
        Assert.Null(GameObject.Find("Slide 3"));
        Assert.Equal("0/3", Round.Text("Score"));

        // TIMER COUNTS DOWN, AND STANDS STILL WHILE THE CAMERA ZOOMS IN
        Round.Frames(2f);
        // Five minutes less 2 s; each powerup reached then costs about 3 s of timer.
        Assert.Equal("04:58", Round.Text("Timer"));
        foreach (SpawnablePowerUp powerup in Round.Powerups(false))
        {
            float before = round.gameTimer;
            Round.Reach(powerup);
            Assert.InRange(before - round.gameTimer, 2.9f, 3.1f);
        }
        Assert.Equal("3/3", Round.Text("Score"));

        // THE BOOK AT THE ORIGIN, REACHED IN 3 S WITH 185 SECONDS LEFT
        SpawnablePowerUp book = Assert.Single(Round.Powerups(true));
        Assert.Equal(Vector3.zero, book.transform.position);
        // The list then shows 250 as 04:10, 185 as 03:05 and 100 as 01:40, and 50 drops out of the
        // top three.
        round.gameTimer = 188.5f;
        Round.Reach(book);
        Assert.Equal(SpiritoLibroManager.GameState.GameOver, round.currentState);
        while (!GameObject.Find("Win Screen"))
        {
            Round.Frames(0.02f);
        }
        Assert.Null(GameObject.Find("Lose Screen"));
        Assert.Equal(new[] { "DICOR won with 04:10 left", "DICOR won with 03:05 left", "DICOR won with 01:40 left" },
            new[] { "Highscore 1", "Highscore 2", "Highscore 3" }.Select(Round.Text));

        // COUNTDOWN FROM 10, THEN A FRESH ROUND
        Assert.Equal("10", Round.Text("Countdown"));
        Round.Frames(9.3f);
        // 9.3 s after showing 10 it reads 1, and one more second reloads the scene.
        Assert.Equal("1", Round.Text("Countdown"));
        Round.Frames(1f);
        Assert.True(round == null);
        Round.PlayIntro();
        Assert.Equal("0/3", Round.Text("Score"));
        Assert.Equal(new[] { 250, 185, 100 }, HighscoreManager.instance.GetBest(3));
    }

    [Fact]
    public void RoundLeftToRunOutRagdollsThePlayerAndReloads()
    {
        SpiritoLibroManager round = Start();
        Round.PlayIntro();
        Host.Run(299.9f, 0.1f);
        Assert.Equal(Color.red, GameObject.Find("Timer").GetComponent<TextMeshProUGUI>().color);
        // A step of all but 0.005 s of the remaining time, then one more, brings the timer to
        // zero, shown with hundredths.
        Host.Step(1, round.gameTimer - 0.005f);
        Host.Step();
        Assert.Equal("00:00.00", Round.Text("Timer"));
        Assert.True(round.player.isRagdoll);
        Assert.Null(GameObject.Find("Lose Screen"));
        // The lose screen comes about 3 s after time runs out, lists no highscores, and the stored
        // scores stay 250, 100, 50.
        Round.Frames(3.1f);
        Assert.True(GameObject.Find("Lose Screen"));
        Assert.Null(GameObject.Find("Highscore 1"));
        Assert.Equal("10", Round.Text("Countdown"));
        Round.Frames(10.5f);
        Assert.True(round == null);
        Assert.Equal(new[] { 250, 100, 50 }, HighscoreManager.instance.GetBest(3));
    }

    [Fact]
    public void DebugRestartReloadsTheScene()
    {
        SpiritoLibroManager round = Start();
        Host.Press(KeyCode.Space);
        Round.Frames(0.1f);
        Assert.True(round != null);
        // R reloads the scene: the old manager is destroyed and a new one takes
        // SpiritoLibroManager.instance.
        Round.Tap(KeyCode.R);
        Assert.True(round == null);
        Assert.True(SpiritoLibroManager.instance != null);
    }
}
