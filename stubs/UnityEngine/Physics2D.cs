// Stand-in for the Unity engine's 2D physics (outside code, not the real engine): circle and box colliders,
// overlap queries, a layer matrix and trigger messages. No rigid body motion.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 center;

        internal bool Active { get { return enabled && !_destroyed && gameObject.IsLive; } }

        internal Vector2 WorldCenter { get { return transform.TransformPoint(center); } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>The four corners in world space.</summary>
        internal Vector2[] Corners
        {
            get
            {
                var h = size * 0.5f;
                return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }
                    .Select(c => (Vector2)transform.TransformPoint(center + c)).ToArray();
            }
        }
    }

    public static class Physics2D
    {
        private static readonly bool[,] Ignored = new bool[32, 32];
        private static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            Ignored[layer1, layer2] = ignore;
            Ignored[layer2, layer1] = ignore;
        }

        internal static void Reset()
        {
            Array.Clear(Ignored, 0, Ignored.Length);
            _contacts.Clear();
        }

        private static IEnumerable<Collider2D> ActiveColliders()
        {
            return EngineHost.AllObjects.ToList().SelectMany(go => go._components.OfType<Collider2D>()).Where(c => c.Active);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return ActiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && CircleOverlaps(point, radius, c)).ToArray();
        }

        /// <summary>Sends OnTriggerEnter2D on a pair's first frame of overlap and OnTriggerStay2D after, to both sides' own objects.</summary>
        internal static void Step()
        {
            var colliders = ActiveColliders().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    // No Rigidbody2D is needed here for a trigger pair to be reported, unlike
                    // Unity, which needs one on at least one side.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject
                        && !Ignored[a.gameObject.layer, b.gameObject.layer] && Overlaps(a, b))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var (a, b) in now)
            {
                // No OnTriggerExit2D is ever sent here when a pair stops overlapping, unlike
                // Unity.
                var message = _contacts.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Deliver(a, b, message);
                Deliver(b, a, message);
            }
            _contacts = now;
        }

        private static void Deliver(Collider2D self, Collider2D other, string message)
        {
            if (!self.Active || !other.Active) return;
            foreach (var mb in self.gameObject._components.OfType<MonoBehaviour>().ToList())
            {
                // Disabled behaviours are skipped here, unlike Unity, which also sends trigger
                // messages to disabled MonoBehaviours.
                if (mb.enabled && !mb._destroyed) EngineHost.Send(mb, message, other);
            }
        }

        private static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca) return CircleOverlaps(ca.WorldCenter, ca.WorldRadius, b);
            if (b is CircleCollider2D cb) return CircleOverlaps(cb.WorldCenter, cb.WorldRadius, a);
            return BoxesOverlap(((BoxCollider2D)a).Corners, ((BoxCollider2D)b).Corners);
        }

        private static bool CircleOverlaps(Vector2 point, float radius, Collider2D c)
        {
            if (c is CircleCollider2D circle)
            {
                return Vector2.Distance(point, circle.WorldCenter) < radius + circle.WorldRadius;
            }
            // The point in the box's own frame, clamped to the box, is the nearest point of the box.
            var box = (BoxCollider2D)c;
            var s = box.transform.lossyScale;
            Vector2 local = box.transform.InverseTransformPoint(point);
            local = local - box.center;
            var h = box.size * 0.5f;
            var nearest = new Vector2(Mathf.Clamp(local.x, -Mathf.Abs(h.x), Mathf.Abs(h.x)), Mathf.Clamp(local.y, -Mathf.Abs(h.y), Mathf.Abs(h.y)));
            var gap = new Vector2((local.x - nearest.x) * s.x, (local.y - nearest.y) * s.y);
            return gap.magnitude < radius;
        }

        /// <summary>Separating axis test for two rectangles given by their corners.</summary>
        private static bool BoxesOverlap(Vector2[] a, Vector2[] b)
        {
            foreach (var corners in new[] { a, b })
            {
                for (int i = 0; i < 2; i++)
                {
                    var edge = corners[i + 1] - corners[i];
                    var axis = new Vector2(-edge.y, edge.x);
                    float aMin = a.Min(p => Vector2.Dot(p, axis)), aMax = a.Max(p => Vector2.Dot(p, axis));
                    float bMin = b.Min(p => Vector2.Dot(p, axis)), bMax = b.Max(p => Vector2.Dot(p, axis));
                    if (aMax <= bMin || bMax <= aMin) return false;
                }
            }
            return true;
        }
    }
}
