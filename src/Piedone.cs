using System.Collections;
using Humanoid_Basics.Core.Helpers;
using Humanoid_Basics.Player;
using UnityEngine;

/// <summary>
///     Animates the foot/object's local position and scale according to an animation curve.
/// </summary>
/// <remarks>
///     The curves use a normalized time axis [0..1] and should typically output normalized height / scale (0..1).
///     The script uses the values directly (no multipliers).
/// </remarks>
[RequireComponent(typeof(AudioSource))]
public class Piedone : MonoBehaviour
{
    [SerializeField] private Transform foot;

    [SerializeField] private float duration;

    [SerializeField] private AnimationCurve heightOverTime;

    [SerializeField] private AnimationCurve scaleOverTime;

    [SerializeField] [Range(0f, 1f)] private float ragdollPlayerAt = 0.5f;

    [SerializeField] [Range(0f, 1f)] private float playAudioClipAt = 0.5f;

    [SerializeField] private AudioClip smashAudioClip;

    private bool isAnimating;

    private AudioSource audioSource;

    private ParticleSystem particles;
    private bool playerWithinCollider;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        particles = GetComponentInChildren<ParticleSystem>();
    }

    /// <summary>
    /// Scale starts at zero so the foot is hidden until the curve grows it during a stomp.
    /// </summary>
    private void Start()
    {
        // Initialize transform values at normalized time 0
        foot.localScale = new Vector3(0f, 0f, 0f);
        foot.localPosition = new Vector3(foot.localPosition.x, heightOverTime.Evaluate(0f), foot.localPosition.z);
    }

    private void OnTriggerEnter(Collider other)
    {
        // One stomp at a time; entering the trigger mid-animation neither restarts it nor sets the
        // player flag.
        if (isAnimating) return;

        // Player colliders sit on children of the tagged root, so the parent's tag is checked; a
        // parentless collider yields false.
        if (other.transform.parent?.CompareTag("Player") ?? false)
        {
            playerWithinCollider = true;
            StartCoroutine(AnimateFoot());
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform.parent?.CompareTag("Player") ?? false) playerWithinCollider = false;
    }

    private IEnumerator AnimateFoot()
    {
        isAnimating = true;

        var time = 0f;       // in seconds
        var prevNormTime = 0f; // previous normalized time (0..1)

        while (time < duration)
        {
            var normTime = Mathf.Clamp01(time / duration);

            // Evaluate curves directly with normalized time [0..1]
            var newHeight = heightOverTime.Evaluate(normTime); // expect 0..1 (or whatever the curve gives)
            var newScale = scaleOverTime.Evaluate(normTime);   // expect 0..1 (or whatever the curve gives)

            // Apply directly: height -> localPosition.y, scale -> localScale (uniform)
            foot.localPosition = new Vector3(foot.localPosition.x, newHeight, foot.localPosition.z);
            foot.localScale = new Vector3(newScale, newScale, newScale);

            // Advance time and wait for next frame
            time += Time.deltaTime;

            //if entering playAudioClipAt for the first time this run
            if (prevNormTime < playAudioClipAt && normTime >= playAudioClipAt)
            {
                audioSource.PlayOneShot(smashAudioClip);
            }

            //if entering ragdollPlayerAt for the first time this run
            if (prevNormTime < ragdollPlayerAt && normTime >= ragdollPlayerAt)
            {
                // Kill player if within collider
                if (playerWithinCollider) KillPlayer();

                // Shake camera
                var s = Mathf.Clamp01(
                    Vector3.Distance(CameraSystem.Instance.transform.position, transform.position) / 40f);
                CameraSystem.Instance.ShakeCamera(1f - s);

                // Play particles
                particles.Play();
            }


            // cache normalized time for next frame
            prevNormTime = normTime;

            yield return null;
        }

        // END ON THE CURVES' LAST VALUES
        foot.localPosition = new Vector3(foot.localPosition.x, heightOverTime.Evaluate(1f), foot.localPosition.z);
        foot.localScale = Vector3.one * scaleOverTime.Evaluate(1f);

        isAnimating = false;
    }

    /// <summary>
    /// Looks the player up by tag rather than using the trigger collider, so it affects whichever
    /// object carries that tag.
    /// </summary>
    private void KillPlayer()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            // Call ToggleRagdoll on HumanoidCore
            var humanoidCore = player.GetComponent<HumanoidCore>();
            if (humanoidCore != null) humanoidCore.ToggleRagdoll();
        }
    }
}
