// Stand-in for Unity's 2D physics (UnityEngine): axis-aligned trigger boxes and raycasts, no dynamics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public float gravityScale = 1;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        // Size times scale; rotation is ignored.
        internal void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector3 center = transform.position, scale = transform.lossyScale;
            float halfX = Math.Abs(size.x * scale.x) / 2, halfY = Math.Abs(size.y * scale.y) / 2;
            min = new Vector2(center.x - halfX, center.y - halfY);
            max = new Vector2(center.x + halfX, center.y + halfY);
        }
    }

    /// <summary>
    /// Only the collider is filled here. Unity's hit also gives the point, normal, distance and
    /// fraction, and it converts to bool.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        static HashSet<(Rigidbody2D body, BoxCollider2D own, BoxCollider2D other)> contacts = new HashSet<(Rigidbody2D, BoxCollider2D, BoxCollider2D)>();

        static List<BoxCollider2D> LiveColliders() =>
            Engine.Live<BoxCollider2D>().Where(c => c.isActiveAndEnabled).ToList();

        // Each body's own boxes (its object's and its children's) against every other box: a new
        // overlap sends OnTriggerEnter2D to the body's object, an ended one OnTriggerExit2D.
        internal static void Step()
        {
            List<BoxCollider2D> all = LiveColliders();
            var now = new HashSet<(Rigidbody2D, BoxCollider2D, BoxCollider2D)>();
            var entered = new List<(Rigidbody2D, BoxCollider2D, BoxCollider2D)>();
            foreach (Rigidbody2D body in Engine.Live<Rigidbody2D>())
            {
                if (!body.gameObject.activeInHierarchy)
                    continue;
                BoxCollider2D[] own = body.GetComponentsInChildren<BoxCollider2D>().Where(c => c.enabled).ToArray();
                foreach (BoxCollider2D mine in own)
                    foreach (BoxCollider2D other in all)
                        if (!own.Contains(other) && Overlap(mine, other) && now.Add((body, mine, other)) && !contacts.Contains((body, mine, other)))
                            entered.Add((body, mine, other));
            }
            var ended = contacts.Where(c => !now.Contains(c) && !c.body.destroyed && c.body.gameObject.activeInHierarchy).ToList();
            contacts = now;
            // Messages go to the body's object only. A box on an object without a body of its own
            // never hears of the contact, while Unity also sends them to the other collider's
            // object.
            foreach (var (body, _, other) in entered)
                Engine.SendToObject(body.gameObject, "OnTriggerEnter2D", other);
            foreach (var (body, _, other) in ended)
                Engine.SendToObject(body.gameObject, "OnTriggerExit2D", other);
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            a.Bounds(out Vector2 minA, out Vector2 maxA);
            b.Bounds(out Vector2 minB, out Vector2 maxB);
            return minA.x < maxB.x && minB.x < maxA.x && minA.y < maxB.y && minB.y < maxA.y;
        }

        // The nearest box that the segment touches, one that it starts inside included.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            float length = direction.magnitude;
            Vector2 step = new Vector2(direction.x / length, direction.y / length);
            RaycastHit2D hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (BoxCollider2D box in LiveColliders())
            {
                box.Bounds(out Vector2 min, out Vector2 max);
                float enter = 0, exit = distance;
                if (Slab(origin.x, step.x, min.x, max.x, ref enter, ref exit) && Slab(origin.y, step.y, min.y, max.y, ref enter, ref exit) && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = box;
                }
            }
            return hit;
        }

        static bool Slab(float origin, float step, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(step) < 1e-9f)
                return origin >= min && origin <= max;
            float a = (min - origin) / step, b = (max - origin) / step;
            enter = Math.Max(enter, Math.Min(a, b));
            exit = Math.Min(exit, Math.Max(a, b));
            return enter <= exit;
        }
    }
}
