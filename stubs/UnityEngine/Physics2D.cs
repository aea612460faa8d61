// Stand-in for the Unity engine's 2D physics and particles (not Unity itself): plain gravity, forces,
// boxes that stop dynamic bodies, contact and trigger messages, and explosions that hit what lies in reach.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        internal Vector2 force;
        public Vector2 velocity;
        public bool isKinematic;
        public float mass = 1;

        /// <summary>As ForceMode2D.Force: applied over the next physics step.</summary>
        public void AddForce(Vector2 f) => force += f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct ParticleCollisionEvent { }

    public class ParticleSystem : Component
    {
        internal bool fired;
        int hits;

        /// <summary>How far from its centre the system's particles hit colliders.</summary>
        public float reach = 1;

        public int GetSafeCollisionEventSize() => hits;

        internal void Fire(IEnumerable<BoxCollider2D> colliders)
        {
            fired = true;
            var hit = colliders.Where(c => Physics2D.Alive(c) && Physics2D.Distance(c, transform.position) <= reach)
                .Select(c => c.gameObject).Distinct().ToList();
            hits = hit.Count;
            hit.ForEach(go => Engine.Broadcast(go, "OnParticleCollision", gameObject));
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static HashSet<(BoxCollider2D, BoxCollider2D)> overlaps = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static bool Alive(Component c) => c && !Engine.destroying.Any(go => c.transform.IsChildOf(go.transform));

        static Transform Root(Component c) => c.transform.parent ? Root(c.transform.parent) : c.transform;

        static Rigidbody2D Body(Transform t) => t ? t.GetComponent<Rigidbody2D>() ?? Body(t.parent) : null;

        static bool Dynamic(Component c) => Body(c.transform) is Rigidbody2D b && !b.isKinematic;

        static (Vector2 centre, Vector2 half) Box(BoxCollider2D c)
        {
            var s = c.transform.LossyScale;
            return (c.transform.position, new Vector2(System.Math.Abs(c.size.x * s.x) / 2, System.Math.Abs(c.size.y * s.y) / 2));
        }

        internal static float Distance(BoxCollider2D c, Vector2 p)
        {
            var (centre, half) = Box(c);
            var dx = System.Math.Max(System.Math.Abs(p.x - centre.x) - half.x, 0);
            var dy = System.Math.Max(System.Math.Abs(p.y - centre.y) - half.y, 0);
            return (float)System.Math.Sqrt(dx * dx + dy * dy);
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            var (ca, ha) = Box(a);
            var (cb, hb) = Box(b);
            return System.Math.Abs(ca.x - cb.x) < ha.x + hb.x && System.Math.Abs(ca.y - cb.y) < ha.y + hb.y;
        }

        /// <summary>The collider under a world point, for mouse clicks.</summary>
        internal static BoxCollider2D At(Vector2 p) => Engine.Live<BoxCollider2D>().FirstOrDefault(c => Alive(c) && Distance(c, p) == 0);

        /// <summary>One step: explosions, gravity and forces on dynamic bodies, stops on the other solid boxes, then contact and trigger messages.</summary>
        internal static void Step(float dt)
        {
            var colliders = Engine.Live<BoxCollider2D>().Where(Alive).ToList();
            foreach (var ps in Engine.Live<ParticleSystem>().Where(p => !p.fired)) ps.Fire(colliders);
            colliders = colliders.Where(Alive).ToList();
            var solid = colliders.Where(c => !c.isTrigger).ToList();
            var blockers = solid.Where(c => !Dynamic(c)).ToList();
            var newContacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            foreach (var body in Engine.Live<Rigidbody2D>().Where(Alive))
            {
                var force = body.force;
                body.force = new Vector2(0, 0);
                if (body.isKinematic) continue;
                body.velocity += (gravity + force * (1 / body.mass)) * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
                foreach (var own in solid.Where(c => c.gameObject == body.gameObject))
                    foreach (var other in blockers.Where(c => Root(c) != Root(own) && Overlap(own, c)))
                    {
                        // Pushed out along the shallower axis; a landing leaves the vertical speed exactly 0.
                        var (ca, ha) = Box(own);
                        var (cb, hb) = Box(other);
                        var d = ca - cb;
                        var p = body.transform.position;
                        if (ha.y + hb.y - System.Math.Abs(d.y) <= ha.x + hb.x - System.Math.Abs(d.x))
                        {
                            p.y += (d.y >= 0 ? 1 : -1) * (ha.y + hb.y) - d.y;
                            body.velocity.y = 0;
                        }
                        else
                        {
                            p.x += (d.x >= 0 ? 1 : -1) * (ha.x + hb.x) - d.x;
                            body.velocity.x = 0;
                        }
                        body.transform.position = p;
                        newContacts.Add((own, other));
                    }
            }
            foreach (var (a, b) in newContacts.Where(c => !contacts.Contains(c)))
            {
                Engine.Broadcast(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                Engine.Broadcast(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
            }
            contacts = newContacts;

            var newOverlaps = new HashSet<(BoxCollider2D, BoxCollider2D)>(
                from t in colliders where t.isTrigger
                from c in colliders where c != t && Root(c) != Root(t) && Overlap(t, c)
                select (t, c));
            foreach (var (t, c) in newOverlaps.Where(o => !overlaps.Contains(o)))
            {
                Engine.Broadcast(t.gameObject, "OnTriggerEnter2D", c);
                Engine.Broadcast(c.gameObject, "OnTriggerEnter2D", t);
            }
            foreach (var (t, c) in overlaps.Where(o => !newOverlaps.Contains(o) && o.Item1 && o.Item2))
            {
                Engine.Broadcast(t.gameObject, "OnTriggerExit2D", c);
                Engine.Broadcast(c.gameObject, "OnTriggerExit2D", t);
            }
            overlaps = newOverlaps;
        }
    }
}
