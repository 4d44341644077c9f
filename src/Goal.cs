/*
 * Reacts when any collider not tagged Player or Bone enters the goal trigger. It reports the goal
 * to the stadium, plays particles and sound, and shakes the camera by 1 minus the clamped distance
 * over 20, so a camera 5 units away shakes at 0.75.
 */
using Humanoid_Basics.Core.Helpers;
using UnityEngine;

public class Goal : MonoBehaviour
{
    [SerializeField] private Stadium stadium;
    [SerializeField] private ParticleSystem particles;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private Collider coll;
    public Transform prefabSpawnPoint;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player") && !other.CompareTag("Bone"))
        {
            stadium.ScoreGoal(this);
            particles.Play();
            audioSource.Play();

            //calculate how close the camera is to this goal
            var s = Mathf.Clamp01(
                Vector3.Distance(CameraSystem.Instance.transform.position, transform.position) / 20f);

            //shake camera based on distance
            CameraSystem.Instance.ShakeCamera(1f - s);
        }
    }
}
