// Stand-in for Unity's 2D physics (UnityEngine, UnityEngine.Tilemaps), which can't run here: bodies that
// fall and are stopped by solid colliders, triggers, touching tests, a raycast and the tilemap's grid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;

        // Un déplacement qui fait chevaucher un collider solide d'un autre objet est annulé sur cet axe.
        internal void Move(Vector2 delta, bool alongX, List<(Collider2D collider, Rigidbody2D body)> solids)
        {
            transform.position = transform.position + (Vector3)delta;
            var own = solids.Where(s => s.body == this).ToList();
            var blocked = solids.Any(other => other.body != this && own.Any(s => Physics2D.Hit(s.collider, other.collider, -1e-4f)));
            if (!blocked) return;
            transform.position = transform.position - (Vector3)delta;
            if (alongX) velocity.x = 0f; else velocity.y = 0f;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Vector2 Center
        {
            get
            {
                var s = transform.lossyScale;
                return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            }
        }

        // Demi-largeur et demi-hauteur de la boîte, ou le rayon du cercle deux fois.
        internal virtual Vector2 Half => Vector2.zero;

        internal Rigidbody2D body
        {
            get
            {
                for (var t = transform; t is not null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb is not null) return rb;
                }
                return null;
            }
        }

        public bool IsTouchingLayers(int layerMask) => gameObject.activeInHierarchy && Engine.All<Collider2D>()
            .Any(c => c.gameObject != gameObject && (layerMask & 1 << c.gameObject.layer) != 0 && Physics2D.Hit(this, c, 1e-4f));

        internal bool Contains(Vector2 p)
        {
            Vector2 d = p - Center, h = Half;
            return this is CircleCollider2D ? d.x * d.x + d.y * d.y <= h.x * h.x : Math.Abs(d.x) <= h.x && Math.Abs(d.y) <= h.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 Half
        {
            get
            {
                var s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 Half
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                return new Vector2(r, r);
            }
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            for (float d = 0f; d <= distance; d += length > 0f ? 0.01f : distance + 1f)
            {
                var point = length > 0f ? origin + direction * (d / length) : origin;
                var hit = Engine.All<Collider2D>().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Contains(point));
                if (hit is not null) return new RaycastHit2D { collider = hit };
            }
            return new RaycastHit2D();
        }

        // Chevauchement (marge négative) ou contact (marge positive) de deux colliders.
        internal static bool Hit(Collider2D a, Collider2D b, float margin)
        {
            if (a is CircleCollider2D) (a, b) = (b, a);
            Vector2 ca = a.Center, cb = b.Center, ha = a.Half, hb = b.Half;
            float dx = Math.Abs(cb.x - ca.x), dy = Math.Abs(cb.y - ca.y);
            if (a is CircleCollider2D) return dx * dx + dy * dy <= Sq(ha.x + hb.x + margin);
            if (b is CircleCollider2D) return Sq(Math.Max(dx - ha.x, 0f)) + Sq(Math.Max(dy - ha.y, 0f)) <= Sq(hb.x + margin);
            return dx <= ha.x + hb.x + margin && dy <= ha.y + hb.y + margin;
        }

        static float Sq(float v) => v * v;

        // Un pas de physique, après les FixedUpdate.
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            // Chaque collider actif et son corps, trouvés une fois par pas.
            var colliders = Engine.All<Collider2D>().ToList();
            var bodies = colliders.Select(c => c.body).ToList();
            var solids = colliders.Zip(bodies).Where(p => !p.First.isTrigger).ToList();
            foreach (var rb in Engine.All<Rigidbody2D>().ToList())
            {
                rb.velocity += gravity * rb.gravityScale * dt;
                rb.Move(new Vector2(rb.velocity.x * dt, 0f), true, solids);
                rb.Move(new Vector2(0f, rb.velocity.y * dt), false, solids);
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && (ra is not null || rb is not null)
                        && ra != rb && Hit(a, b, 1e-4f))
                        now.Add((a, b));
                }
            }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList()) Tell(a, b, "OnTriggerEnter2D");
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList()) Tell(a, b, "OnTriggerExit2D");
            touching = now;
        }

        static void Tell(Collider2D a, Collider2D b, string message)
        {
            foreach (var (side, other) in new[] { (a, b), (b, a) })
                if (side.gameObject.activeInHierarchy)
                    foreach (var behaviour in side.gameObject.components.OfType<MonoBehaviour>().ToList()) behaviour.Send(message, other);
        }
    }
}

namespace UnityEngine.Tilemaps
{
    /// <summary>Une grille de cases d'une unité, posée à la position du tilemap.</summary>
    public class Tilemap : Component
    {
        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            var p = worldPosition - transform.position;
            return new Vector3Int((int)Math.Floor(p.x), (int)Math.Floor(p.y), (int)Math.Floor(p.z));
        }

        public Vector3 CellToWorld(Vector3Int cell) => transform.position + new Vector3(cell.x, cell.y, cell.z);
    }
}
