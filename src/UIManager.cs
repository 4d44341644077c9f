/*
 * Shows the game manager's state as a singleton. It refreshes the timer text each frame during
 * play. The manager calls in to update the score, switch intro slides, show the win or lose screen
 * with best times, and count down to the restart.
 */
using TMPro;
using UnityEngine;
using System.Collections.Generic;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI timerText;
    public GameObject[] introSlides;
    [SerializeField] private GameObject endingWinScreen;
    [SerializeField] private GameObject endingLoseScreen;

    [SerializeField] private TextMeshProUGUI[] endgameCountdowns;

    [SerializeField] private TextMeshProUGUI[] highscoreTexts;

    private void Awake()
    {
        // SINGLETON
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if (SpiritoLibroManager.instance.currentState == SpiritoLibroManager.GameState.Playing)
        {
            UpdateTimer();
        }
    }

    /// <summary>
    /// Splits the remaining seconds into minutes and seconds, so 125.5 shows 02:05 in white; under
    /// 30 seconds the text turns red and adds hundredths.
    /// </summary>
    private void UpdateTimer()
    {
        float time = SpiritoLibroManager.instance.gameTimer;
        int minutes = Mathf.FloorToInt(time / 60f);
        int seconds = Mathf.FloorToInt(time % 60f);

        if (time < 30)
        {
            // Shows hundredths: 12.345 s gives 00:12.34.
            int hundredths = Mathf.FloorToInt((time * 100f) % 100f);
            timerText.text = string.Format("{0:00}:{1:00}.{2:00}", minutes, seconds, hundredths);
            timerText.color = Color.red;
        }
        else
        {
            timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
            timerText.color = Color.white;
        }

    }

    /// <summary>
    /// Shows collected over total, for example 3/8.
    /// </summary>
    public void UpdateScore()
    {
        scoreText.text = string.Format("{0}/{1}", SpiritoLibroManager.instance.collectedPowerups, SpiritoLibroManager.instance.totalPowerups);
    }

    /// <summary>
    /// Turns on only the slide at the given index and skips null entries, so -1 hides every slide.
    /// </summary>
    public void ShowIntroSlide(int index)
    {
        for (int i = 0; i < introSlides.Length; i++)
        {
            if (introSlides[i] != null)
            {
                introSlides[i].SetActive(i == index);
            }
        }
    }

    public void ShowEndingScreen(bool won)
    {
        if (won)
        {
            UpdateHighscoreTexts();
        }

        // Exactly one of the two ending screens is left active.
        endingWinScreen.SetActive(won);
        endingLoseScreen.SetActive(!won);
    }

    public void UpdateCountdowns(int secondsLeft)
    {
        foreach (TextMeshProUGUI text in endgameCountdowns)
        {
            text.text = secondsLeft.ToString();
        }
    }

    /// <summary>
    /// Fills one label for each best score from HighscoreManager, showing seconds left as mm:ss, so
    /// 95 becomes 01:35. Labels with no score are hidden.
    /// </summary>
    public void UpdateHighscoreTexts()
    {
        List<int> bestScores = HighscoreManager.instance.GetBest(highscoreTexts.Length);

        for (int i = 0; i < highscoreTexts.Length; i++)
        {
            if (i < bestScores.Count)
            {
                int score = bestScores[i];
                int minutes = score / 60;
                int seconds = score % 60;

                highscoreTexts[i].text = string.Format("DICOR won with {0:00}:{1:00} left", minutes, seconds);
                highscoreTexts[i].gameObject.SetActive(true);

            }
            else
            {
                highscoreTexts[i].gameObject.SetActive(false);
            }

        }
    }
}
