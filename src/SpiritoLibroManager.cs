/*
 * Runs one round of the collect-the-powerups game as a scene singleton. It shuffles a pool of
 * powerup prefabs and can play a slide intro with the player ragdolled. It then counts down a
 * five-minute timer while other objects request powerups from the pool and report collections
 * back. Reaching the counted total spawns a book and a camera cutscene. A winning powerup or an
 * expired timer leads to an ending screen, a ten-second countdown and a reload of the scene, and
 * UIManager reads the state, timer and score each frame.
 */
using System.Collections;
using System.Collections.Generic;
using Humanoid_Basics.Core.Helpers;
using Humanoid_Basics.Player;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpiritoLibroManager : MonoBehaviour
{
    // INSTANCE
    public static SpiritoLibroManager instance;

    // PLAYER
    public HumanoidCore player;

    // POWERUPS
    public bool intro = true;
    public List<GameObject> powerupPool = new List<GameObject>();
    public GameObject bookPowerup;
    public Transform finalCutSceneTarget;

    // GAME STATE
    [Header("GAME STATE")]
    public GameState currentState = GameState.Intro;
    private int countdownToNextGame = 10;

    public float gameTimer = 300f;

    public int totalPowerups = 0, collectedPowerups = 0;

    private int introSlideIndex = 0;

    private ThirdPersonControls thirdPersonControls;

    private int powerupPoolCount = 0;

    // AMBIENT DUCK: shared by overlapping collect sounds
    private int ambientDucks = 0;
    private float ambientVolume;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Shuffle
        for (int i = 0; i < powerupPool.Count; i++)
        {
            // Shuffle step: each slot i swaps with a random slot from i to the end, since the int
            // form of Random.Range excludes its upper bound; with three prefabs, slot 0 draws from
            // 0..2, slot 1 from 1..2, and slot 2 keeps itself.
            GameObject temp = powerupPool[i];
            int randomIndex = Random.Range(i, powerupPool.Count);
            powerupPool[i] = powerupPool[randomIndex];
            powerupPool[randomIndex] = temp;
        }

        thirdPersonControls = GetComponent<ThirdPersonControls>();

        // Taken before any RequestPowerup call shrinks the list, so StartPlaying caps the goal by
        // the pool's full size.
        powerupPoolCount = powerupPool.Count;
    }

    private void Start()
    {
        if (intro)
        {
            StartCoroutine(StartIntro());
            return;
        }
        StartCoroutine(StartPlaying());
    }

    private void Update()
    {
        if (currentState == GameState.Intro)
        {
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                introSlideIndex++;
                // Pressing past the last slide hides all of them (no slide has index -1) and
                // starts play; with four slides, the fourth press starts the round.
                if (introSlideIndex == UIManager.instance.introSlides.Length)
                {
                    UIManager.instance.ShowIntroSlide(-1);
                    StartCoroutine(StartPlaying());
                }
                else
                {
                    UIManager.instance.ShowIntroSlide(introSlideIndex);
                }
            }
        }
        else if (currentState == GameState.Playing)
        {
            // TIMER
            if (!CameraSystem.Instance.zoomingIn)
            {
                // The clock stops while the camera zooms in, so the book cutscene costs no time,
                // and it is clamped so it never drops below zero.
                gameTimer -= Time.deltaTime;
                gameTimer = Mathf.Max(gameTimer, 0);
            }

            // GAME OVER
            if (gameTimer <= 0)
            {
                // This fires only once, because EndGame sets the state to GameOver before its
                // first yield and the next frame no longer enters the Playing branch.
                StartCoroutine(EndGame());
            }
        }

        // DEBUG
        if (Input.GetKeyDown(KeyCode.R) && Input.GetKey(KeyCode.Space))
        {
            RestartGame();
        }
    }

    /// <summary>
    /// The ragdoll set here after the frame ends is toggled back by StartPlaying once the intro
    /// zoom-out finishes.
    /// </summary>
    private IEnumerator StartIntro()
    {
        // START STATE
        currentState = GameState.Intro;
        introSlideIndex = 0;

        // SHOW FIRST SLIDE
        UIManager.instance.ShowIntroSlide(introSlideIndex);

        // DISABLE MOVEMENT
        thirdPersonControls.enabled = false;

        // WAIT END OF FRAME
        yield return new WaitForEndOfFrame();

        // RAGDOLL
        player.ToggleRagdoll();

    }

    private IEnumerator StartPlaying()
    {
        yield return null;
        gameTimer = 300f;

        // The goal is the number of spawner, barrel and stadium objects, capped by the pool size;
        // 12 sources with 8 pooled prefabs gives a goal of 8, shown as 0/8.
        totalPowerups = FindObjectsByType<PowerupSpawnAtStart>(FindObjectsSortMode.None).Length;
        totalPowerups += FindObjectsByType<ExplodingBarrelsPowerup>(FindObjectsSortMode.None).Length;
        totalPowerups += FindObjectsByType<Stadium>(FindObjectsSortMode.None).Length;

        totalPowerups = Mathf.Min(totalPowerups, powerupPoolCount);

        // UPDATE UI
        UIManager.instance.UpdateScore();

        // CUTSCENE - back to player
        if (intro)
        {
            CameraSystem.Instance.ZoomOut(10);
            yield return new WaitForSeconds(10);
            player.ToggleRagdoll();
        }

        // START STATE
        currentState = GameState.Playing;

        // ENABLE MOVEMENT
        thirdPersonControls.enabled = true;

        player.SetStand();


    }

    /// <summary>
    /// Spawns the front prefab of the shuffled pool with no rotation, optionally under a parent,
    /// and removes it from the pool, so each entry is spawned at most once. It returns null once
    /// the pool is empty.
    /// </summary>
    public SpawnablePowerUp RequestPowerup(Vector3 position, Transform parent = null)
    {
        if (powerupPool.Count > 0)
        {
            GameObject originalPowerup = powerupPool[0];

            GameObject instantiatedPowerup;
            if (parent != null)
            {
                instantiatedPowerup = Instantiate(originalPowerup, position, Quaternion.identity, parent);
            }
            else
            {
                instantiatedPowerup = Instantiate(originalPowerup, position, Quaternion.identity);
            }

            powerupPool.RemoveAt(0);
            return instantiatedPowerup.GetComponent<SpawnablePowerUp>();
        }

        return null;
    }

    public void CollectPowerup(SpawnablePowerUp powerup)
    {
        // IF WINS GAME
        if (powerup.winsGame)
        {
            StartCoroutine(EndGame(true));
        }
        else
        {
            // INCREASE COLLECTED
            collectedPowerups++;

            UIManager.instance.UpdateScore();

            // With a goal of 8, the eighth non-winning collection places the book at the world
            // origin and starts the zoom-in, which also halts the timer.
            if (collectedPowerups >= totalPowerups)
            {
                Vector3 spawnPosition = Vector3.zero;

                // INSTANTIATE BOOK
                Instantiate(bookPowerup, spawnPosition, Quaternion.identity);

                // CAMERA - CUTSCENE BOOK
                CameraSystem.Instance.ZoomIn(10, finalCutSceneTarget);
            }
        }

        StartCoroutine(PlayPowerupCollectedSound());
    }

    /// <summary>
    /// Does nothing when this object has no AudioSource; otherwise the ambient duck lasts the
    /// clip's length.
    /// </summary>
    private IEnumerator PlayPowerupCollectedSound()
    {
        // PLAY AUDIO
        AudioSource audio = GetComponent<AudioSource>();
        if (audio != null)
        {
            audio.Play();

            // REDUCE VOLUME FOR 2 SECONDS
            GameObject ambient = GameObject.Find("Ambient");
            AudioSource ambientAudio = ambient != null ? ambient.GetComponent<AudioSource>() : null;

            // The first of overlapping ducks saves the ambient level, so the last one to end
            // restores it after being ducked to 0.05.
            if (ambient != null && ambientAudio != null)
            {
                if (ambientDucks++ == 0) ambientVolume = ambientAudio.volume;
                ambientAudio.volume = 0.05f;
            }

            yield return new WaitForSeconds(audio.clip.length);


            // RESET VOLUME
            if (ambient != null && ambientAudio != null && --ambientDucks == 0)
            {
                ambientAudio.volume = ambientVolume;
            }
        }

    }

    private IEnumerator EndGame(bool won = false)
    {
        // START STATE
        currentState = GameState.GameOver;

        // SAVE HIGHSCORE
        if (won)
        {
            // A win saves the whole seconds left, so 123.7 s stores 123, and then waits ten
            // seconds; a loss ragdolls the player and waits three.
            int secondsLeft = Mathf.FloorToInt(gameTimer);
            HighscoreManager.instance.Save(secondsLeft);

            yield return new WaitForSeconds(10);
        }
        else
        {
            // RAGDOLL
            player.ToggleRagdoll();

            yield return new WaitForSeconds(3);
        }

        // UI
        UIManager.instance.ShowEndingScreen(won);

        // COUNTDOWN
        countdownToNextGame = 10;
        // Shows 10 down to 1, one second apart, and reloads the scene after the last second.
        while (countdownToNextGame > 0)
        {
            // UPDATE UI
            UIManager.instance.UpdateCountdowns(countdownToNextGame);

            countdownToNextGame--;
            yield return new WaitForSeconds(1);
        }

        RestartGame();

    }

    private void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public enum GameState
    {
        Intro,
        Playing,
        GameOver
    }
}
