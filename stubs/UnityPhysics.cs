// Stand-in for the Unity engine's physics (UnityEngine): rigidbodies that take forces, box colliders
// sized by their object's scale, sphere overlaps and raycasts. There is no simulation: the host
// delivers contacts and triggers with GameObject.SendMessage, as physics would.
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool isKinematic;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            // Velocity changes at once here; Unity keeps added forces and applies them at the next
            // physics step.
            switch (mode)
            {
                case ForceMode.Force:
                    velocity += force * Time.fixedDeltaTime / mass;
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    velocity += force / mass;
                    break;
                default:
                    velocity += force;
                    break;
            }
        }

        // Away from the centre, falling off linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = position - explosionPosition;
            if (away.magnitude > explosionRadius)
            {
                return;
            }
            AddForce(away.normalized * explosionForce * (1f - away.magnitude / explosionRadius));
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Vector3 min => center - size / 2;
        public Vector3 max => center + size / 2;
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public Bounds bounds => new Bounds { center = transform.position, size = transform.lossyScale };

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;

        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        private static Collider[] Colliders() =>
            Engine.LiveComponents<Collider>().Where(c => c.enabled).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().Where(c =>
            {
                Bounds b = c.bounds;
                Vector3 closest = new Vector3(System.Math.Clamp(position.x, b.min.x, b.max.x),
                    System.Math.Clamp(position.y, b.min.y, b.max.y), System.Math.Clamp(position.z, b.min.z, b.max.z));
                return Vector3.Distance(closest, position) <= radius;
            }).ToArray();
        }

        // The nearest collider whose bounds the ray enters.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            // Unlike Unity, a collider that contains the origin is hit at distance 0. The distance
            // here counts in lengths of direction, not world units, so a direction of length 2
            // halves it.
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in Colliders())
            {
                Bounds b = c.bounds;
                float near = 0f, far = float.MaxValue;
                float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
                float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    near = System.Math.Max(near, System.Math.Min(t1, t2));
                    far = System.Math.Min(far, System.Math.Max(t1, t2));
                }
                if (near <= far && near < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { point = origin + direction * near, collider = c, distance = near };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
