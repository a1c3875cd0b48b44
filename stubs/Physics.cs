// Stand-in for the engine's camera and physics: a camera looking along +z with a 60 degree
// vertical field of view, axis-aligned box colliders, ray casts, rigidbodies that move by their
// velocity, and character controllers.
using System;
using StandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float HalfFieldOfView = 30f;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);

        static float HalfHeight(float distance) => distance * (float)Math.Tan(HalfFieldOfView * Math.PI / 180.0);
        static float Aspect => (float)Screen.width / Screen.height;

        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The camera's rotation is ignored and the field of view is fixed at 60 degrees, so
            // the view always looks along +z. The engine applies both. For example, the screen
            // centre at z = 10 maps to position + (0, 0, 10).
            float h = HalfHeight(p.z);
            return transform.position + new Vector3((p.x / Screen.width - 0.5f) * 2f * h * Aspect, (p.y / Screen.height - 0.5f) * 2f * h, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 d = w - transform.position;
            float h = HalfHeight(d.z);
            return new Vector3((d.x / (2f * h * Aspect) + 0.5f) * Screen.width, (d.y / (2f * h) + 0.5f) * Screen.height, d.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));

        public Ray ScreenPointToRay(Vector3 p) => new Ray(transform.position, ScreenToWorldPoint(new Vector3(p.x, p.y, 1f)) - transform.position);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    /// <summary>An axis-aligned box at the transform's position, sized by its localScale.</summary>
    public class Collider : Component
    {
        public bool enabled = true;

        Vector3 Min => transform.position - Half;
        Vector3 Max => transform.position + Half;
        Vector3 Half => new Vector3(Math.Abs(transform.localScale.x), Math.Abs(transform.localScale.y), Math.Abs(transform.localScale.z)) / 2f;

        internal bool Overlaps(Collider other) =>
            Min.x <= other.Max.x && other.Min.x <= Max.x && Min.y <= other.Max.y && other.Min.y <= Max.y && Min.z <= other.Max.z && other.Min.z <= Max.z;

        /// <summary>Distance along the ray to where it enters the box, or -1; a ray starting inside misses.</summary>
        internal float Entry(Ray ray)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] min = { Min.x, Min.y, Min.z }, max = { Max.x, Max.y, Max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return -1f;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter >= 0f && enter <= exit ? enter : -1f;
        }
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Adds the full motion with no collision, sliding or step handling and returns nothing.
        /// The engine's Move stops at colliders and returns collision flags.
        /// </summary>
        public void Move(Vector3 motion) => transform.position += motion;
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        /// <summary>
        /// Mass and mode are ignored and the force is added straight to velocity. That matches the
        /// engine only for VelocityChange, the one mode this enum has.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider on an active object within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray, out hit, maxDistance, ~0);

        /// <summary>The same, counting only objects whose layer is in layerMask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Component c in Engine.components)
                if (c is Collider collider && collider.enabled && collider.gameObject.activeInHierarchy && (layerMask & (1 << collider.gameObject.layer)) != 0)
                {
                    float t = collider.Entry(ray);
                    if (t >= 0f && t <= maxDistance && t < hit.distance) hit = new RaycastHit { collider = collider, distance = t };
                }
            return hit.collider != null;
        }
    }
}
