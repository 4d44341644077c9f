/*
 * Records who touched the ball last. A collider whose parent is tagged Player sets the player
 * flag, and one tagged Npc sets the NPC flag. Any other contact leaves both flags unchanged.
 */
using UnityEngine;

public class StadiumBall : MonoBehaviour
{
    public bool lastTouchedByPlayer;
    public bool lastTouchedByNpc;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.parent != null && collision.transform.parent.CompareTag("Player"))
        {
            lastTouchedByPlayer = true;
            lastTouchedByNpc = false;
        }
        else if (collision.gameObject.CompareTag("Npc"))
        {
            lastTouchedByPlayer = false;
            lastTouchedByNpc = true;
        }
    }
}
