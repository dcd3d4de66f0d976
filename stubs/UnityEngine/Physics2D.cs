// Stand-in for the Unity engine's 2D physics (UnityEngine): kept plain. Bodies integrate velocity and
// gravity, dynamic bodies are pushed out of solid colliders along the shortest axis, queries and contacts
// use collider bounds (circles exactly), and trigger/collision messages are sent when contacts begin or end.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    /// <summary>
    /// Colliders add themselves to a static list when constructed, and each query or step first
    /// prunes destroyed ones through Live(). The contacts set persists between Simulate calls, so
    /// Enter, Stay and Exit are found by comparing each step's touching pairs with the previous
    /// step's.
    /// </summary>
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public struct LayerMask {
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
        /// <summary>
        /// Only Default, Ignore Raycast and UI are known here, and any other name gives -1; Unity
        /// also resolves its other built-in layers, such as TransparentFX and Water, and layers
        /// named in the project settings.
        /// </summary>
        public static int NameToLayer(string layerName) { return layerName == "Default" ? 0 : layerName == "Ignore Raycast" ? 2 : layerName == "UI" ? 5 : -1; }
        public static int GetMask(params string[] layerNames) { return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l); }
    }

    public sealed class Rigidbody2D : Component {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float drag;
        public bool isKinematic;
        public bool freezeRotation;
        public bool simulated = true;
        public RigidbodyInterpolation2D interpolation;
        /// <summary>
        /// Setting Static only sets isKinematic, and the getter never returns Static, whereas Unity
        /// keeps Static as a distinct body type.
        /// </summary>
        public RigidbodyType2D bodyType { get { return isKinematic ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } set { isKinematic = value != RigidbodyType2D.Dynamic; } }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public float rotation { get { return transform.eulerAngles.z; } set { MoveRotation(value); } }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode) {
            velocity += mode == ForceMode2D.Impulse ? force * (1f / mass) : force * (Time.PhysicsDelta / mass);
        }
        public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }
        public void AddTorque(float torque, ForceMode2D mode) {
            if (freezeRotation) return;
            // The change is divided by mass here, while Unity divides torque by the body's
            // rotational inertia.
            angularVelocity += (mode == ForceMode2D.Impulse ? torque : torque * Time.PhysicsDelta) / mass * Mathf.Rad2Deg;
        }
        /// <summary>
        /// The position is set at once, while Unity's MovePosition moves the body during the next
        /// physics update.
        /// </summary>
        public void MovePosition(Vector2 p) { position = p; }
        public void MoveRotation(float angle) { var e = transform.eulerAngles; transform.rotation = Quaternion.Euler(e.x, e.y, angle); }
        /// <summary>
        /// WakeUp and Sleep do nothing in this stub, unlike Unity, where they change the body's
        /// sleep state.
        /// </summary>
        public void WakeUp() { }
        public void Sleep() { }
    }

    public class Collider2D : Behaviour {
        public bool isTrigger;
        public bool usedByEffector;
        public Vector2 offset;
        public Collider2D() { Physics2D.colliders.Add(this); }

        public Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }
        public Bounds bounds { get { var r = WorldRect(); return new Bounds(r.center, r.size); } }
        internal bool Live { get { return !destroyed && enabledRef && !gameObject.isAsset && gameObject.activeInHierarchy; } }

        internal virtual IEnumerable<Vector2> LocalCorners() {
            yield return new Vector2(-0.5f, -0.5f); yield return new Vector2(0.5f, 0.5f);
        }
        internal virtual Rect WorldRect() {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (var c in LocalCorners()) {
                Vector2 p = transform.TransformPoint(c + offset);
                minX = Mathf.Min(minX, p.x); minY = Mathf.Min(minY, p.y); maxX = Mathf.Max(maxX, p.x); maxY = Mathf.Max(maxY, p.y);
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }
        internal bool IsCircle(out Vector2 center, out float radius) {
            var c = this as CircleCollider2D;
            center = c == null ? Vector2.zero : (Vector2)transform.TransformPoint(c.offset);
            var s = transform.lossyScale;
            radius = c == null ? 0 : c.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            return c != null;
        }
        public bool OverlapPoint(Vector2 point) { return Physics2D.Overlaps(this, point, 0f); }
    }

    public sealed class BoxCollider2D : Collider2D {
        public Vector2 size = Vector2.one;
        public bool autoTiling;
        internal override IEnumerable<Vector2> LocalCorners() {
            var h = size * 0.5f;
            yield return new Vector2(-h.x, -h.y); yield return new Vector2(h.x, -h.y);
            yield return new Vector2(h.x, h.y); yield return new Vector2(-h.x, h.y);
        }
    }

    public sealed class CircleCollider2D : Collider2D {
        public float radius = 0.5f;
        internal override Rect WorldRect() {
            IsCircle(out var c, out var r);
            return new Rect(c.x - r, c.y - r, 2 * r, 2 * r);
        }
    }

    public sealed class PolygonCollider2D : Collider2D {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        internal override IEnumerable<Vector2> LocalCorners() { return points; }
    }

    public sealed class EdgeCollider2D : Collider2D {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        internal override IEnumerable<Vector2> LocalCorners() { return points; }
    }

    public sealed class PlatformEffector2D : Behaviour {
        public float rotationalOffset;
        public bool useOneWay = true;
        public float surfaceArc = 180f;
    }

    public class Collision2D {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Vector2 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit2D {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody2D rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static Vector2 gravity = new Vector2(0, -9.81f);
        public static bool queriesHitTriggers = true;
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        const float Skin = 0.01f;

        static List<Collider2D> Live() {
            colliders.RemoveAll(c => c.destroyed);
            return colliders.Where(c => c.Live).ToList();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
        /// <summary>The nearest collider along the ray; colliders that hold the origin are not hit.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
            var dir = direction.normalized;
            var best = new RaycastHit2D { distance = float.MaxValue };
            foreach (var c in Live()) {
                // A collider that holds the origin is skipped here, while Unity, with its default
                // queriesStartInColliders, reports it at distance zero.
                if ((layerMask & 1 << c.gameObject.layer) == 0 || c.isTrigger && !queriesHitTriggers || Overlaps(c, origin, 0f)) continue;
                float t = c.IsCircle(out var center, out var r) ? RayCircle(origin, dir, center, r) : RayRect(origin, dir, c.WorldRect());
                if (t >= 0 && t <= distance && t < best.distance) {
                    var p = origin + dir * t;
                    // The normal is just the reversed ray direction, unlike Unity, which returns
                    // the surface normal at the hit point.
                    best = new RaycastHit2D { collider = c, point = p, distance = t, normal = -dir };
                }
            }
            return best.collider == null ? default(RaycastHit2D) : best;
        }

        static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r) {
            var m = o - c;
            float b = Vector2.Dot(m, d), cc = Vector2.Dot(m, m) - r * r;
            float disc = b * b - cc;
            if (disc < 0) return -1;
            float t = -b - Mathf.Sqrt(disc);
            return t < 0 ? -1 : t;
        }

        static float RayRect(Vector2 o, Vector2 d, Rect r) {
            float tmin = 0, tmax = float.MaxValue;
            for (int axis = 0; axis < 2; axis++) {
                float oo = axis == 0 ? o.x : o.y, dd = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? r.xMin : r.yMin, hi = axis == 0 ? r.xMax : r.yMax;
                if (Mathf.Abs(dd) < 1e-8f) { if (oo < lo || oo > hi) return -1; continue; }
                float t1 = (lo - oo) / dd, t2 = (hi - oo) / dd;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return -1;
            }
            return tmin;
        }

        /// <summary>Whether the collider reaches within radius of the point.</summary>
        internal static bool Overlaps(Collider2D c, Vector2 p, float radius) {
            if (c.IsCircle(out var center, out var r)) return (p - center).sqrMagnitude <= (r + radius) * (r + radius);
            var rect = c.WorldRect();
            var q = new Vector2(Mathf.Clamp(p.x, rect.xMin, rect.xMax), Mathf.Clamp(p.y, rect.yMin, rect.yMax));
            return (p - q).sqrMagnitude <= radius * radius;
        }

        /// <summary>
        /// This overload tests all layers, while Unity's default mask is DefaultRaycastLayers.
        /// Neither overload skips triggers when queriesHitTriggers is false, which Unity does.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, AllLayers); }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) {
            return Live().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && Overlaps(c, point, radius)).ToArray();
        }
        public static Collider2D OverlapCircle(Vector2 point, float radius) { return OverlapCircleAll(point, radius).FirstOrDefault(); }
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle) { return OverlapBox(point, size, angle, AllLayers); }
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) {
            // The angle is ignored and the box stays axis-aligned, unlike Unity, which rotates the
            // box by it.
            var box = new Rect(point.x - size.x / 2, point.y - size.y / 2, size.x, size.y);
            return Live().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.WorldRect().Overlaps(box));
        }

        static bool Touching(Collider2D a, Collider2D b, float skin) {
            bool ca = a.IsCircle(out var pa, out var ra), cb = b.IsCircle(out var pb, out var rb);
            if (ca && cb) return (pa - pb).sqrMagnitude <= (ra + rb + skin) * (ra + rb + skin);
            if (ca) return Overlaps(b, pa, ra + skin);
            if (cb) return Overlaps(a, pb, rb + skin);
            var r1 = a.WorldRect(); var r2 = b.WorldRect();
            return r1.xMin <= r2.xMax + skin && r2.xMin <= r1.xMax + skin && r1.yMin <= r2.yMax + skin && r2.yMin <= r1.yMax + skin;
        }

        /// <summary>One fixed step: integrate bodies, push dynamic bodies out of solid colliders, send contact messages.</summary>
        internal static void Simulate(float dt) {
            var live = Live();
            // Each collider's body, looked up once a step rather than in the pair loops below.
            var bodyOf = live.ToDictionary(c => c, c => c.attachedRigidbody);
            var bodies = bodyOf.Values.Where(b => b != null && b.simulated).Distinct().ToList();
            foreach (var body in bodies) {
                if (!body.isKinematic) body.velocity += gravity * (body.gravityScale * dt);
                if (body.drag > 0) body.velocity *= 1f / (1f + body.drag * dt);
                body.position += body.velocity * dt;
                if (!body.freezeRotation && body.angularVelocity != 0) body.MoveRotation(body.rotation + body.angularVelocity * dt);
            }
            foreach (var a in live) {
                var body = bodyOf[a];
                if (a.isTrigger || body == null || body.isKinematic || !body.simulated) continue;
                foreach (var b in live) {
                    if (b.isTrigger || bodyOf[b] != null && !bodyOf[b].isKinematic || bodyOf[b] == body) continue;
                    if (Touching(a, b, -Skin)) PushOut(body, a, b);
                }
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in live) {
                if (bodyOf[a] == null) continue;
                foreach (var b in live) {
                    if (a == b || bodyOf[b] == bodyOf[a]) continue;
                    if (bodyOf[b] != null && b.GetInstanceID() < a.GetInstanceID()) continue;
                    if (Touching(a, b, Skin)) now.Add((a, b));
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var pair in now) if (!before.Contains(pair)) Send(pair, "Enter");
            foreach (var pair in now) if (before.Contains(pair)) Send(pair, "Stay");
            foreach (var pair in before) if (!now.Contains(pair)) Send(pair, "Exit");
        }

        static void PushOut(Rigidbody2D body, Collider2D a, Collider2D b) {
            var ra = a.WorldRect(); var rb = b.WorldRect();
            float up = rb.yMax - ra.yMin, down = ra.yMax - rb.yMin, right = rb.xMax - ra.xMin, left = ra.xMax - rb.xMin;
            var effector = b.usedByEffector ? b.GetComponent<PlatformEffector2D>() : null;
            if (effector != null && effector.useOneWay) {
                // The effector's surfaceArc is never read, so any upward push under 0.5 times the
                // body's height lands it on top.
                bool flipped = Mathf.Abs(Mathf.DeltaAngle(effector.rotationalOffset, 180f)) < 90f;
                float push = flipped ? down : up;
                if (push > 0.5f * ra.height || (flipped ? body.velocity.y < 0 : body.velocity.y > 0)) return;
                Move(body, new Vector2(0, flipped ? -push : push));
                return;
            }
            float min = Mathf.Min(Mathf.Min(up, down), Mathf.Min(left, right));
            if (min == up) Move(body, new Vector2(0, up));
            else if (min == down) Move(body, new Vector2(0, -down));
            else if (min == right) Move(body, new Vector2(right, 0));
            else Move(body, new Vector2(-left, 0));
        }

        static void Move(Rigidbody2D body, Vector2 delta) {
            body.position += delta;
            if (delta.y > 0 && body.velocity.y < 0 || delta.y < 0 && body.velocity.y > 0) body.velocity = new Vector2(body.velocity.x, 0);
            if (delta.x > 0 && body.velocity.x < 0 || delta.x < 0 && body.velocity.x > 0) body.velocity = new Vector2(0, body.velocity.y);
        }

        static void Send((Collider2D a, Collider2D b) pair, string phase) {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            if (trigger) {
                Deliver(pair.a, "OnTrigger" + phase + "2D", pair.b);
                Deliver(pair.b, "OnTrigger" + phase + "2D", pair.a);
            } else {
                var rel = (pair.a.attachedRigidbody?.velocity ?? Vector2.zero) - (pair.b.attachedRigidbody?.velocity ?? Vector2.zero);
                Deliver(pair.a, "OnCollision" + phase + "2D", new Collision2D { collider = pair.b, otherCollider = pair.a, relativeVelocity = rel });
                Deliver(pair.b, "OnCollision" + phase + "2D", new Collision2D { collider = pair.a, otherCollider = pair.b, relativeVelocity = rel });
            }
        }

        static void Deliver(Collider2D self, string message, object arg) {
            if (self.destroyed) return;
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    if (mb.awoken && !mb.destroyed && go.activeInHierarchy) Messages.Call(mb, message, arg, true);
        }
    }
}
