using Humanoid_Basics.Player;
using UnityEngine;

/// <summary>
/// Spins its own transform every frame and, while the tagged player stands on it grounded, pushes
/// the player's rigidbody toward the platform's surface velocity so the player rides along.
/// </summary>
public class SpinningTest : MonoBehaviour
{
    [SerializeField] private int speed = 300;
    private HumanoidCore humanoidCore;
    private Vector3 platformAngularVelocity;
    private bool playerOnPlatform = false;

    void Start()
    {
        // Find the player
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            humanoidCore = player.GetComponent<HumanoidCore>();
        }
    }

    void Update()
    {
        // Negative speed turns the platform clockwise seen from above; the angular velocity below
        // must keep the same sign or the player gets pushed against the spin.
        transform.Rotate(0, -speed * Time.deltaTime, 0);

        // Store the platform's angular velocity (in radians per second)
        platformAngularVelocity = new Vector3(0, -speed * Mathf.Deg2Rad, 0);
    }

    void FixedUpdate()
    {
        // OnCollisionStay keeps setting the flag while contact lasts, so it only clears on
        // OnCollisionExit.
        if (humanoidCore == null || !playerOnPlatform) return;

        if (!humanoidCore.grounded)
            return;

        ApplyPlatformRotationToPlayer();
    }

    // Detect when the player lands on the platform
    private void OnCollisionStay(Collision collision)
    {
        Debug.Log("Collision detected with: " + collision.gameObject.name);

        var core = collision.gameObject.GetComponentInParent<HumanoidCore>();

        if (core != null && core == humanoidCore)
        {
            playerOnPlatform = true;
            Debug.Log("Player detected on platform!");
        }
    }

    // Detect when the player leaves the platform
    private void OnCollisionExit(Collision collision)
    {
        Debug.Log("Collision ended with: " + collision.gameObject.name);

        var core = collision.gameObject.GetComponentInParent<HumanoidCore>();

        if (core != null && core == humanoidCore)
        {
            playerOnPlatform = false;
            Debug.Log("Player left platform!");
        }
    }

    /// <summary>
    /// Drives horizontal velocity toward ω × r. At 300 deg/s (about 5.24 rad/s) and 2 m from the
    /// centre the target speed is about 10.5 m/s; any gap is multiplied by mass and 50 to act as a
    /// stiff spring.
    /// </summary>
    private void ApplyPlatformRotationToPlayer()
    {
        // Calculate the vector from the platform center to player
        Vector3 playerPosition = humanoidCore.rb.transform.position;
        Vector3 platformPosition = transform.position;
        // Taken from the platform pivot, so the pivot must sit on the spin axis or the carried
        // speed is off.
        Vector3 radiusVector = playerPosition - platformPosition;

        // Calculate tangential velocity (v = ω × r)
        Vector3 tangentialVelocity = Vector3.Cross(platformAngularVelocity, radiusVector);

        // Only apply the horizontal components (ignore vertical)
        Vector3 force = new Vector3(tangentialVelocity.x - humanoidCore.rb.velocity.x,
                                   0,
                                   tangentialVelocity.z - humanoidCore.rb.velocity.z);

        // Apply a continuous force based on the player's mass
        humanoidCore.rb.AddForce(force * humanoidCore.rb.mass * 50f, ForceMode.Force);
    }
}
