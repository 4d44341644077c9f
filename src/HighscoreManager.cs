using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the seconds left of every won round, one per line in a plain file under the persistent
/// data path, so they outlast the scene reload and restarts of the game.
/// </summary>
public class HighscoreManager : MonoBehaviour
{
    public static HighscoreManager instance;

    [SerializeField] private string fileName = "highscores.txt";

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

    public void Save(int secondsLeft)
    {
        File.AppendAllText(Path.Combine(Application.persistentDataPath, fileName), secondsLeft + "\n");
    }

    public List<int> GetBest(int count)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);

        // No file yet means no won round yet.
        if (!File.Exists(path))
        {
            return new List<int>();
        }

        return File.ReadAllLines(path).Select(int.Parse).OrderByDescending(score => score).Take(count).ToList();
    }
}
