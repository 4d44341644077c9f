using System;
using System.Collections.Generic;
using System.Linq;
using Humanoid_Basics.Core.Helpers;
using TMPro;
using UnityEngine;

/// <summary>
/// The player's part in a round: keys through the intro, then reaching each powerup and the book,
/// delivered as the trigger messages that physics would send.
/// </summary>
public static class Round
{
    /// <summary>
    /// Called after every frame; the example prints what changed on screen.
    /// </summary>
    public static Action onFrame = () => { };

    public static void Frames(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds / 0.02f); i++)
        {
            Host.Step();
            onFrame();
        }
    }

    public static void Tap(KeyCode key)
    {
        Host.Press(key);
        Frames(0.02f);
        Host.Release(key);
    }

    public static void PlayIntro()
    {
        // SLIDES
        foreach (GameObject slide in UIManager.instance.introSlides)
        {
            Frames(1f);
            Tap(KeyCode.Space);
        }

        // CAMERA BACK ON THE PLAYER
        while (SpiritoLibroManager.instance.currentState != SpiritoLibroManager.GameState.Playing)
        {
            Frames(0.02f);
        }
    }

    public static void Reach(SpawnablePowerUp powerup)
    {
        // WALK THERE, THEN TOUCH
        Frames(3f);
        Collider body = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<Collider>();
        powerup.gameObject.SendMessage("OnTriggerEnter", body);

        // WAIT FOR THE CUTSCENE
        while (CameraSystem.Instance.zoomingIn)
        {
            Frames(0.02f);
        }
    }

    // The text on screen under that name; empty while it is hidden.
    public static string Text(string name)
    {
        GameObject go = GameObject.Find(name);
        return go ? go.GetComponent<TextMeshProUGUI>().text : "";
    }

    public static List<SpawnablePowerUp> Powerups(bool book)
    {
        return UnityEngine.Object.FindObjectsByType<SpawnablePowerUp>(FindObjectsSortMode.None).Where(p => p.winsGame == book).ToList();
    }
}

public static class Program
{
    private static readonly Dictionary<string, string> shown = new Dictionary<string, string>();

    public static void Main()
    {
        Round.onFrame = PrintChanges;
        Host.Load(0, GameScene.Build);
        SpiritoLibroManager round = SpiritoLibroManager.instance;

        Round.PlayIntro();
        foreach (SpawnablePowerUp powerup in Round.Powerups(false))
        {
            Round.Reach(powerup);
        }
        Round.Reach(Round.Powerups(true)[0]);

        // ENDING SCREEN, COUNTDOWN AND RELOAD
        while (SpiritoLibroManager.instance == round)
        {
            Round.Frames(0.02f);
        }
        Round.Frames(0.02f);
        Console.WriteLine($"[{Time.time:F2}s] scene reloaded: {SpiritoLibroManager.instance.currentState}, {SpiritoLibroManager.instance.collectedPowerups} collected");
    }

    // Prints each thing on screen when it changes, as a player would see it.
    private static void PrintChanges()
    {
        Show("timer", Round.Text("Timer"));
        Show("score", Round.Text("Score"));
        Show("slide", GameObject.Find("Slide 1") ? "1" : GameObject.Find("Slide 2") ? "2" : GameObject.Find("Slide 3") ? "3" : "none");
        Show("book", Round.Powerups(true).Select(b => "at " + b.transform.position).FirstOrDefault() ?? "none");
        Show("camera", CameraSystem.Instance != null && CameraSystem.Instance.zoomingIn ? "zooming in" : "on the player");
        Show("screen", GameObject.Find("Win Screen") ? "YOU WIN" : GameObject.Find("Lose Screen") ? "YOU LOSE" : "none");
        Show("countdown", Round.Text("Countdown"));
        Show("highscores", string.Join(" | ", new[] { "Highscore 1", "Highscore 2", "Highscore 3" }.Select(Round.Text).Where(t => t != "")));
    }

    private static void Show(string what, string value)
    {
        if (!shown.TryGetValue(what, out string last) || last != value)
        {
            shown[what] = value;
            Console.WriteLine($"[{Time.time:F2}s] {what}: {value}");
        }
    }
}
