/*
 * Moves the platform back and forth between its start position and start plus endPointOffset, and
 * carries the player along while they stand on it. Update sets the position and records this
 * frame's velocity. The trigger callbacks flag whether the player found at Start is inside.
 * FixedUpdate, while that player is also grounded, shifts the player's transform by the stored
 * velocity.
 */
using Humanoid_Basics.Player;
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    [SerializeField] private Vector3 endPointOffset;
    [SerializeField] private float travelTime = 2f;

    private Vector3 startPoint;
    private HumanoidCore humanoidCore;
    private Transform playerPosition;
    private Vector3 platformVelocity;
    private Vector3 previousPosition;

    private bool playerOnPlatform;

    private void Start()
    {
        startPoint = transform.position;
        previousPosition = transform.position;
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            humanoidCore = player.GetComponent<HumanoidCore>();
            playerPosition = player.transform;
        }
    }

    private void Update()
    {
        var endPoint = startPoint + endPointOffset;
        // t swings 0 to 1 to 0 once per travelTime seconds: at Time.time 0 it is 0.5, the
        // midpoint, and at travelTime/4 it reaches 1, the end point.
        var t = (Mathf.Sin(Time.time / travelTime * Mathf.PI * 2) + 1) / 2;
        transform.position = Vector3.Lerp(startPoint, endPoint, t);
        // Velocity comes from the actual move this frame. FixedUpdate multiplies it by
        // Time.deltaTime, which is the fixed step there, so the player moves at the platform's
        // speed.
        platformVelocity = (transform.position - previousPosition) / Time.deltaTime;
        previousPosition = transform.position;
    }

    private void FixedUpdate()
    {
        if (humanoidCore == null || !playerOnPlatform) return;

        if (!humanoidCore.grounded) return;

        ApplyPlatformMovementToPlayer();
    }

    private void OnTriggerStay(Collider collision)
    {
        var humanoidCore = collision.gameObject.GetComponentInParent<HumanoidCore>();

        // Only the HumanoidCore cached in Start counts; other bodies with a HumanoidCore in their
        // parents are ignored.
        if (humanoidCore != null && humanoidCore == this.humanoidCore) playerOnPlatform = true;
    }

    private void OnTriggerExit(Collider collision)
    {
        var humanoidCore = collision.gameObject.GetComponentInParent<HumanoidCore>();

        if (humanoidCore != null && humanoidCore == this.humanoidCore) playerOnPlatform = false;
    }

    private void ApplyPlatformMovementToPlayer()
    {
        playerPosition.position += platformVelocity * Time.deltaTime;
    }

    // Visualize the start and end points in the editor
    private void OnDrawGizmos()
    {
        // Drawn only in edit mode, because at runtime transform.position moves and the drawn end
        // point would drift with it.
        if (Application.isPlaying) return;

        var start = transform.position;
        var end = start + endPointOffset;

        // Draw start and end points
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(start, 0.3f);
        Gizmos.color = Color.red;
        var platformCollider = GetComponent<Collider>();
        var platformSize = platformCollider != null ? platformCollider.bounds.size : new Vector3(0.5f, 0.5f, 0.5f);
        Gizmos.DrawCube(end, platformSize);

        // Draw line between points
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(start, end);
    }
}
