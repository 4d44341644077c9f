using System;
using System.Collections.Generic;
using System.IO;
using Humanoid_Basics.Core.Helpers;
using Humanoid_Basics.Player;
using UnityEngine;

// The stand-in keeps static state (scene, time, input): one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Host-built objects as the level pieces find them in a scene.
/// </summary>
internal static class Scenes
{
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    public static string HighscoreFile => Path.Combine(Directory.CreateDirectory(DataPath).FullName, "highscores.txt");

    public static void Load(Action build)
    {
        Host.SetDataPath(DataPath);
        Host.Load(0, build);
    }

    // The player: tagged root with HumanoidCore and emotes, a child body (a ragdoll bone) with a
    // rigidbody and a collider; and the camera system that the pieces shake.
    public static HumanoidCore Player(Vector3 position = default)
    {
        new GameObject("Camera").AddComponent<CameraSystem>().cameraObject = new GameObject("Camera Object");
        GameObject player = new GameObject("Player") { tag = "Player" };
        player.transform.position = position;
        HumanoidCore core = player.AddComponent<HumanoidCore>();
        player.AddComponent<HumanoidEmotes>().animationList = new List<EmoteAnimation>
        {
            new EmoteAnimation { animLength = 2f }, new EmoteAnimation { animLength = 1f }, new EmoteAnimation { animLength = 3f }
        };
        GameObject body = Child(player, "Body", Vector3.zero);
        body.tag = "Bone";
        core.rb = body.AddComponent<Rigidbody>();
        body.AddComponent<Collider>();
        core.transformToRotate = player.transform;
        core.playerAnimator = player.AddComponent<Animator>();
        return core;
    }

    public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    // The manager with only its pool: disabled, so no intro and no round run.
    public static SpiritoLibroManager Manager(int powerups)
    {
        SpiritoLibroManager manager = new GameObject("Manager").AddComponent<SpiritoLibroManager>();
        manager.enabled = false;
        for (int i = 0; i < powerups; i++)
        {
            GameObject prefab = Host.Prefab(new GameObject("Powerup"));
            Host.Set(prefab.AddComponent<SpawnablePowerUp>(), "mesh", Child(prefab, "Mesh", Vector3.zero));
            manager.powerupPool.Add(prefab);
        }
        return manager;
    }

    public static ExplosiveBarrel Barrel(GameObject parent, Vector3 localPosition)
    {
        GameObject barrel = Child(parent, "Barrel", localPosition);
        barrel.tag = "Explosive";
        barrel.AddComponent<AudioSource>();
        barrel.AddComponent<MeshRenderer>();
        Child(barrel, "Fire", Vector3.zero).AddComponent<ParticleSystem>();
        ExplosiveBarrel explosive = barrel.AddComponent<ExplosiveBarrel>();
        explosive.explosionClips = new[] { new AudioClip { length = 1f } };
        return explosive;
    }

    public static Collision Hit(GameObject other, Vector3 relativeVelocity, Vector3 point = default)
    {
        return new Collision { gameObject = other, relativeVelocity = relativeVelocity, contacts = new[] { new ContactPoint { point = point } } };
    }
}
