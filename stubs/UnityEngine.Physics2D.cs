// Stand-in for Unity's 2D physics queries (UnityEngine.Physics2D, Collider2D, BoxCollider2D,
// RaycastHit2D, LayerMask): axis-aligned boxes centred on their transforms, tested for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Component
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>The game's layers by name, with the numbers they have in the game.</summary>
    public static class LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["Player"] = 6, ["Box"] = 7, ["Wall"] = 8, ["Bubble"] = 9, ["Spike"] = 10,
            ["Empty"] = 11, ["BoxInSea"] = 12, ["Sea"] = 13, ["Underground"] = 14, ["Sand"] = 15, ["RestartPoint"] = 16,
        };

        public static int NameToLayer(string layerName) => layers[layerName];
        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << layers[n]);
    }

    public static class Physics2D
    {
        /// <summary>Colliders of active objects on the mask's layers, in the order they were made.</summary>
        private static IEnumerable<BoxCollider2D> Colliders(int layerMask)
        {
            return Engine.objects.Where(o => o.activeInHierarchy && (layerMask & 1 << o.layer) != 0).SelectMany(o => o.components.OfType<BoxCollider2D>());
        }

        private static (Vector2 min, Vector2 max) Bounds(BoxCollider2D c)
        {
            Vector2 centre = c.transform.position, half = c.size * 0.5f;
            return (centre - half, centre + half);
        }

        /// <summary>
        /// The nearest collider that the segment touches; one holding the start is hit at distance 0,
        /// and on equal distance the collider made last wins.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            RaycastHit2D best = new RaycastHit2D();
            foreach (BoxCollider2D c in Colliders(layerMask))
            {
                var (min, max) = Bounds(c);
                float enter = 0, exit = distance;
                if (Slab(origin.x, d.x, min.x, max.x, ref enter, ref exit) && Slab(origin.y, d.y, min.y, max.y, ref enter, ref exit)
                    && (best.collider == null || enter <= best.distance))
                {
                    best = new RaycastHit2D { collider = c, distance = enter };
                }
            }
            return best;
        }

        /// <summary>Narrows [enter, exit] to where the ray lies between min and max on one axis.</summary>
        private static bool Slab(float start, float step, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(step) < 1e-9f) return start >= min && start <= max && enter <= exit;
            float t1 = (min - start) / step, t2 = (max - start) / step;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        /// <summary>Every collider whose box overlaps the given one; touching edges do not count.</summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            Vector2 half = size * 0.5f;
            return Colliders(layerMask).Where(c =>
            {
                var (min, max) = Bounds(c);
                return min.x < point.x + half.x && point.x - half.x < max.x && min.y < point.y + half.y && point.y - half.y < max.y;
            }).ToArray();
        }

        /// <summary>Only the cast of distance 0 that the scripts make: an overlap test where the box stands.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            return new RaycastHit2D { collider = OverlapBoxAll(origin, size, angle, layerMask).LastOrDefault() };
        }
    }
}
