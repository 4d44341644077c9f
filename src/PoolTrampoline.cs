/*
 * Lets the player push a trampoline rigidbody upward, scaled by bouncePercent. Each player contact
 * exit raises bouncePercent by 0.2, and FixedUpdate lowers it by 0.1 per second, both clamped to
 * 0..1. If the body's speed passes maxMagnitude, it is stopped and put back at the local pose
 * saved in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PoolTrampoline : MonoBehaviour
{
    [SerializeField] private float bounceForce = 500f;
    [SerializeField] private float maxMagnitude = 10f;
    private Rigidbody rb;

    private Vector3 startLocalPosition;
    private Quaternion startLocalRotation;

    [SerializeField] [Range(0f, 1f)] private float bouncePercent;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();

        startLocalPosition = transform.localPosition;
        startLocalRotation = transform.localRotation;
    }

    
    private void FixedUpdate()
    {
        bouncePercent -= Time.fixedDeltaTime * 0.1f;
        bouncePercent = Mathf.Clamp01(bouncePercent);
        
        if (rb.velocity.magnitude > maxMagnitude)
        {
            Debug.LogError($"Trampoline Rigidbody Velocity Magnitude exceeded maxMagnitude: {rb.velocity.magnitude}");
            // Both velocities are zeroed before the pose is restored, so the body does not carry
            // its runaway speed out of the reset.
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            transform.localPosition = startLocalPosition;
            transform.localRotation = startLocalRotation;
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        // Check for player and apply upward force
        if (collision.transform.parent != null && collision.transform.parent.CompareTag("Player") &&
            collision.gameObject.GetComponent<Rigidbody>() != null)
        {
            //use the distance between collision point and trampoline center to determine the force to apply
            var distance = Vector3.Distance(collision.contacts[0].point, transform.parent.position);
            // The force grows with the contact point's distance from the parent's position and
            // with bouncePercent. With bounceForce 500, distance 2 and bouncePercent 0.5, the push
            // is 500 upward.
            rb.AddForce(Vector3.up * bounceForce * distance * bouncePercent);
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (!collision.transform.parent)
        {
            return;
        }
        
        // Check for player
        if (collision.transform.parent.CompareTag("Player") &&
            collision.gameObject.GetComponent<Rigidbody>() != null)
        {
            bouncePercent += 0.2f;
            bouncePercent = Mathf.Clamp01(bouncePercent);
        }
    }
}
