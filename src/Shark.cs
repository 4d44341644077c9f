/*
 * Spins the shark around its up axis each frame. When a child SharkCollider reports a hit from the
 * player found at Start, it flings that body part outward and upward, then toggles the player's
 * ragdoll after a short wait. A one-second cooldown, counted down in FixedUpdate, blocks further
 * impulses from repeated hits.
 */
using Humanoid_Basics.Player;
using System.Collections;
using UnityEngine;

public class Shark : MonoBehaviour
{
    [SerializeField] private float rotationSpeed = 5f;
    [SerializeField] private float forceMagnitude = 100f;
    [SerializeField] private float upwardForce = 2f;

    private float cooldownTimer;
    private HumanoidCore humanoidCore;

    private void Start()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player != null) humanoidCore = player.GetComponent<HumanoidCore>();
    }

    private void Update()
    {
        transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime);
    }

    public void OnChildCollision(Collision collision)
    {
        var humanoidCore = collision.gameObject.GetComponentInParent<HumanoidCore>();

        if (humanoidCore != null && humanoidCore == this.humanoidCore && cooldownTimer <= 0f)
        {
            var rb = collision.gameObject.GetComponent<Rigidbody>();
            if (rb != null)
            {
                var directionToCollider = collision.transform.position - transform.position;
                var horizontalDirection = new Vector3(directionToCollider.x, 0, directionToCollider.z).normalized;
                // The push is the flat direction away from the shark plus up times upwardForce.
                // With the default upwardForce of 2, lift outweighs the sideways part two to one
                // before forceMagnitude scales it.
                var applyForceTo = horizontalDirection + Vector3.up * upwardForce;
                rb.AddForce(applyForceTo * forceMagnitude, ForceMode.Impulse);

                //use a coroutine to toggle ragdoll after one frame
                StartCoroutine(toggleRagdollCoroutine(humanoidCore));
            }

            cooldownTimer = 1f;
        }
    }

    private void FixedUpdate()
    {
        if (cooldownTimer > 0f) cooldownTimer -= Time.fixedDeltaTime;
    }

    private IEnumerator toggleRagdollCoroutine(HumanoidCore core)
    {
        //wait for 0.01f seconds
        yield return new WaitForSeconds(0.01f);
        core.ToggleRagdoll();
    }
}
