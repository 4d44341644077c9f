using Humanoid_Basics.Player;
using UnityEngine;

/// <summary>
/// Bounces the tagged player, and any other rigidbody within 2 units, straight up on contact, then
/// moves its own surface up and eases it back.
/// </summary>
public class Trampoline : MonoBehaviour
{
    /// <summary>
    /// Scaled by mass and applied as an impulse, so this is the upward speed change: 20 m/s
    /// whatever the mass.
    /// </summary>
    [SerializeField] private float launchForce = 20f;
    [SerializeField] private float trampolineRiseDistance = 0.5f;
    [SerializeField] private float riseSpeed = 5f;

    // ORIGINAL POSITION
    private Vector3 originalPosition;
    private bool isRising = false;

    // PLAYER
    private HumanoidCore humanoidCore;

    private void Start()
    {
        // GET original position
        originalPosition = transform.position;

        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            humanoidCore = player.GetComponent<HumanoidCore>();
        }
    }

    private void Update()
    {
        // RISE
        if (isRising)
        {
            // Eases toward the rest position each frame, then snaps once it is within 1 cm.
            transform.position = Vector3.Lerp(transform.position, originalPosition, Time.deltaTime * riseSpeed);

            if (Vector3.Distance(transform.position, originalPosition) < 0.01f)
            {
                transform.position = originalPosition;
                isRising = false;
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        var core = collision.gameObject.GetComponentInParent<HumanoidCore>();

        if (core != null && core == humanoidCore)
        {
            // MOVE PLAYER
            LaunchPlayer();

            // MOVE trampoline DOWN THEN UP
            RaiseTrampoline();
        }
    }

    private void LaunchPlayer()
    {
        if (humanoidCore == null) return;

        // APPLY UPWARD FORCE
        Vector3 launchDirection = Vector3.up * launchForce;

        // RESET VELOCITY
        humanoidCore.rb.velocity = new Vector3(humanoidCore.rb.velocity.x, 0, humanoidCore.rb.velocity.z);

        // ADD UPWARD FORCE
        humanoidCore.rb.AddForce(launchDirection * humanoidCore.rb.mass, ForceMode.Impulse);

        // FIND OTHER RIGIDBODIES ON THIS PLATFORM AND ALSO LAUNCH ON
        Collider[] objects = Physics.OverlapSphere(transform.position, 2.0f);

        foreach (Collider col in objects)
        {
            Rigidbody rb = col.attachedRigidbody;

            // Colliders on one body are not deduplicated, so a body with several colliders gets
            // the impulse once per collider.
            if (rb != null && rb != humanoidCore.rb)
            {
                rb.AddForce(Vector3.up * launchForce * rb.mass, ForceMode.Impulse);
            }
        }
    }

    private void RaiseTrampoline()
    {
        Vector3 targetPosition = originalPosition + Vector3.up * trampolineRiseDistance;

        StartCoroutine(RaiseTrampolineCoroutine(targetPosition));
    }

    /// <summary>
    /// isRising stays false during the move up and the hold, so Update's pull back to rest starts
    /// only after them.
    /// </summary>
    private System.Collections.IEnumerator RaiseTrampolineCoroutine(Vector3 targetPosition)
    {

        // DOWNWARD MOTION
        isRising = false;

        float elapsedTime = 0f;

        float duration = 0.3f;

        while (elapsedTime < duration)
        {
            transform.position = Vector3.Lerp(transform.position, targetPosition, (elapsedTime / duration) * riseSpeed * Time.deltaTime);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Ensure it reaches the end distance
        transform.position = targetPosition;

        // WAIT 2 SECONDS
        yield return new WaitForSeconds(2f);

        // UPWARD MOTION
        isRising = true;
    }
}
