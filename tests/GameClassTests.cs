/*
 * Checks three game components in scenes built through Scenes.Load: highscores kept in
 * Scenes.HighscoreFile across a reload, powerup spawners sharing a small pool, and powerups whose
 * collection plays an emote and then demolishes a tower or swaps the player's skin. Tests send
 * engine messages by hand and advance time with Host.Step or Round.Frames, so each timing is
 * measured from the message.
 */
using System.IO;
using System.Linq;
using Humanoid_Basics.Player;
using UnityEngine;
using Xunit;

/// <summary>
/// HighscoreManager, PowerupSpawnAtStart and SkinChanger as the game scene joins them.
/// </summary>
public class GameClassTests
{
    [Fact]
    public void HighscoresStartEmptyAndOutlastARestart()
    {
        // Removing the file makes the first GetBest empty; RoundTests writes this same file with
        // its own scores.
        File.Delete(Scenes.HighscoreFile);
        Scenes.Load(() => new GameObject("Highscores").AddComponent<HighscoreManager>());
        Assert.Empty(HighscoreManager.instance.GetBest(3));
        foreach (int secondsLeft in new[] { 100, 300, 5, 200 })
        {
            HighscoreManager.instance.Save(secondsLeft);
        }

        // The second load builds a new HighscoreManager, so the asserts below expect Save to have
        // stored the scores where the new instance reads them.
        Scenes.Load(() => new GameObject("Highscores").AddComponent<HighscoreManager>());
        // GetBest sorts highest first and cuts to the count: from 100, 300, 5, 200 the best three
        // are 300, 200, 100, and asking for ten returns just the four saved.
        Assert.Equal(new[] { 300, 200, 100 }, HighscoreManager.instance.GetBest(3));
        Assert.Equal(new[] { 300, 200, 100, 5 }, HighscoreManager.instance.GetBest(10));
    }

    [Fact]
    public void SpawnersTakeThePoolInTurnAndGetNothingOnceItIsEmpty()
    {
        PowerupSpawnAtStart[] spawners = null;
        Scenes.Load(() =>
        {
            Scenes.Player();
            Scenes.Manager(1);
            spawners = new[] { new GameObject("A").AddComponent<PowerupSpawnAtStart>(), new GameObject("B").AddComponent<PowerupSpawnAtStart>() };
        });
        int spawned = 0;
        foreach (PowerupSpawnAtStart spawner in spawners)
        {
            spawner.onPowerupSpawned.AddListener(powerup => spawned++);
        }
        Host.Step();

        Assert.Equal(1, spawned);
        // A spawned powerup becomes a child of its spawner, so the child counts summed over both
        // spawners equal the single spawn.
        Assert.Equal(1, spawners.Sum(s => s.transform.childCount));
        Assert.Single(Object.FindObjectsByType<SpawnablePowerUp>(FindObjectsSortMode.None));
    }

    [Fact]
    public void CollectedJengaPowerupDemolishesTheTowerAfterTheEmote()
    {
        Scenes.Load(GameScene.Build);
        Round.PlayIntro();
        JengaDemolition tower = Assert.Single(Object.FindObjectsByType<JengaDemolition>(FindObjectsSortMode.None));
        SpawnablePowerUp powerup = tower.GetComponentInChildren<SpawnablePowerUp>();
        float emoteLength = 0f;
        powerup.onPowerupCollected.AddListener(length => emoteLength = length);

        // EVERY COLLIDER OF THE PLAYER ENTERS, BUT IT IS COLLECTED ONCE
        Collider body = SpiritoLibroManager.instance.player.rb.GetComponent<Collider>();
        powerup.gameObject.SendMessage("OnTriggerEnter", body);
        powerup.gameObject.SendMessage("OnTriggerEnter", body);
        Assert.Equal(1, SpiritoLibroManager.instance.collectedPowerups);

        // ANOTHER COLLECT WHILE THE FIRST SOUND PLAYS
        Round.Frames(0.5f);
        Round.Powerups(false).First(p => p != powerup).gameObject.SendMessage("OnTriggerEnter", body);
        // From the first collect: at emoteLength − 0.1 s every block is still kinematic and at
        // emoteLength + 0.1 s six are loose, so the second collect at 0.5 s does not delay the
        // demolition.
        Round.Frames(emoteLength - 0.6f);
        Assert.All(tower.GetComponentsInChildren<Rigidbody>(), block => Assert.True(block.isKinematic));
        Round.Frames(0.2f);
        Assert.Equal(6, tower.GetComponentsInChildren<Rigidbody>().Count(block => !block.isKinematic));

        // THE AMBIENT COMES BACK WHEN THE LAST SOUND ENDS
        Round.Frames(0.5f);
        // This is emoteLength + 0.1 s after the second collect.
        Assert.Equal(0.6f, GameObject.Find("Ambient").GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void SkinPowerupShowsTheSkinAfterItsDelayThenPlaysTheAfterAnimation()
    {
        Scenes.Load(GameScene.Build);
        Round.PlayIntro();
        SpawnablePowerUp powerup = Round.Powerups(false).First(p => p.name == "Crown(Clone)" || p.name == "Cape(Clone)");
        PowerUpSkinChangeOption options = powerup.powerUpSkinChangeOptions;
        HumanoidCore player = SpiritoLibroManager.instance.player;
        // The skins are the first three children of the player's first child.
        GameObject[] skins = Enumerable.Range(0, 3).Select(i => player.transform.GetChild(0).GetChild(i).gameObject).ToArray();

        powerup.gameObject.SendMessage("OnTriggerEnter", player.rb.GetComponent<Collider>());
        Assert.Equal(options.skinChangeAnimationIndex, player.GetComponent<HumanoidEmotes>().playingEmote);
        // Just before delayBeforeSkinChange only skin 0 shows; 0.1 s after it only skinIndex does
        // while the same emote keeps playing.
        Round.Frames(options.delayBeforeSkinChange - 0.1f);
        Assert.True(skins[0].activeSelf);
        Round.Frames(0.2f);
        Assert.Equal(Enumerable.Range(0, 3).Select(i => i == options.skinIndex), skins.Select(s => s.activeSelf));
        Assert.Equal(options.skinChangeAnimationIndex, player.GetComponent<HumanoidEmotes>().playingEmote);
        Round.Frames(options.delayAfterSkinChange);
        Assert.Equal(options.animationAfterSkinChangeIndex, player.GetComponent<HumanoidEmotes>().playingEmote);
    }
}
