// Stand-in for Unity's 2D physics (UnityEngine): boxes aligned with the axes, bodies moved by their
// velocity under gravity and stopped at solid boxes, trigger messages and line casts. Not Unity's
// physics engine. A cast that starts inside a box does not hit that box.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        /// <summary>
        /// Mass is not modelled here: both modes act as on a body of mass 1, whereas Unity divides
        /// by the body's mass.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 size = new Vector2(1, 1), offset;

        internal Rigidbody2D body => GetComponentInParent<Rigidbody2D>();

        internal (Vector2 min, Vector2 max) Box()
        {
            Vector3 scale = transform.lossyScale;
            Vector2 center = transform.position + Vector3.Scale(scale, offset);
            Vector2 half = new Vector2(MathF.Abs(size.x * scale.x), MathF.Abs(size.y * scale.y)) * 0.5f;
            return (center - half, center + half);
        }
    }

    public class BoxCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
    }

    public static class Physics2D
    {
        const float Eps = 1e-4f;
        static readonly Vector2 gravity = new Vector2(0, -9.81f);
        internal static HashSet<(Collider2D trigger, Collider2D other)> touching = new HashSet<(Collider2D, Collider2D)>();

        static Collider2D[] Colliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end) => Raycast(start, end - start, (end - start).magnitude);

        // The nearest solid box along the ray, with the point and the face's normal.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            var hit = new RaycastHit2D();
            Vector2 d = direction.normalized;
            // Triggers are skipped here, while Unity's casts hit them by default
            // (queriesHitTriggers).
            foreach (Collider2D c in Colliders().Where(c => !c.isTrigger))
            {
                var (min, max) = c.Box();
                float x1 = (min.x - origin.x) / d.x, x2 = (max.x - origin.x) / d.x;
                float y1 = (min.y - origin.y) / d.y, y2 = (max.y - origin.y) / d.y;
                float enterX = MathF.Min(x1, x2), enterY = MathF.Min(y1, y2);
                float enter = MathF.Max(enterX, enterY), exit = MathF.Min(MathF.Max(x1, x2), MathF.Max(y1, y2));
                if (!(enter >= 0 && enter <= exit && enter <= distance))
                    continue;
                distance = enter;
                hit.collider = c;
                hit.point = origin + d * enter;
                hit.normal = enterX > enterY ? new Vector2(-MathF.Sign(d.x), 0) : new Vector2(0, -MathF.Sign(d.y));
            }
            return hit;
        }

        // One step: bodies fall and move, then triggers are told what they touch.
        internal static void Step()
        {
            Collider2D[] colliders = Colliders();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.velocity += gravity * Time.deltaTime;
                Collider2D own = body.GetComponent<Collider2D>();
                Collider2D[] solids = colliders.Where(c => !c.isTrigger && c.body != body).ToArray();
                // No collision messages such as OnCollisionEnter2D are sent here, unlike Unity.
                Move(body, own, solids, 0);
                Move(body, own, solids, 1);
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D trigger in colliders.Where(c => c.isTrigger))
                foreach (Collider2D other in colliders)
                {
                    if (other == trigger || other.body == trigger.body)
                        continue;
                    var (a, b) = trigger.Box();
                    var (c, d) = other.Box();
                    if (a.x < d.x - Eps && c.x < b.x - Eps && a.y < d.y - Eps && c.y < b.y - Eps)
                        now.Add((trigger, other));
                }
            // Only the trigger's own object is told here; Unity also sends the message to the
            // other collider's object.
            foreach (var pair in now)
                pair.Item1.gameObject.SendMessage(touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D", pair.Item2);
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.trigger))
                pair.trigger.gameObject.SendMessage("OnTriggerExit2D", pair.other);
            touching = now;
        }

        // Moves the body along one axis (0: x, 1: y) up to the first solid box in the way.
        static void Move(Rigidbody2D body, Collider2D own, Collider2D[] solids, int axis)
        {
            float wanted = body.velocity[axis] * Time.deltaTime, step = wanted;
            if (own != null)
            {
                var (min, max) = own.Box();
                int across = 1 - axis;
                foreach (Collider2D c in solids)
                {
                    var (cmin, cmax) = c.Box();
                    if (max[across] <= cmin[across] + Eps || min[across] >= cmax[across] - Eps)
                        continue;
                    if (step > 0 && cmin[axis] >= max[axis] - Eps)
                        step = MathF.Min(step, cmin[axis] - max[axis]);
                    if (step < 0 && cmax[axis] <= min[axis] + Eps)
                        step = MathF.Max(step, cmax[axis] - min[axis]);
                }
            }
            var move = new Vector2();
            move[axis] = step;
            body.transform.position += (Vector3)move;
            if (step != wanted)
                body.velocity[axis] = 0;
        }
    }
}
