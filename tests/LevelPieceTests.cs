/*
 * Tests each level piece alone: Piece<T> loads a scene holding a player at (40, 0, 0) and the
 * piece at a given position, runs an optional setup that fills private fields through Host.Set,
 * and takes one Host.Step before returning. The tests then play the engine's part, sending
 * OnCollisionEnter, OnTriggerEnter and their Stay and Exit forms with collisions made by
 * Scenes.Hit, and advance time with Host.Step or Host.Run. Expected numbers fit a step of 0.02 s,
 * which the foot test bears out: 25 steps cover a quarter of its 2 s stomp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Humanoid_Basics.Core.Helpers;
using Humanoid_Basics.Player;
using UnityEngine;
using Xunit;

/// <summary>
/// Each level piece on host-built objects, driven by the messages that the engine and physics send.
/// </summary>
public class LevelPieceTests
{
    /// <summary>
    /// Reassigned by every Piece call; Body and the tests read the player of the scene loaded last.
    /// </summary>
    private static HumanoidCore player;

    /// <summary>
    /// The piece and the setup are built inside the Scenes.Load callback after the player, so setup
    /// code can already use player; the Host.Step afterwards runs the scene once before any message
    /// is sent.
    /// </summary>
    private static T Piece<T>(Vector3 position, Action<T> setup = null) where T : Component
    {
        T piece = null;
        Scenes.Load(() =>
        {
            player = Scenes.Player(new Vector3(40f, 0f, 0f));
            piece = new GameObject(typeof(T).Name).AddComponent<T>();
            piece.transform.position = position;
            setup?.Invoke(piece);
        });
        Host.Step();
        return piece;
    }

    /// <summary>
    /// Passed as the other collider when a trigger message plays the player touching a piece.
    /// </summary>
    private static Collider Body => player.rb.GetComponent<Collider>();

    /// <summary>
    /// A loose body with a collider and a rigidbody, outside any piece, used as a non-player target
    /// whose velocity is read.
    /// </summary>
    private static Rigidbody Crate(Vector3 position)
    {
        GameObject crate = new GameObject("Crate");
        crate.transform.position = position;
        crate.AddComponent<Collider>();
        return crate.AddComponent<Rigidbody>();
    }

    private static void AssertClose(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        // Compares by distance, so the tolerance covers the whole vector rather than each axis.
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
    }

    [Fact]
    public void BarrelsExplodeOnHardHitsInAChainThenSpawnOnePowerup()
    {
        ExplosiveBarrel first = null, second = null;
        Rigidbody crate = null;
        ExplodingBarrelsPowerup barrels = Piece<ExplodingBarrelsPowerup>(new Vector3(0f, 0f, 10f), group =>
        {
            Scenes.Manager(2);
            // The powerup is expected at the group's position plus this offset: (0, 0, 10) + (0,
            // 1, 0) = (0, 1, 10).
            Host.Set(group, "powerupSpawnOffset", Vector3.up);
            first = Scenes.Barrel(group.gameObject, Vector3.zero);
            second = Scenes.Barrel(group.gameObject, new Vector3(2f, 0f, 0f));
            crate = Crate(new Vector3(0f, 0f, 13f));
        });
        Rigidbody body = first.GetComponent<Rigidbody>();

        // The second Hit argument has magnitude 3 here and 6 on the next hit; only the stronger
        // one sets the barrel off, so the threshold lies between them.
        first.gameObject.SendMessage("OnCollisionEnter", Scenes.Hit(crate.gameObject, new Vector3(0f, 3f, 0f)));
        Host.Step();
        Assert.False(body.isKinematic);

        first.gameObject.SendMessage("OnCollisionEnter", Scenes.Hit(crate.gameObject, new Vector3(0f, 6f, 0f)));
        Host.Step();
        // An exploded barrel turns kinematic; the crate 3 m straight along +z from the barrel at
        // (0, 0, 10) is pushed along +z only.
        Assert.True(body.isKinematic);
        Assert.True(first.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(first.GetComponent<AudioSource>().isPlaying);
        Assert.InRange(first.GetComponent<AudioSource>().pitch, 0.8f, 1.2f);
        Assert.Equal(0.5f, CameraSystem.Instance.shakeAmount, 3);
        Assert.True(crate.velocity.z > 0f && crate.velocity.x == 0f);

        // THE NEIGHBOUR 2 M AWAY GOES OFF 2 S LATER, FARTHER FROM THE CAMERA
        Host.Run(1.9f);
        Assert.False(second.GetComponent<Rigidbody>().isKinematic);
        // No powerup while only one barrel has gone off; exactly one appears after the second.
        Assert.Empty(UnityEngine.Object.FindObjectsByType<SpawnablePowerUp>(FindObjectsSortMode.None));
        Host.Run(0.2f);
        Assert.True(second.GetComponent<Rigidbody>().isKinematic);
        // Both shakes fit 1 − d/20 with d the barrel's distance from the origin: 10 m gives 0.5,
        // and the neighbour at (2, 0, 10) is √104 ≈ 10.2 m away, giving about 0.49.
        Assert.Equal(1f - Mathf.Sqrt(104f) / 20f, CameraSystem.Instance.shakeAmount, 3);
        SpawnablePowerUp powerup = Assert.Single(UnityEngine.Object.FindObjectsByType<SpawnablePowerUp>(FindObjectsSortMode.None));
        AssertClose(new Vector3(0f, 1f, 10f), powerup.transform.position);

        // The first barrel, about 5.1 s past its blast, is destroyed, which Unity reports as equal
        // to null; the second, about 3.1 s past its blast, and the group remain.
        Host.Run(3f);
        Assert.True(first == null);
        Assert.True(barrels != null && second != null);
    }

    [Fact]
    public void GoalAfterThePlayersTouchSpawnsOnePowerupAndStrayBallsAreReset()
    {
        GameObject ball = null, npc = null;
        Goal goal = null;
        Piece<Stadium>(new Vector3(10f, 0f, 0f), s =>
        {
            Scenes.Manager(2);
            // The stadium at (10, 0, 0) puts the goal at (18, 0, 0) and its spawn point at (17, 1,
            // 0), the powerup position asserted below.
            ball = Scenes.Child(s.gameObject, "Ball", new Vector3(3f, 1f, 0f));
            ball.AddComponent<Collider>();
            ball.AddComponent<Rigidbody>();
            ball.AddComponent<StadiumBall>();
            Host.Set(s, "ball", ball);
            goal = Scenes.Child(s.gameObject, "Goal", new Vector3(8f, 0f, 0f)).AddComponent<Goal>();
            goal.gameObject.AddComponent<AudioSource>();
            Host.Set(goal, "stadium", s);
            Host.Set(goal, "particles", goal.gameObject.AddComponent<ParticleSystem>());
            Host.Set(goal, "audioSource", goal.GetComponent<AudioSource>());
            goal.prefabSpawnPoint = Scenes.Child(goal.gameObject, "Spawn", new Vector3(-1f, 1f, 0f)).transform;
            npc = new GameObject("Npc") { tag = "Npc" };
        });
        List<SpawnablePowerUp> Powerups() => UnityEngine.Object.FindObjectsByType<SpawnablePowerUp>(FindObjectsSortMode.None).ToList();

        // After a touch only from an object tagged Npc the goal does not score: the ball just
        // returns to local (0, 2, 0) and nothing spawns.
        ball.SendMessage("OnCollisionEnter", Scenes.Hit(npc, Vector3.one));
        goal.gameObject.SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
        AssertClose(new Vector3(0f, 2f, 0f), ball.transform.localPosition);
        Assert.Empty(Powerups());

        ball.SendMessage("OnCollisionEnter", Scenes.Hit(player.rb.gameObject, Vector3.one));
        ball.GetComponent<Rigidbody>().velocity = Vector3.one;
        // After the player's touch the goal scores: the ball stops, one powerup spawns and the
        // particles play; the ball entering again still leaves a single powerup.
        goal.gameObject.SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
        Assert.Equal(Vector3.zero, ball.GetComponent<Rigidbody>().velocity);
        AssertClose(new Vector3(17f, 1f, 0f), Assert.Single(Powerups()).transform.position);
        Assert.True(goal.GetComponent<ParticleSystem>().isPlaying);
        goal.gameObject.SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
        Host.Step();
        Assert.Single(Powerups());

        // OUT OF BOUNDS: PUT BACK BY THE 5 S CHECK
        ball.transform.localPosition = new Vector3(0f, 1f, 6f);
        Host.Run(5f);
        // The check puts the ball at the same local (0, 2, 0) that a goal uses.
        AssertClose(new Vector3(0f, 2f, 0f), ball.transform.localPosition);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MagnetBallChasesInRangeWandersOutOfItAndJumpsAwayAfterAHit(bool targetAssigned)
    {
        Rigidbody ball = null;
        MagnetBall magnet = Piece<MagnetBall>(new Vector3(30f, 0f, 0f), m =>
        {
            ball = Scenes.Child(m.gameObject, "Ball", Vector3.zero).AddComponent<Rigidbody>();
            if (targetAssigned) Host.Set(m, "target", player.rb.transform);
        });
        // The ball starts at (30, 0, 0), 10 m short of the player along x; after 2.1 s its
        // velocity points along (1, 0.8, 0), toward the player and upward.
        Host.Run(2.1f);
        AssertClose(new Vector3(1f, 0.8f, 0f).normalized, ball.velocity.normalized);

        // OUT OF RANGE: A RANDOM NUDGE, ALWAYS UP
        ball.velocity = Vector3.zero;
        // Now 30 m from the magnet, the player is out of range, which places the range between 10
        // and 30 m.
        player.transform.position = new Vector3(60f, 0f, 0f);
        Host.Run(2.1f);
        Assert.InRange(new Vector3(ball.velocity.x, 0f, ball.velocity.z).magnitude, 0f, 5f);
        Assert.True(ball.velocity.y > 0f);

        // A HIT: RAGDOLL, COOLDOWN, AND A JUMP AWAY 4 S LATER
        player.transform.position = new Vector3(40f, 0f, 0f);
        magnet.gameObject.SendMessage("OnCollisionEnter", Scenes.Hit(player.rb.gameObject, Vector3.one));
        Assert.True(player.isRagdoll);
        // Zeroing the ball here lets the later velocity jump be measured.
        ball.velocity = Vector3.zero;

        // A TOUCH ON THE FALLEN BODY DURING THE COOLDOWN: STILL DOWN, NO SECOND JUMP
        Host.Run(1f);
        magnet.gameObject.SendMessage("OnCollisionEnter", Scenes.Hit(player.rb.gameObject, Vector3.one));
        Assert.True(player.isRagdoll);
        // From the hit, the jump comes between 3.9 and 4.1 s: y rises by over 29.9 and x falls by
        // over 27, away from the player on +x; the touch at 1 s neither shifts it nor, as the
        // check after 4.9 s shows, adds a second jump.
        Host.Run(2.9f);
        Vector3 before = ball.velocity;
        Host.Run(0.2f);
        Assert.True(ball.velocity.y - before.y > 29.9f && ball.velocity.x - before.x < -27f);
        Host.Run(0.8f);
        before = ball.velocity;
        Host.Run(0.2f);
        Assert.True(ball.velocity.y - before.y < 20f);
    }

    [Fact]
    public void MountainStacksNarrowingLayersUnderItsTop()
    {
        Mountain mountain = Piece<Mountain>(new Vector3(5f, 1f, 0f), m =>
        {
            m.climbableElementPrefab = Host.Prefab(new GameObject("Layer"));
            m.topPrefab = Host.Prefab(new GameObject("Top"));
        });
        Assert.Equal(11, mountain.transform.childCount);
        for (int level = 0; level < 10; level++)
        {
            Transform layer = mountain.transform.GetChild(level);
            // Layer i sits at y = 1 + 0.0625 + 0.3·i with width 0.25·(10 − i): layer 0 at 1.0625
            // and 2.5 wide, layer 9 at 3.7625 and 0.25 wide, and the top a further 0.3 up at
            // 4.0625.
            AssertClose(new Vector3(5f, 1.0625f + 0.3f * level, 0f), layer.position);
            AssertClose(new Vector3(0.25f * (10 - level), 1f, 0.25f * (10 - level)), layer.localScale);
        }
        AssertClose(new Vector3(5f, 4.0625f, 0f), mountain.transform.GetChild(10).position);
    }

    [Fact]
    public void MovingPlatformPingPongsAndCarriesTheGroundedPlayerWhileOnIt()
    {
        // The offset (4, 0, 0) from x = 1 puts the far end at x = 5.
        MovingPlatform platform = Piece<MovingPlatform>(new Vector3(1f, 0f, 0f), p => Host.Set(p, "endPointOffset", new Vector3(4f, 0f, 0f)));
        List<float> xs = new List<float>();
        for (int i = 0; i < 150; i++)
        {
            Host.Step();
            xs.Add(platform.transform.position.x);
        }
        Assert.InRange(xs.Min(), 1f, 1.01f);
        Assert.InRange(xs.Max(), 4.99f, 5f);
        // Positions repeat 100 steps later, so a full trip out and back takes 100 steps.
        Assert.All(Enumerable.Range(0, 50), i => Assert.Equal(xs[i], xs[i + 100], 2));

        Vector3 start = player.transform.position;
        // The player stands far from the platform at (40, 0, 0): carrying depends only on the
        // trigger messages and the grounded flag, not on real overlap.
        player.grounded = false;
        platform.gameObject.SendMessage("OnTriggerStay", Body);
        Host.Step(10);
        Assert.Equal(start, player.transform.position);
        player.grounded = true;
        float platformStart = platform.transform.position.x;
        Host.Step(10);
        // Once grounded, the player's x follows the platform's to within 0.15 over ten steps.
        Assert.Equal(platform.transform.position.x - platformStart, player.transform.position.x - start.x, 0.15f);

        platform.gameObject.SendMessage("OnTriggerExit", Body);
        start = player.transform.position;
        Host.Step(10);
        Assert.Equal(start, player.transform.position);
    }

    [Fact]
    public void GiantFootStompsOnceWhenThePlayerEntersAndItsColliderPushesAndDetonates()
    {
        Transform foot = null;
        Piedone piedone = Piece<Piedone>(new Vector3(20f, 0f, 0f), p =>
        {
            Scenes.Child(p.gameObject, "Dust", Vector3.zero).AddComponent<ParticleSystem>();
            foot = Scenes.Child(p.gameObject, "Foot", Vector3.zero).transform;
            foot.gameObject.AddComponent<PiedoneCollider>();
            Host.Set(p, "foot", foot);
            Host.Set(p, "duration", 2f);
            // Over the 2 s duration the curves run foot height 5 → 0 → 5 and scale 0 → 2 → 0, so
            // the stomp lands at the midpoint, 1 s.
            Host.Set(p, "heightOverTime", new AnimationCurve(new Keyframe(0f, 5f), new Keyframe(0.5f, 0f), new Keyframe(1f, 5f)));
            Host.Set(p, "scaleOverTime", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 2f), new Keyframe(1f, 0f)));
            Host.Set(p, "smashAudioClip", new AudioClip { length = 1f });
        });
        Assert.Equal(Vector3.zero, foot.localScale);
        Assert.Equal(5f, foot.localPosition.y);

        piedone.gameObject.SendMessage("OnTriggerEnter", Body);
        // 25 steps bring the foot halfway down, height 2.5 and scale 1, a quarter through the
        // curves: 0.5 s of 2 s.
        Host.Step(25);
        Assert.Equal(2.5f, foot.localPosition.y, 3);
        Assert.Equal(1f, foot.localScale.x, 3);
        // A second entry mid-stomp must not start another.
        piedone.gameObject.SendMessage("OnTriggerEnter", Body);
        Host.Step(23);
        // After 48 steps, 0.96 s, nothing has hit; after 52, 1.04 s, the sound, ragdoll, dust and
        // a 0.5 shake have happened, bracketing the curve's bottom at 1 s.
        Assert.False(piedone.GetComponent<AudioSource>().isPlaying || player.isRagdoll);
        Host.Step(4);
        Assert.True(piedone.GetComponent<AudioSource>().isPlaying && player.isRagdoll);
        Assert.True(piedone.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.Equal(0.5f, CameraSystem.Instance.shakeAmount, 3);
        // At about 2.14 s the stomp is over: the foot is back at height 5 with zero scale and the
        // 1 s clip has ended, but the player stays ragdolled.
        Host.Run(1.1f);
        Assert.True(player.isRagdoll);
        Assert.False(piedone.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(5f, foot.localPosition.y);
        Assert.Equal(Vector3.zero, foot.localScale);

        // THE FOOT'S COLLIDER: SIDEWAYS PUSH, DETONATION, NOTHING FOR THE PLAYER
        Rigidbody crate = Crate(new Vector3(20f, 3f, -2f));
        foot.gameObject.SendMessage("OnTriggerEnter", crate.GetComponent<Collider>());
        // The crate lies 2 m toward −z from the foot, which stands over x = 20, so the push is
        // horizontal and away from it, speed 20, with no lift.
        AssertClose(new Vector3(0f, 0f, -20f), crate.velocity);
        // The barrel lies far from the foot yet still goes off when the foot's trigger reports it.
        ExplosiveBarrel barrel = Scenes.Barrel(new GameObject("Barrels"), new Vector3(0f, 0f, 40f));
        foot.gameObject.SendMessage("OnTriggerEnter", barrel.GetComponent<Collider>());
        Host.Step();
        Assert.True(barrel.GetComponent<Rigidbody>().isKinematic);
        foot.gameObject.SendMessage("OnTriggerEnter", Body);
        Assert.Equal(Vector3.zero, player.rb.velocity);
    }

    [Fact]
    public void PoolTrampolineBouncesWithDistanceAndPercentAndSnapsBackWhenRunaway()
    {
        PoolTrampoline trampoline = Piece<PoolTrampoline>(Vector3.up, t => t.transform.parent = new GameObject("Pool").transform);
        Rigidbody rb = trampoline.GetComponent<Rigidbody>();
        // Expected bounce speed per unit of bouncePercent: 500 · √5 · 0.02 ≈ 22.36, where √5 is
        // the length of the vector (2, 1, 0) passed to Scenes.Hit.
        float perPercent = 500f * Mathf.Sqrt(5f) * 0.02f;
        // Clears what Piece's first step left, so the first stay sets the speed from zero: 0.2 ×
        // 22.36 ≈ 4.47 m/s.
        rb.velocity = Vector3.zero;
        Host.Set(trampoline, "bouncePercent", 0.2f);
        Collision onIt = Scenes.Hit(player.rb.gameObject, Vector3.zero, new Vector3(2f, 1f, 0f));

        trampoline.gameObject.SendMessage("OnCollisionStay", onIt);
        Assert.Equal(0.2f * perPercent, rb.velocity.y, 3);
        Host.Run(1f);
        trampoline.gameObject.SendMessage("OnCollisionStay", onIt);
        Assert.Equal(0.3f * perPercent, rb.velocity.y, 2);

        // LEAVING ADDS 0.2; OVER 10 M/S IT SNAPS BACK TO ITS START POSE
        trampoline.gameObject.SendMessage("OnCollisionExit", onIt);
        trampoline.gameObject.SendMessage("OnCollisionStay", onIt);
        // The factor 0.6 gives about 13.4 m/s, above the 10 m/s limit.
        Assert.Equal(0.6f * perPercent, rb.velocity.y, 2);
        trampoline.transform.localPosition = new Vector3(0f, 3f, 0f);
        Host.Step();
        // One step returns the moved body to its start local position (0, 1, 0) under the Pool
        // parent and clears its velocity.
        Assert.Equal(Vector3.zero, rb.velocity);
        Assert.Equal(Vector3.up, trampoline.transform.localPosition);
    }

    [Fact]
    public void RimbalzoneFillsItsCircleWithTrampolines()
    {
        Rimbalzone rimbalzone = Piece<Rimbalzone>(new Vector3(20f, 0f, 0f), r => r.rimbalzonePrefab = Host.Prefab(new GameObject("Trampoline")));
        List<Vector3> cells = Enumerable.Range(0, rimbalzone.transform.childCount).Select(i => rimbalzone.transform.GetChild(i).localPosition).ToList();
        // 49 is exactly the count of integer points with x² + z² ≤ 16: 9 at x = 0, 7 at each of ±1
        // and ±2, 5 at ±3 and 1 at ±4; with all 49 distinct and inside radius 4, each such point
        // holds one trampoline.
        Assert.Equal(49, cells.Count);
        Assert.Equal(49, cells.Select(c => (Mathf.RoundToInt(c.x), Mathf.RoundToInt(c.z))).Distinct().Count());
        Assert.All(cells, c => Assert.True(c.magnitude <= 4f && c.y == 0f && c.x == Mathf.RoundToInt(c.x) && c.z == Mathf.RoundToInt(c.z)));
    }

    [Fact]
    public void SharkFinLaunchesAndRagdollsThePlayerOncePerSecond()
    {
        GameObject fin = null;
        Piece<Shark>(new Vector3(35f, 0f, 0f), s =>
        {
            fin = Scenes.Child(s.gameObject, "Fin", new Vector3(3f, 0f, 0f));
            fin.AddComponent<SharkCollider>();
        });
        fin.SendMessage("OnCollisionEnter", Scenes.Hit(player.rb.gameObject, Vector3.one));
        // The launch is (100, 200, 0): 100 along +x, away from the fin 2 m short of the player,
        // plus 200 up; the ragdoll follows only on the next step.
        AssertClose(new Vector3(100f, 200f, 0f), player.rb.velocity);
        Assert.False(player.isRagdoll);
        Host.Step();
        Assert.True(player.isRagdoll);

        // A second hit a step later, inside the one-second window, changes nothing: the velocity
        // still equals the first launch.
        fin.SendMessage("OnCollisionEnter", Scenes.Hit(player.rb.gameObject, Vector3.one));
        Host.Step();
        AssertClose(new Vector3(100f, 200f, 0f), player.rb.velocity);
        Assert.True(player.isRagdoll);
    }

    [Fact]
    public void SpinningPlatformDrivesTheGroundedPlayerAlongItsSpin()
    {
        SpinningTest platform = Piece<SpinningTest>(new Vector3(38f, 0f, 0f));
        platform.gameObject.SendMessage("OnCollisionStay", Scenes.Hit(player.rb.gameObject, Vector3.zero));
        Host.Step();
        // The player stands 2 m from the platform's centre; 300 °/s in radians times 2 m gives a
        // tangential speed of about 10.47 along +z.
        AssertClose(new Vector3(0f, 0f, 300f * Mathf.Deg2Rad * 2f), player.rb.velocity);

        platform.gameObject.SendMessage("OnCollisionExit", Scenes.Hit(player.rb.gameObject, Vector3.zero));
        player.rb.velocity = Vector3.zero;
        Host.Step();
        Assert.Equal(Vector3.zero, player.rb.velocity);
    }

    [Fact]
    public void TornadoPullsCirclesAndLiftsLessWithHeight()
    {
        Tornado tornado = Piece<Tornado>(Vector3.zero);
        Rigidbody low = Crate(new Vector3(3f, 2f, 0f)), high = Crate(new Vector3(3f, 12f, 0f));
        tornado.gameObject.SendMessage("OnTriggerStay", low.GetComponent<Collider>());
        tornado.gameObject.SendMessage("OnTriggerStay", high.GetComponent<Collider>());

        // The pull points from each crate to the tornado at the origin with strength 100; added to
        // it are 40 of lift at height 2 and none at 12, and 5 along +z; the sum times 0.02 and
        // 0.995 is the expected velocity.
        Vector3 pull = new Vector3(-3f, -2f, 0f).normalized * 100f;
        AssertClose((pull + new Vector3(0f, 40f, 5f)) * 0.02f * 0.995f, low.velocity);
        Vector3 highPull = new Vector3(-3f, -12f, 0f).normalized * 100f;
        AssertClose((highPull + new Vector3(0f, 0f, 5f)) * 0.02f * 0.995f, high.velocity);
    }

    [Fact]
    public void TrampolineLaunchesThePlayerAndBodiesNearbyThenRisesHoldsAndSettles()
    {
        Rigidbody near = null, far = null;
        Trampoline trampoline = Piece<Trampoline>(new Vector3(40f, 0f, 0f), t =>
        {
            near = Crate(new Vector3(41f, 0f, 0f));
            far = Crate(new Vector3(45f, 0f, 0f));
        });
        // Masses of 80 and 5 both get 20 up, so the launch speed does not depend on mass.
        player.rb.mass = 80f;
        near.mass = 5f;
        player.rb.velocity = new Vector3(1f, -5f, 0f);

        trampoline.gameObject.SendMessage("OnCollisionEnter", Scenes.Hit(player.rb.gameObject, -Vector3.up));
        // The player's y speed is replaced, −5 becoming 20, while x keeps its 1.
        Assert.Equal(new Vector3(1f, 20f, 0f), player.rb.velocity);
        Assert.Equal(new Vector3(0f, 20f, 0f), near.velocity);
        // The crate 1 m away is launched and the one 5 m away is not, so the reach lies between.
        Assert.Equal(Vector3.zero, far.velocity);

        // Risen to 0.5 within 0.32 s, held through 2.12 s, and partway down at 2.52 s.
        Host.Run(0.32f);
        Assert.Equal(0.5f, trampoline.transform.position.y, 3);
        Host.Run(1.8f);
        Assert.Equal(0.5f, trampoline.transform.position.y, 3);
        Host.Run(0.4f);
        Assert.InRange(trampoline.transform.position.y, 0.01f, 0.49f);

        // LANDED ON AGAIN WHILE EASING BACK: RISES FROM WHERE IT IS, HOLDS, THEN SETTLES
        float easing = trampoline.transform.position.y;
        trampoline.gameObject.SendMessage("OnCollisionEnter", Scenes.Hit(player.rb.gameObject, -Vector3.up));
        Host.Step(5);
        // Five steps after the new landing it sits above where it was, so it rises from there
        // rather than from 0; it reaches 0.5 by 0.4 s, holds to 2.2 s and rests at 0 by 3.7 s.
        Assert.InRange(trampoline.transform.position.y, easing + 0.001f, 0.49f);
        Host.Run(0.3f);
        Assert.Equal(0.5f, trampoline.transform.position.y, 3);
        Host.Run(1.8f);
        Assert.Equal(0.5f, trampoline.transform.position.y, 3);
        Host.Run(1.5f);
        Assert.Equal(0f, trampoline.transform.position.y);
    }

    [Fact]
    public void DebugHotkeysToggleTheRagdollAndPlayTheTenEmotes()
    {
        Test hotkeys = Piece<Test>(Vector3.zero, t => t.gameObject.AddComponent<HumanoidCore>().gameObject.AddComponent<HumanoidEmotes>());
        HumanoidCore core = hotkeys.GetComponent<HumanoidCore>();
        Round.Tap(KeyCode.R);
        Assert.True(core.isRagdoll);
        Round.Tap(KeyCode.R);
        Assert.False(core.isRagdoll);
        // Alpha1 to Alpha9 play emotes 0 to 8 and Alpha0 plays emote 9.
        KeyCode[] keys = { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9, KeyCode.Alpha0 };
        for (int i = 0; i < keys.Length; i++)
        {
            Round.Tap(keys[i]);
            Assert.Equal(i, hotkeys.GetComponent<HumanoidEmotes>().playingEmote);
        }
    }

    private static ThirdPersonControls_Override Controls(bool pickupPlugin = false)
    {
        ThirdPersonControls_Override controls = Piece<ThirdPersonControls_Override>(Vector3.zero, c =>
        {
            c.humanoidCore = player;
            c.humanoidEmotes = player.GetComponent<HumanoidEmotes>();
            c.humanoidPickup = pickupPlugin ? player.gameObject.AddComponent<HumanoidPickup>() : null;
        });
        // A yaw of 90° makes the camera look along +x with its right along −z; the 30° pitch must
        // not tilt movement.
        CameraSystem.Instance.cameraObject.transform.rotation = Quaternion.Euler(30f, 90f, 0f);
        return controls;
    }

    [Fact]
    public void ControlsMoveThePlayerRelativeToTheCameraButNotInCutscenesOrWhenDead()
    {
        Controls();
        Host.SetAxis("Horizontal", 1f);
        Host.SetAxis("Vertical", 1f);
        Host.Step();
        Assert.Equal(1f, player.xAxis);
        // Vertical 1 along forward (1, 0, 0) plus horizontal 1 along right (0, 0, −1) gives (1, 0,
        // −1), left unnormalized.
        AssertClose(new Vector3(1f, 0f, -1f), player.moveAxis);
        AssertClose(Quaternion.LookRotation(player.moveAxis) * Vector3.forward, player.rotationAux * Vector3.forward);

        CameraSystem.Instance.ZoomIn(1f);
        Host.Step();
        Assert.Equal(0f, player.xAxis);
        Assert.Equal(Vector3.zero, player.moveAxis);

        Host.Run(1f);
        player.moveAxis = Vector3.zero;
        player.humanoidStatus = HumanoidCore.Status.Dead;
        Host.Step();
        // With the zoom over but the player Dead, xAxis is read again while moveAxis stays zero.
        Assert.Equal(1f, player.xAxis);
        Assert.Equal(Vector3.zero, player.moveAxis);
    }

    [Fact]
    public void ControlKeysJumpCrouchRunAimAndUseTheEquipment()
    {
        ThirdPersonControls_Override controls = Controls();
        Round.Tap(KeyCode.C);
        Assert.True(player.isCrouching);
        Round.Tap(KeyCode.Space);
        Assert.False(player.isCrouching || player.grounded);
        // The jump out of a crouch gives 5 up and ends the crouch; once grounded is set again the
        // next jump gives 10.
        Assert.Equal(5f, player.rb.velocity.y);
        player.grounded = true;
        Round.Tap(controls.jumpKey);
        Assert.Equal(10f, player.rb.velocity.y);

        // RUN: HOLD EITHER KEY OR THE TRIGGER, OR TOGGLE
        foreach (KeyCode key in new[] { controls.runKey, KeyCode.LeftShift })
        {
            Host.Press(key);
            Host.Step();
            Assert.True(player.isRunning);
            Host.Release(key);
            Host.Step();
            Assert.False(player.isRunning);
        }
        Host.SetAxis("LeftTrigger", 0.5f);
        Host.Step();
        Assert.True(player.isRunning);
        Host.SetAxis("LeftTrigger", 0f);
        controls.runMode = ThirdPersonControls.RunMode.Toggle;
        // In Toggle mode each tap flips running: LeftShift turns the current run off and runKey
        // turns it back on.
        Round.Tap(KeyCode.LeftShift);
        Assert.False(player.isRunning);
        Round.Tap(controls.runKey);
        Assert.True(player.isRunning);

        // AIM: HOLD, OR SHOOT WITH A WEAPON; TOGGLE
        Host.Press(controls.aimKey);
        Host.Step();
        Assert.True(player.isAiming);
        Host.Release(controls.aimKey);
        Round.Tap(controls.equipWeaponKey);
        Assert.True(player.equippedWeapon);
        Host.Press(controls.shootKey);
        // Holding shoot for three steps uses the weapon three times and leaves the player aiming
        // after the aim key is up.
        Host.Step(3);
        Host.Release(controls.shootKey);
        Assert.True(player.isAiming);
        Assert.Equal(3, player.weaponUses);
        controls.aimMode = ThirdPersonControls.AimMode.Toggle;
        Round.Tap(controls.aimKey);
        Assert.False(player.isAiming);

        Round.Tap(controls.reloadKey);
        Assert.Equal(1, player.reloads);
        Round.Tap(controls.keyCodes[1]);
        Assert.Equal(1, player.weaponIndex);
        Round.Tap(controls.numKeys[2]);
        Assert.Equal(2, player.GetComponent<HumanoidEmotes>().playingEmote);
    }

    [Fact]
    public void PickupKeyWorksOnlyWithThePickupPluginAndNotAutomatic()
    {
        // Without the pickup plugin this press must pass without error.
        Round.Tap(Controls().pickUpWeaponKey);

        HumanoidPickup pickup = Controls(true).humanoidPickup;
        Round.Tap(KeyCode.F);
        Assert.Equal(1, pickup.pickedUp);
        pickup.automaticPickup = true;
        // With automaticPickup on, the key no longer picks anything up.
        Round.Tap(KeyCode.F);
        Assert.Equal(1, pickup.pickedUp);
    }
}
