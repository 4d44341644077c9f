/*
 * Forwards each collision this child collider gets to the Shark found in its parents at Start.
 */
using UnityEngine;

public class SharkCollider : MonoBehaviour
{
    private Shark parentShark;

    private void Start()
    {
        parentShark = GetComponentInParent<Shark>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (parentShark != null) parentShark.OnChildCollision(collision);
    }
}
