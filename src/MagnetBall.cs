/*
 * Makes a ball hop around and lunge at the player. Every 1 to 2 seconds, Update applies an impulse
 * toward the target. It uses a small random impulse instead when the target is beyond
 * maxDistanceToTarget or the cooldown is running, and always adds an upward lift. Touching the
 * player's HumanoidCore outside the cooldown toggles its ragdoll, starts the cooldown and, four
 * seconds later, launches the ball away from the target.
 */
using Humanoid_Basics.Player;
using UnityEngine;

public class MagnetBall : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private float forceMagnitude = 10f;
    [SerializeField] private float maxDistanceToTarget = 20f;
    [SerializeField] float heightOffset = 0.8f;
    /// <summary>
    /// Seconds after a hit during which the ball wanders instead of chasing and further touches are
    /// ignored.
    /// </summary>
    [SerializeField] private float cooldown = 20f;
    
    private HumanoidCore humanoidCore;
    
    private float randomInterval;
    /// <summary>
    /// Starts at 0, so the first touch counts; it keeps falling below zero while no hit occurs.
    /// </summary>
    private float cooldownTimer;
 
    private void Start()
    {
        var playerGo = GameObject.FindGameObjectWithTag("Player");
        if (playerGo != null)
        {
            humanoidCore = playerGo.GetComponent<HumanoidCore>();
            // Without an assigned target, the first Rigidbody found in the player's hierarchy is
            // chased.
            if (target == null) target = playerGo.GetComponentInChildren<Rigidbody>().transform;
        }

        randomInterval = Random.Range(1f, 2f);
    }

    private void Update()
    {
        if (target == null)
        {
            return;
        }

        cooldownTimer -= Time.deltaTime;
        randomInterval -= Time.deltaTime;

        if (randomInterval <= 0f)
        {
            Vector3 directionToTarget = target.position - transform.position;
            Vector3 forceDirection;
            if (directionToTarget.magnitude > maxDistanceToTarget || cooldownTimer > 0f )
            {
                // A random direction of length 0.25, so with the 0.8 lift the hop is mostly
                // upward.
                forceDirection = Random.onUnitSphere / 4f;
            }
            else
            {
                // For a target straight ahead this gives (0, 0.8, 1) × 10, an impulse of about
                // 12.8 up and forward.
                forceDirection = directionToTarget.normalized;
            }
            
            Vector3 offset = new Vector3(0, heightOffset, 0); // Adding a small upward offset
            forceDirection+= offset; // Adding a small upward offset
            
            var rb = GetComponentInChildren<Rigidbody>();
            if (rb != null)
            {
                rb.AddForce(forceDirection * forceMagnitude, ForceMode.Impulse);
            }
            
            randomInterval = Random.Range(1f, 2f); // Reset the random interval
        }   
    }

    void JumpAway()
    {
        var rb = GetComponentInChildren<Rigidbody>();
        if (rb != null)
        {
            Vector3 directionAway = (transform.position - target.position).normalized;
            Vector3 jumpForceDirection = directionAway + Vector3.up;
            // Three times the chase force: with force 10 the push is 30 along away+up, a 45-degree
            // launch when the target is level with the ball.
            rb.AddForce(jumpForceDirection * forceMagnitude * 3f, ForceMode.Impulse);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        var core = collision.gameObject.GetComponentInParent<HumanoidCore>();
        // A touch during the cooldown, e.g. on the fallen body, neither stands the player up nor
        // queues another jump.
        if(core != null && core == humanoidCore && cooldownTimer <= 0f)
        {
            core.ToggleRagdoll();
            cooldownTimer = cooldown;
            
            Invoke(nameof(JumpAway),4);
        }
    }
}
