using System.Collections.Generic;
using Humanoid_Basics.Core.Helpers;
using Humanoid_Basics.Player;
using TMPro;
using UnityEngine;

/// <summary>
/// The host's part: builds the game scene from the project's classes, wired as a scene file would
/// hold them. Art is left out: every tile, mesh and skin is a blank object.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// When Build runs outside a scene load, each AddComponent wakes its object at once, so an
    /// Awake sees only the fields set before that call. Inside a load, every object wakes after
    /// Build returns.
    /// </summary>
    public static void Build()
    {
        // CAMERA
        GameObject camera = new GameObject("Camera");
        camera.transform.position = new Vector3(0f, 12f, -20f);
        CameraSystem cameraSystem = camera.AddComponent<CameraSystem>();
        cameraSystem.cameraObject = camera;

        // PLAYER
        GameObject player = new GameObject("Player") { tag = "Player" };
        HumanoidCore core = player.AddComponent<HumanoidCore>();
        HumanoidEmotes emotes = player.AddComponent<HumanoidEmotes>();
        // The powerups below pass animation indices from 0 to 2, which matches these three
        // entries.
        emotes.animationList = new List<EmoteAnimation>
        {
            new EmoteAnimation { animLength = 2f },
            new EmoteAnimation { animLength = 3f },
            new EmoteAnimation { animLength = 1.5f }
        };
        SkinChanger skinChanger = Child(player, "Skins").AddComponent<SkinChanger>();
        // Only Skin0 starts active. The powerups' skinIndex values go up to 2, so this array needs
        // at least three entries.
        Host.Set(skinChanger, "skins", new[] { Child(skinChanger.gameObject, "Skin0"), Hidden(Child(skinChanger.gameObject, "Skin1")), Hidden(Child(skinChanger.gameObject, "Skin2")) });
        GameObject body = Child(player, "Body");
        body.tag = "Bone";
        // The rigidbody sits on the Body child, not on the player root, and Jump pushes this body.
        core.rb = body.AddComponent<Rigidbody>();
        body.AddComponent<Collider>();
        core.transformToRotate = player.transform;
        core.playerAnimator = player.AddComponent<Animator>();

        // MANAGER
        GameObject manager = new GameObject("Manager");
        SpiritoLibroManager spiritoLibro = manager.AddComponent<SpiritoLibroManager>();
        spiritoLibro.player = core;
        spiritoLibro.powerupPool = new List<GameObject> { Powerup("Crown", true, 0, 1), Powerup("Dance", false, 1, 0), Powerup("Cape", true, 2, 2), Powerup("Wave", false, 2, 0) };
        spiritoLibro.bookPowerup = Powerup("Book", false, 0, 0);
        // The book is the only powerup with winsGame set, and it is kept out of the pool.
        spiritoLibro.bookPowerup.GetComponent<SpawnablePowerUp>().winsGame = true;
        spiritoLibro.finalCutSceneTarget = Child(manager, "Book Target").transform;
        ThirdPersonControls_Override controls = manager.AddComponent<ThirdPersonControls_Override>();
        controls.humanoidCore = core;
        controls.humanoidEmotes = emotes;
        controls.cameraCore = cameraSystem;
        manager.AddComponent<AudioSource>().clip = new AudioClip { name = "Collected", length = 1.5f };

        new GameObject("Ambient").AddComponent<AudioSource>().volume = 0.6f;
        new GameObject("Highscores").AddComponent<HighscoreManager>();

        // UI
        GameObject ui = new GameObject("UI");
        UIManager uiManager = ui.AddComponent<UIManager>();
        Host.Set(uiManager, "scoreText", Text(ui, "Score"));
        Host.Set(uiManager, "timerText", Text(ui, "Timer"));
        uiManager.introSlides = new[] { Child(ui, "Slide 1"), Child(ui, "Slide 2"), Child(ui, "Slide 3") };
        // Both ending screens start inactive, so their Countdown and Highscore texts stay hidden
        // along with them.
        GameObject winScreen = Hidden(Child(ui, "Win Screen"));
        GameObject loseScreen = Hidden(Child(ui, "Lose Screen"));
        Host.Set(uiManager, "endingWinScreen", winScreen);
        Host.Set(uiManager, "endingLoseScreen", loseScreen);
        // Order matters here: entry 0 is the win screen's countdown and entry 1 is the lose
        // screen's.
        Host.Set(uiManager, "endgameCountdowns", new[] { Text(winScreen, "Countdown"), Text(loseScreen, "Countdown") });
        Host.Set(uiManager, "highscoreTexts", new[] { Text(winScreen, "Highscore 1"), Text(winScreen, "Highscore 2"), Text(winScreen, "Highscore 3") });

        // WORLD
        GameObject world = new GameObject("World");
        WorldManager worldManager = world.AddComponent<WorldManager>();
        Host.Set(worldManager, "floorTilesPerSide", 5);
        Host.Set(worldManager, "centralTile", Tile("Central Plaza"));
        Host.Set(worldManager, "outerTile", Tile("Sea"));
        Host.Set(worldManager, "prefabTiles", new[] { JengaTower(), MountainPiece(), RimbalzonePiece() });
        Host.Set(worldManager, "floorTiles", new[] { Weighted(Tile("Grass"), 2f), Weighted(Tile("Sand"), 1f) });
        Host.Set(worldManager, "vegetationPrefabs", new[] { Weighted(Tile("Tree"), 1f) });
        Host.Set(worldManager, "worldBoundsCollider", new GameObject("World Bounds"));
    }

    /// <summary>
    /// A new object starts at the world origin, and setting parent keeps its world position. Under
    /// an unrotated parent, the local position therefore comes out as the parent's position
    /// negated, so callers that need a set offset assign localPosition afterwards.
    /// </summary>
    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    private static TextMeshProUGUI Text(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<TextMeshProUGUI>();
    }

    private static GameObject Tile(string name)
    {
        return Host.Prefab(new GameObject(name));
    }

    private static WorldManager.RandomicPrefab Weighted(GameObject prefab, float chance)
    {
        return new WorldManager.RandomicPrefab { prefab = prefab, chance = chance, sizeMultiplier = 1f };
    }

    private static GameObject Powerup(string name, bool isSkinChanger, int skinIndex, int animationIndex)
    {
        GameObject prefab = Tile(name);
        prefab.AddComponent<Collider>();
        SpawnablePowerUp powerup = prefab.AddComponent<SpawnablePowerUp>();
        Host.Set(powerup, "isSkinChanger", isSkinChanger);
        Host.Set(powerup, "animationIndex", animationIndex);
        Host.Set(powerup, "mesh", Child(prefab, "Mesh"));
        Host.Set(powerup, "animationDuration", 2f);
        // Height starts and ends at 1 and peaks at 1.5 halfway through. Rotation rises evenly from
        // 0 to 1.
        Host.Set(powerup, "heightOverTime", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 1.5f), new Keyframe(1f, 1f)));
        Host.Set(powerup, "rotationOverTime", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
        // Every powerup shares these options apart from skinIndex.
        powerup.powerUpSkinChangeOptions = new PowerUpSkinChangeOption
        {
            skinIndex = skinIndex,
            skinChangeAnimationIndex = 2,
            delayBeforeSkinChange = 1f,
            playAnimationAfterSkinChange = true,
            delayAfterSkinChange = 0.5f,
            animationAfterSkinChangeIndex = 1
        };
        return prefab;
    }

    private static PowerupSpawnAtStart SpawnPoint(GameObject tile, Vector3 localPosition)
    {
        GameObject spawnPoint = Child(tile, "Powerup Spawn");
        spawnPoint.transform.localPosition = localPosition;
        return spawnPoint.AddComponent<PowerupSpawnAtStart>();
    }

    private static GameObject JengaTower()
    {
        GameObject tower = Tile("Jenga Tower");
        // Six kinematic blocks are stacked one unit apart, with centres from y 0.5 to 5.5. The
        // spawn point at y 7 sits above the top one.
        for (int i = 0; i < 6; i++)
        {
            GameObject block = Child(tower, "Block " + i);
            block.transform.localPosition = new Vector3(0f, 0.5f + i, 0f);
            block.AddComponent<Rigidbody>().isKinematic = true;
        }
        // Only the tower hands its spawn point to a script. The other pieces just carry one as a
        // child.
        Host.Set(tower.AddComponent<JengaDemolition>(), "powerUpSpawnPoint", SpawnPoint(tower, new Vector3(0f, 7f, 0f)));
        return tower;
    }

    private static GameObject MountainPiece()
    {
        GameObject piece = Tile("Mountain");
        Mountain mountain = piece.AddComponent<Mountain>();
        mountain.climbableElementPrefab = Tile("Mountain Layer");
        mountain.topPrefab = Tile("Summit");
        SpawnPoint(piece, new Vector3(0f, 3.5f, 0f));
        return piece;
    }

    private static GameObject RimbalzonePiece()
    {
        GameObject piece = Tile("Rimbalzone");
        // The x scale of 2 leaves the spawn point, at x 0, where it was.
        piece.transform.localScale = new Vector3(2f, 1f, 1f);
        piece.AddComponent<Rimbalzone>().rimbalzonePrefab = Tile("Bouncer");
        SpawnPoint(piece, new Vector3(0f, 1f, 0f));
        return piece;
    }
}
