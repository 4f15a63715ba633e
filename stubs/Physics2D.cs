// Stand-in for Unity's 2D physics (not on this machine): colliders are boxes (a tilemap's collider
// is one box here), tested against circles for OverlapCircle and against each other once a frame
// for the contact messages. Nothing moves by physics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Component
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;

        Vector2 Center => transform.position + (Vector3)offset;

        internal bool Overlaps(Collider2D other) =>
            Math.Abs(Center.x - other.Center.x) < (size.x + other.size.x) / 2 &&
            Math.Abs(Center.y - other.Center.y) < (size.y + other.size.y) / 2;

        internal bool Overlaps(Vector2 point, float radius)
        {
            float dx = Math.Max(Math.Abs(point.x - Center.x) - size.x / 2, 0);
            float dy = Math.Max(Math.Abs(point.y - Center.y) - size.y / 2, 0);
            return dx * dx + dy * dy < radius * radius;
        }
    }

    public class BoxCollider2D : Collider2D { }

    /// <summary>
    /// Empty here; Unity's Collision2D carries the other collider and the contact points.
    /// </summary>
    public class Collision2D { }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        static Collider2D[] Colliders() => GameObject.Live().SelectMany(go => go.components).OfType<Collider2D>().ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Colliders().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Overlaps(point, radius));

        internal static void Contacts()
        {
            var colliders = Colliders();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !a.Overlaps(b)) continue;
                    touching.Add((a, b));
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Unlike Unity, a solid contact gets OnCollisionStay2D from its first frame
                    // and never OnCollisionEnter2D. No Exit message is sent for either kind, and
                    // contacts are reported with no Rigidbody2D on either side.
                    string message = !trigger ? "OnCollisionStay2D"
                        : _touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                    Tell(a.gameObject, message, trigger ? b : new Collision2D());
                    Tell(b.gameObject, message, trigger ? a : new Collision2D());
                }
            _touching = touching;
        }

        static void Tell(GameObject go, string message, object other)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToArray())
                if (behaviour.enabledNow && behaviour.Alive) behaviour.Send(message, other);
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public class TilemapCollider2D : Collider2D { }
}
