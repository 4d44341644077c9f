/*
 * Keeps the stadium ball in play and rewards the player's first goal. Every five seconds, starting
 * five seconds in, the ball is reset if its local X leaves ±8.5 or its local Z leaves ±5.5.
 */
using UnityEngine;

public class Stadium : MonoBehaviour
{
    [SerializeField] private GameObject ball;
    private bool win;

    private void Start()
    {
        InvokeRepeating("CheckBallOutOfBounds", 5f, 5f);
    }

    private void CheckBallOutOfBounds()
    {
        //check if the ball is out of bounds
        if (ball.transform.localPosition.x > 8.5f || ball.transform.localPosition.x < -8.5f ||
            ball.transform.localPosition.z > 5.5f || ball.transform.localPosition.z < -5.5f) ResetBall();
    }

    /// <summary>
    /// The ball is reset on every goal, even after the win. Only the first goal the player touched
    /// last requests a powerup at the goal's spawn point.
    /// </summary>
    public void ScoreGoal(Goal goal)
    {
        //reset the ball
        ResetBall();

        //if already won, don't continue
        if (win) return;

        //spawn a powerup
        if (ball.GetComponent<StadiumBall>().lastTouchedByPlayer)
        {
            SpiritoLibroManager.instance.RequestPowerup(goal.prefabSpawnPoint.position);
            win = true;
        }
    }

    private void ResetBall()
    {
        ball.transform.localPosition = new Vector3(0f, 2f, 0f);
        ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
        ball.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }
}
