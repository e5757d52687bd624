// Plain stand-in for the Unity engine: rigidbodies, box colliders, wheels, raycasts and contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            // Layer names come from this fixed table, unlike Unity, which reads them from the
            // project's layer settings.
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            names[8] = "terrain cast"; names[10] = "myself"; names[11] = "enemy";
        }
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        public static int NameToLayer(string n) { return Array.IndexOf(names, n); }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        // Like Unity: the other body's object when the collider belongs to a rigidbody.
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f, drag, angularDrag = 0.05f;
        internal float maxAngularVelocity = 7f;
        public bool useGravity = true, isKinematic, freezeRotation;
        /// <summary>
        /// collisionDetectionMode is stored but never read by this stub's step, unlike Unity, where
        /// the continuous modes keep fast bodies from passing through colliders.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode;
        public Vector3 velocity, angularVelocity, centerOfMass;
        internal Vector3 force, torque;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        internal Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        /// <summary>
        /// MovePosition and MoveRotation set the transform at once, unlike Unity, which applies
        /// them during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: force += f / mass; break;
                case ForceMode.Acceleration: force += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * f, mode); }
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Angular acceleration from the torque through the (diagonal, local) inertia tensor.
            Quaternion r = transform.rotation;
            Vector3 l = Quaternion.Inverse(r) * t, it = Inertia();
            Vector3 a = r * new Vector3(l.x / it.x, l.y / it.y, l.z / it.z);
            switch (mode)
            {
                case ForceMode.Force: torque += a; break;
                case ForceMode.Acceleration: torque += t; break;
                case ForceMode.Impulse: angularVelocity += a; break;
                default: angularVelocity += t; break;
            }
        }
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * t, mode); }
        public void AddRelativeTorque(float x, float y, float z) { AddRelativeTorque(new Vector3(x, y, z)); }
        public void AddForceAtPosition(Vector3 f, Vector3 p, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(p - worldCenterOfMass, f), mode);
        }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 c = worldCenterOfMass, from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 d = c - from;
            float dist = (c - explosionPosition).magnitude;
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float k = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
            AddForce(d.normalized * explosionForce * k, mode);
        }
        internal Vector3 GetPointVelocity(Vector3 p) { return velocity + Vector3.Cross(angularVelocity, p - worldCenterOfMass); }
        // How much the velocity at p along n changes for a unit impulse along n at p.
        internal float Response(Vector3 p, Vector3 n)
        {
            if (freezeRotation) return 1f / mass;
            Vector3 r = p - worldCenterOfMass, it = Inertia(), l = Quaternion.Inverse(transform.rotation) * Vector3.Cross(r, n);
            Vector3 w = transform.rotation * new Vector3(l.x / it.x, l.y / it.y, l.z / it.z);
            return 1f / mass + Vector3.Dot(Vector3.Cross(w, r), n);
        }

        // Inertia of a solid box around this body's colliders, in its local frame.
        Vector3 Inertia()
        {
            Vector3 lo = centerOfMass, hi = centerOfMass;
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (c.isTrigger || c is WheelCollider) continue;
                foreach (Vector3 p in c.WorldBox().Corners())
                {
                    Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
                    lo = Vector3.Min(lo, l); hi = Vector3.Max(hi, l);
                }
            }
            Vector3 s = hi - lo;
            if (s == Vector3.zero) s = Vector3.one;
            float m = mass / 12f;
            return new Vector3(Math.Max(m * (s.y * s.y + s.z * s.z), 1e-4f), Math.Max(m * (s.x * s.x + s.z * s.z), 1e-4f), Math.Max(m * (s.x * s.x + s.y * s.y), 1e-4f));
        }

        internal void Integrate(float dt)
        {
            if (isKinematic) { force = torque = Vector3.zero; return; }
            if (useGravity) velocity += Physics.gravity * dt;
            velocity += force * dt;
            velocity *= Math.Max(0f, 1f - drag * dt);
            if (freezeRotation) angularVelocity = Vector3.zero;
            else
            {
                angularVelocity += torque * dt;
                angularVelocity *= Math.Max(0f, 1f - angularDrag * dt);
                if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            }
            force = torque = Vector3.zero;
            Transform t = transform;
            t.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 1e-6f)
            {
                Vector3 com = worldCenterOfMass;
                Quaternion q = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w);
                t.rotation = q * t.rotation;
                t.position += com - worldCenterOfMass;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
        internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }
        internal Physics.Box WorldBox()
        {
            Vector3 c, s;
            LocalBox(out c, out s);
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 ls = t.lossyScale;
            return new Physics.Box
            {
                c = t.TransformPoint(c),
                ax = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
                h = new Vector3(Math.Abs(s.x * ls.x), Math.Abs(s.y * ls.y), Math.Abs(s.z * ls.z)) * 0.5f
            };
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }
    public struct JointSpring { public float spring, damper, targetPosition; }
    public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }
    public struct WheelHit
    {
        public Vector3 point, normal;
        public Collider collider;
    }

    // Wheels: a ray down from the wheel finds the ground; motorTorque pushes the body forward, brakeTorque slows it, steerAngle turns it.
    public class WheelCollider : Collider
    {
        public Vector3 center;
        /// <summary>
        /// suspensionSpring, both friction curves and the wheel mass are never read by this stub's
        /// wheel code, unlike Unity, whose wheels use them for suspension and tyre grip.
        /// </summary>
        public float radius = 0.5f, suspensionDistance = 0.1f, motorTorque, brakeTorque, steerAngle, mass = 1f;
        public JointSpring suspensionSpring = new JointSpring { spring = 1, damper = 0, targetPosition = 0.5f };
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { extremumSlip = 1, extremumValue = 20000, asymptoteSlip = 2, asymptoteValue = 10000, stiffness = 1 };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { extremumSlip = 1, extremumValue = 20000, asymptoteSlip = 2, asymptoteValue = 10000, stiffness = 1 };
        internal bool grounded;
        internal RaycastHit ground;
        internal float speed;
        public bool isGrounded { get { return grounded; } }
        /// <summary>
        /// rpm comes from the body's velocity at the wheel along its heading, so the wheel never
        /// slips or spins on its own, unlike Unity's wheel, which keeps its own spin.
        /// </summary>
        public float rpm { get { return speed / (2 * (float)Math.PI * Math.Max(radius, 1e-3f)) * 60f; } }
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = new Vector3(0.1f, radius * 2, radius * 2); }
        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit();
            if (!grounded) return false;
            hit.point = ground.point; hit.normal = ground.normal; hit.collider = ground.collider;
            return true;
        }
        internal Vector3 Forward() { return Quaternion.AngleAxis(steerAngle, transform.up) * transform.forward; }
        internal void Probe(Rigidbody rb)
        {
            Vector3 c = transform.TransformPoint(center), down = -transform.up;
            float reach = radius + suspensionDistance;
            grounded = Physics.Cast(c, down, reach, ~0, rb, out ground);
            speed = rb == null ? 0 : Vector3.Dot(rb.GetPointVelocity(c), Forward());
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const int DefaultRaycastLayers = ~4;
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly bool[,] ignoreLayers = new bool[32, 32];
                static Dictionary<long, KeyValuePair<Collider, Collider>> contacts = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        internal struct Box
        {
            public Vector3 c, h;
            public Vector3[] ax;
            public Vector3 Closest(Vector3 p)
            {
                Vector3 d = p - c, r = c;
                for (int i = 0; i < 3; i++) r += ax[i] * Mathf.Clamp(Vector3.Dot(d, ax[i]), -h[i], h[i]);
                return r;
            }
            public Vector3[] Corners()
            {
                Vector3[] r = new Vector3[8];
                for (int i = 0; i < 8; i++) r[i] = c + ax[0] * h.x * ((i & 1) == 0 ? -1 : 1) + ax[1] * h.y * ((i & 2) == 0 ? -1 : 1) + ax[2] * h.z * ((i & 4) == 0 ? -1 : 1);
                return r;
            }
            public Vector3 Extent() { Vector3 e = Vector3.zero; for (int i = 0; i < 3; i++) e += new Vector3(Math.Abs(ax[i].x), Math.Abs(ax[i].y), Math.Abs(ax[i].z)) * h[i]; return e; }
        }

        internal static void Register(Component c)
        {
            if (c is Collider) colliders.Add((Collider)c); else bodies.Add((Rigidbody)c);
        }
        internal static void Unregister(Component c)
        {
            if (c is Collider) colliders.Remove((Collider)c); else bodies.Remove((Rigidbody)c);
        }
        internal static void Reset()
        {
            colliders.Clear(); bodies.Clear(); contacts.Clear();
            Array.Clear(ignoreLayers, 0, ignoreLayers.Length);
            gravity = new Vector3(0, -9.81f, 0);
        }
        static bool Live(Collider c) { return c.enabled && !c.destroyed && c.gameObject.activeInHierarchy; }
        static long Key(Object a, Object b) { int x = a.GetInstanceID(), y = b.GetInstanceID(); return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x; }

        public static void IgnoreLayerCollision(int a, int b) { IgnoreLayerCollision(a, b, true); }
        public static void IgnoreLayerCollision(int a, int b, bool ignore) { ignoreLayers[a, b] = ignoreLayers[b, a] = ignore; }

        // ---- queries ----
        internal static bool RayBox(Collider col, Box b, Vector3 origin, Vector3 dir, float max, out RaycastHit hit)
        {
            hit = new RaycastHit();
            dir = dir.normalized;
            // A ray that starts inside a box reports a hit at distance 0 here, with the normal
            // opposite the ray, unlike Unity, where a raycast does not detect a collider it starts
            // inside.
            float tmin = 0, tmax = max; int axis = -1; float sign = 0;
            Vector3 d = origin - b.c;
            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(d, b.ax[i]), v = Vector3.Dot(dir, b.ax[i]), h = b.h[i];
                if (Math.Abs(v) < 1e-9f) { if (o < -h || o > h) return false; continue; }
                float t1 = (-h - o) / v, t2 = (h - o) / v, s = -1;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            hit.distance = tmin;
            hit.point = origin + dir * tmin;
            hit.normal = axis < 0 ? -dir : b.ax[axis] * sign;
            hit.collider = col;
            return true;
        }
        internal static bool Cast(Vector3 origin, Vector3 dir, float max, int mask, Rigidbody skip, out RaycastHit best)
        {
            best = new RaycastHit(); bool found = false;
            foreach (RaycastHit h in Hits(origin, dir, max, mask))
            {
                if (skip != null && h.collider.attachedRigidbody == skip) continue;
                if (h.collider.isTrigger && skip != null) continue;
                if (!found || h.distance < best.distance) { best = h; found = true; }
            }
            return found;
        }
        static List<RaycastHit> Hits(Vector3 origin, Vector3 dir, float max, int mask)
        {
            List<RaycastHit> r = new List<RaycastHit>();
            foreach (Collider c in colliders)
            {
                if (!Live(c) || c is WheelCollider || (mask & (1 << c.gameObject.layer)) == 0) continue;
                RaycastHit h;
                if (RayBox(c, c.WorldBox(), origin, dir, max, out h)) r.Add(h);
            }
            return r;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask = DefaultRaycastLayers) { return Cast(origin, direction, distance, layerMask, null, out hit); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask = DefaultRaycastLayers) { return Hits(origin, direction, distance, layerMask).ToArray(); }
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> r = new List<Collider>();
            foreach (Collider c in colliders)
                if (Live(c) && (c.WorldBox().Closest(position) - position).sqrMagnitude <= radius * radius) r.Add(c);
            return r.ToArray();
        }

        // Separating-axis test of two boxes.
        static bool Overlap(Box a, Box b)
        {
            Vector3 t = b.c - a.c;
            List<Vector3> axes = new List<Vector3>(15);
            axes.AddRange(a.ax); axes.AddRange(b.ax);
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) { Vector3 c = Vector3.Cross(a.ax[i], b.ax[j]); if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized); }
            foreach (Vector3 l in axes)
            {
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++) { ra += a.h[i] * Math.Abs(Vector3.Dot(a.ax[i], l)); rb += b.h[i] * Math.Abs(Vector3.Dot(b.ax[i], l)); }
                if (Math.Abs(Vector3.Dot(t, l)) > ra + rb) return false;
            }
            return true;
        }

        class Entry { public Collider c; public Rigidbody rb; public Box box; public Vector3 ext; }

        // One fixed step: wheels, integration, then overlap starts and ends with their messages, and solid pushes.
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in bodies.ToArray())
                if (!rb.destroyed && rb.gameObject.activeInHierarchy && !rb.isKinematic) Wheels(rb, dt);
            foreach (Rigidbody rb in bodies.ToArray())
                if (!rb.destroyed && rb.gameObject.activeInHierarchy) rb.Integrate(dt);

            List<Entry> live = new List<Entry>();
            foreach (Collider c in colliders)
                if (Live(c) && !(c is WheelCollider)) { Entry e = new Entry { c = c, rb = c.attachedRigidbody, box = c.WorldBox() }; e.ext = e.box.Extent(); live.Add(e); }
            Dictionary<long, KeyValuePair<Collider, Collider>> now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
            List<Action> messages = new List<Action>();
            Dictionary<Rigidbody, Vector3> pushes = new Dictionary<Rigidbody, Vector3>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Entry a = live[i], b = live[j];
                    if (a.rb == null && b.rb == null) continue;
                    if (a.rb == b.rb) continue;
                    Vector3 d = a.box.c - b.box.c, e = a.ext + b.ext;
                    if (Math.Abs(d.x) > e.x || Math.Abs(d.y) > e.y || Math.Abs(d.z) > e.z) continue;
                    if (ignoreLayers[a.c.gameObject.layer, b.c.gameObject.layer]) continue;
                    long key = Key(a.c, b.c);
                    if (!Overlap(a.box, b.box)) continue;
                    bool trigger = a.c.isTrigger || b.c.isTrigger;
                    bool dynA = a.rb != null && !a.rb.isKinematic, dynB = b.rb != null && !b.rb.isKinematic;
                    if (!trigger && !dynA && !dynB) continue;
                    now[key] = new KeyValuePair<Collider, Collider>(a.c, b.c);
                    bool fresh = !contacts.ContainsKey(key);
                    Collider ca = a.c, cb = b.c;
                    if (trigger)
                    {
                        if (fresh) messages.Add(() => { Tell(ca, "OnTriggerEnter", cb); Tell(cb, "OnTriggerEnter", ca); });
                        continue;
                    }
                    Vector3 va = a.rb != null ? a.rb.velocity : Vector3.zero, vb = b.rb != null ? b.rb.velocity : Vector3.zero;
                    Resolve(a, b, dynA, dynB, pushes);
                    if (fresh)
                    {
                        messages.Add(() =>
                        {
                            Tell(ca, "OnCollisionEnter", new Collision { collider = cb, relativeVelocity = vb - va });
                            Tell(cb, "OnCollisionEnter", new Collision { collider = ca, relativeVelocity = va - vb });
                        });
                    }
                }
            // Only trigger pairs get exit messages: this stub sends no OnCollisionExit,
            // OnTriggerStay or OnCollisionStay, all of which Unity sends.
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> old in contacts)
            {
                Collider ca = old.Value.Key, cb = old.Value.Value;
                if (now.ContainsKey(old.Key) || ca.destroyed || cb.destroyed || !(ca.isTrigger || cb.isTrigger)) continue;
                messages.Add(() => { Tell(ca, "OnTriggerExit", cb); Tell(cb, "OnTriggerExit", ca); });
            }
            foreach (KeyValuePair<Rigidbody, Vector3> p in pushes)
            {
                Rigidbody rb = p.Key;
                rb.transform.position += p.Value;
                for (int i = 0; i < 3; i++)
                    if (p.Value[i] != 0 && rb.velocity[i] * p.Value[i] < 0) { Vector3 v = rb.velocity; v[i] = 0; rb.velocity = v; }
            }
            contacts = now;
            foreach (Action m in messages) m();
        }

        // To the collider's object and, if elsewhere, its rigidbody's object.
        static void Tell(Collider c, string message, object arg)
        {
            if (c.destroyed) return;
            GameObject g = c.gameObject;
            PlayerLoop.Send(g, message, arg);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != g) PlayerLoop.Send(rb.gameObject, message, arg);
        }

        // Push the moving side out along the world axis of least overlap (the largest push per body and axis wins) and stop its motion into the other.
        static void Resolve(Entry a, Entry b, bool dynA, bool dynB, Dictionary<Rigidbody, Vector3> pushes)
        {
            // Contacts here only move bodies apart along a world axis and zero their velocity into
            // each other, with no bounce, friction or spin, unlike Unity's contact solver.
            Vector3 d = a.box.c - b.box.c, e = a.ext + b.ext;
            int axis = 0; float best = float.MaxValue;
            for (int i = 0; i < 3; i++) { float o = e[i] - Math.Abs(d[i]); if (o < best) { best = o; axis = i; } }
            float share = dynA && dynB ? 0.5f : 1f, dir = d[axis] >= 0 ? 1 : -1;
            if (dynA) Push(pushes, a.rb, axis, dir * best * share);
            if (dynB) Push(pushes, b.rb, axis, -dir * best * share);
        }
        static void Push(Dictionary<Rigidbody, Vector3> pushes, Rigidbody rb, int axis, float amount)
        {
            Vector3 p;
            pushes.TryGetValue(rb, out p);
            if (Math.Abs(amount) > Math.Abs(p[axis])) p[axis] = amount;
            pushes[rb] = p;
        }

        // The grounded wheels hold the body up where they are (an inelastic contact at each wheel, solved on velocities, so the
        // body settles on all its wheels); a wheel's motor pushes and its brake slows the body (at most as the tyres grip) along
        // the wheel; the wheels grip sideways.
        static void Wheels(Rigidbody rb, float dt)
        {
            WheelCollider[] wheels = rb.GetComponentsInChildren<WheelCollider>();
            if (wheels.Length == 0) return;
            int grounded = 0; float yaw = 0; int steered = 0;
            Transform t = rb.transform;
            foreach (WheelCollider w in wheels)
            {
                if (!w.enabled) { w.grounded = false; continue; }
                w.Probe(rb);
                if (!w.grounded) continue;
                grounded++;
                Vector3 f = w.Forward();
                // Motor torque becomes a force at the centre of mass (torque over radius), the
                // sideways grip below cancels the whole body's sideways velocity, and steering
                // sets the yaw rate directly, unlike Unity's wheels, which apply tyre forces at
                // each contact from the friction curves.
                rb.AddForce(f * (w.motorTorque / Math.Max(w.radius, 1e-3f)), ForceMode.Force);
                float fs = Vector3.Dot(rb.velocity, f);
                if (w.brakeTorque > 0)
                {
                    float dv = Math.Min(Math.Abs(fs), Math.Min(w.brakeTorque / Math.Max(w.radius, 1e-3f) / rb.mass, 8f) * dt / wheels.Length);
                    rb.velocity -= f * Math.Sign(fs) * dv;
                }
                if (Math.Abs(w.steerAngle) > 0.01f)
                {
                    float arm = Math.Max(1f, Math.Abs(t.InverseTransformPoint(w.transform.TransformPoint(w.center)).z - rb.centerOfMass.z) * 2f);
                    float sgn = t.InverseTransformPoint(w.transform.TransformPoint(w.center)).z >= rb.centerOfMass.z ? 1 : -1;
                    yaw += sgn * fs * Mathf.Tan(w.steerAngle * Mathf.Deg2Rad) / arm;
                    steered++;
                }
            }
            if (grounded == 0) return;
            float[] push = new float[wheels.Length];
            for (int pass = 0; pass < 8; pass++)
            {
                for (int i = 0; i < wheels.Length; i++)
                {
                    WheelCollider w = wheels[i];
                    if (!w.grounded) continue;
                    Vector3 at = w.transform.TransformPoint(w.center), n = w.ground.normal;
                    float sink = w.radius + w.suspensionDistance * 0.5f - w.ground.distance;
                    push[i] = Math.Max(0f, (Math.Max(0f, sink) * 10f - Vector3.Dot(rb.GetPointVelocity(at), n)) / rb.Response(at, n) / grounded);
                }
                for (int i = 0; i < wheels.Length; i++)
                    if (push[i] > 0) rb.AddForceAtPosition(wheels[i].ground.normal * push[i], wheels[i].transform.TransformPoint(wheels[i].center), ForceMode.Impulse);
            }
            Vector3 side = t.right;
            float lat = Vector3.Dot(rb.velocity, side);
            rb.velocity -= side * lat * Math.Min(1f, 10f * dt * grounded / wheels.Length);
            Vector3 u = t.up;
            if (steered > 0) rb.angularVelocity = rb.angularVelocity - u * Vector3.Dot(rb.angularVelocity, u) + u * (yaw / steered);
        }
    }
}
