// A plain stand-in of the Unity engine's 2D physics queries: box and polygon colliders placed in
// world XY by their transform's position and lossy scale (boxes axis-aligned), and Raycast.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        /// <summary>
        /// Only the offset and lossy scale are applied. The transform's rotation is ignored, while
        /// Unity's 2D colliders also turn with their transform, so a rotated box or polygon sits
        /// elsewhere here.
        /// </summary>
        internal Vector2 World(Vector2 local)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 position = transform.position;
            return new Vector2(position.x + (offset.x + local.x) * scale.x, position.y + (offset.y + local.y) * scale.y);
        }

        /// <summary>The outline in world XY, counter-clockwise or clockwise.</summary>
        internal virtual Vector2[] Outline() { return new Vector2[0]; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2[] Outline()
        {
            Vector2 a = World(-size / 2), b = World(size / 2);
            var min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            var max = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
            return new[] { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        public int GetTotalPointCount() { return points.Length; }

        internal override Vector2[] Outline()
        {
            var outline = new Vector2[points.Length];
            for (int i = 0; i < points.Length; i++) outline[i] = World(points[i]);
            return outline;
        }
    }

    /// <summary>
    /// Carries only the collider and distance. Unity's RaycastHit2D also reports point, normal and
    /// fraction, and converts implicitly to bool.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;

        /// <summary>The nearest enabled collider on a layer in the mask that the ray meets; one it starts inside is met at 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            Vector2 dir = direction.normalized;
            foreach (var collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                float d = Distance(collider.Outline(), origin, dir);
                if (d <= distance && d < best.distance)
                    best = new RaycastHit2D { collider = collider, distance = d };
            }
            return best.collider == null ? new RaycastHit2D() : best;
        }

        static float Distance(Vector2[] outline, Vector2 origin, Vector2 dir)
        {
            if (outline.Length < 3) return float.PositiveInfinity;
            if (Inside(outline, origin)) return 0;
            float nearest = float.PositiveInfinity;
            for (int i = 0; i < outline.Length; i++)
            {
                Vector2 a = outline[i], b = outline[(i + 1) % outline.Length];
                Vector2 edge = b - a;
                float denominator = dir.x * edge.y - dir.y * edge.x;
                if (Mathf.Abs(denominator) < 1e-9f) continue;
                Vector2 toA = a - origin;
                float t = (toA.x * edge.y - toA.y * edge.x) / denominator;
                float u = (toA.x * dir.y - toA.y * dir.x) / denominator;
                if (t >= 0 && u >= 0 && u <= 1 && t < nearest) nearest = t;
            }
            return nearest;
        }

        static bool Inside(Vector2[] outline, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = outline.Length - 1; i < outline.Length; j = i++)
                if ((outline[i].y > p.y) != (outline[j].y > p.y) &&
                    p.x < (outline[j].x - outline[i].x) * (p.y - outline[i].y) / (outline[j].y - outline[i].y) + outline[i].x)
                    inside = !inside;
            return inside;
        }
    }
}
