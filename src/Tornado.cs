using UnityEngine;

public class Tornado : MonoBehaviour
{
    [Header("Force Settings")] public float pullForce = 100f;

    public float liftForce = 50f;
    public float rotationForce = 5f;
    public float speedAttenuation = 0.995f;

    [Header("Tornado Behavior")] public float maxHeight = 10f;

    private void OnTriggerStay(Collider other)
    {
        var rb = other.attachedRigidbody;
        if (rb == null) return;

        //calculate direction to center
        var directionTowardsCenter = transform.position - other.transform.position;

        //calculate forces
        var pullWithForce = directionTowardsCenter.normalized * pullForce;
        // Tangent around the vertical axis, counterclockwise seen from above, so bodies circle as
        // they are pulled in.
        var rotateWithForce = Vector3.Cross(Vector3.up, directionTowardsCenter).normalized * rotationForce;

        //calculate lift force, it should only apply when the object is below the maxHeight
        var t = Mathf.Clamp01((maxHeight - other.transform.position.y) / maxHeight);
        var liftWithForce = Vector3.up * liftForce * t;

        //apply forces
        rb.AddForce(pullWithForce + rotateWithForce + liftWithForce, ForceMode.Acceleration);

        //apply speed attenuation
        rb.velocity *= speedAttenuation;
    }
}
