using UnityEngine;

public class PiedoneCollider : MonoBehaviour
{
    [SerializeField] private float explosionForce = 1000f;

    private void OnTriggerEnter(Collider other)
    {
        // If it's an explosive barrel, call Explode directly
        if (other.CompareTag("Explosive"))
        {
            other.GetComponent<ExplosiveBarrel>().Explode();
            return;
        }

        // Ignore collisions with the player
        if (other.CompareTag("Player") || other.CompareTag("Bone"))
            return;

        // Looks upward because the hit collider may be a child of the body that should move.
        var rb = other.GetComponentInParent<Rigidbody>();
        if (rb != null)
        {
            // Calculate direction from explosion center to rigidbody
            var direction = rb.position - transform.position;
            // Flattened so the push is purely sideways; an object straight above the centre gets a
            // zero direction and no force.
            direction.y = 0f;
            direction.Normalize();

            // Apply force using the parent rigidbody
            rb.AddForce(direction * explosionForce);
        }
    }
}
