// Stands in for Unity's engine: Physics2D without a solver: bodies move, overlaps send trigger and collision messages, queries test shapes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly int[] s_ignoreMatrix = new int[32];
        static HashSet<(Collider2D, Collider2D)> s_touching = new HashSet<(Collider2D, Collider2D)>();

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                s_ignoreMatrix[layer1] |= 1 << layer2;
                s_ignoreMatrix[layer2] |= 1 << layer1;
            }
            else
            {
                s_ignoreMatrix[layer1] &= ~(1 << layer2);
                s_ignoreMatrix[layer2] &= ~(1 << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return (s_ignoreMatrix[layer1] & (1 << layer2)) != 0;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Colliders(layerMask))
            {
                Shape2D s;
                float t;
                Vector2 normal;
                if (c.GetShape(out s) && RayShape(s, origin, dir, out t, out normal) && t <= distance && (best.collider == null || t < best.distance))
                {
                    best = new RaycastHit2D { collider = c, point = origin + dir * t, normal = normal, distance = t };
                }
            }
            return best;
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            Shape2D circle = new Shape2D { circle = true, center = point, radius = radius, ax = Vector2.right, ay = Vector2.up };
            int count = 0;
            foreach (Collider2D c in Colliders(layerMask))
            {
                if (count >= results.Length)
                {
                    break;
                }
                Shape2D s;
                Vector2 normal, contact;
                if (c.GetShape(out s) && Overlap(circle, s, out normal, out contact))
                {
                    results[count++] = c;
                }
            }
            return count;
        }

        // The collider under a world point, nearest the camera (smallest z) when several.
        internal static Collider2D ColliderAtPoint(Vector2 worldPoint)
        {
            Collider2D best = null;
            foreach (Collider2D c in Colliders(DefaultRaycastLayers))
            {
                Shape2D s;
                if (c.GetShape(out s) && Contains(s, worldPoint, 0f) && (best == null || c.transform.position.z < best.transform.position.z))
                {
                    best = c;
                }
            }
            return best;
        }

        internal static void Forget(Collider2D c)
        {
            s_touching.RemoveWhere(p => p.Item1 == c || p.Item2 == c);
        }

        internal static void Simulate(float dt)
        {
            foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody2D)))
            {
                ((Rigidbody2D)o).Step(dt);
            }

            List<Collider2D> colliders = Colliders(AllLayers);
            int n = colliders.Count;
            Shape2D[] shapes = new Shape2D[n];
            bool[] hasShape = new bool[n];
            Rigidbody2D[] bodies = new Rigidbody2D[n];
            for (int i = 0; i < n; i++)
            {
                hasShape[i] = colliders[i].GetShape(out shapes[i]);
                bodies[i] = colliders[i].attachedRigidbody;
            }

            HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
            List<Action> messages = new List<Action>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    Vector2 normal, point;
                    if (!hasShape[i] || !hasShape[j] || (ra == null && rb == null) || ra == rb
                        || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)
                        || !Overlap(shapes[i], shapes[j], out normal, out point))
                    {
                        continue;
                    }
                    bool stay = s_touching.Contains((a, b)) || s_touching.Contains((b, a));
                    touching.Add((a, b));
                    if (a.isTrigger || b.isTrigger)
                    {
                        string message = stay ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                        messages.Add(() => Send(a, message, b));
                        messages.Add(() => Send(b, message, a));
                    }
                    else
                    {
                        string message = stay ? "OnCollisionStay2D" : "OnCollisionEnter2D";
                        Vector2 va = ra != null ? ra.velocity : Vector2.zero;
                        Vector2 vb = rb != null ? rb.velocity : Vector2.zero;
                        Collision2D toA = new Collision2D(b, va - vb, new[] { new ContactPoint2D(point, normal, b) });
                        Collision2D toB = new Collision2D(a, vb - va, new[] { new ContactPoint2D(point, -normal, a) });
                        messages.Add(() => Send(a, message, toA));
                        messages.Add(() => Send(b, message, toB));
                    }
                }
            }
            // Pairs that stopped overlapping simply drop out of this set, so no OnTriggerExit2D or
            // OnCollisionExit2D is ever sent; Unity sends these when contact ends.
            s_touching = touching;
            foreach (Action m in messages)
            {
                m();
            }
        }

        // Unity sends to the collider's object and, when different, to its body's object.
        static void Send(Collider2D c, string message, object arg)
        {
            if (c == null || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            c.gameObject.SendMessage(message, arg);
            Rigidbody2D rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject)
            {
                rb.gameObject.SendMessage(message, arg);
            }
        }

        static List<Collider2D> Colliders(int layerMask)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider2D)))
            {
                Collider2D c = (Collider2D)o;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        static Vector2 ToLocal(Shape2D s, Vector2 p)
        {
            Vector2 d = p - s.center;
            return new Vector2(Vector2.Dot(d, s.ax), Vector2.Dot(d, s.ay));
        }

        static Vector2 ToWorld(Shape2D s, Vector2 local)
        {
            return s.center + s.ax * local.x + s.ay * local.y;
        }

        static bool Contains(Shape2D s, Vector2 p, float tolerance)
        {
            if (s.circle)
            {
                return (p - s.center).magnitude <= s.radius + tolerance;
            }
            Vector2 l = ToLocal(s, p);
            return Mathf.Abs(l.x) <= s.half.x + tolerance && Mathf.Abs(l.y) <= s.half.y + tolerance;
        }

        // Whether a and b overlap; normal points from b toward a, point lies on the boundary between them.
        static bool Overlap(Shape2D a, Shape2D b, out Vector2 normal, out Vector2 point)
        {
            if (a.circle && b.circle)
            {
                Vector2 d = a.center - b.center;
                float dist = d.magnitude;
                normal = dist > 1e-6f ? d / dist : Vector2.up;
                point = ((a.center - normal * a.radius) + (b.center + normal * b.radius)) * 0.5f;
                return dist < a.radius + b.radius;
            }
            if (a.circle)
            {
                return CircleBox(a, b, out normal, out point);
            }
            if (b.circle)
            {
                bool hit = CircleBox(b, a, out normal, out point);
                normal = -normal;
                return hit;
            }
            return BoxBox(a, b, out normal, out point);
        }

        // Normal points from the box toward the circle; point is on the box's boundary.
        static bool CircleBox(Shape2D c, Shape2D box, out Vector2 normal, out Vector2 point)
        {
            Vector2 l = ToLocal(box, c.center);
            Vector2 q = new Vector2(Mathf.Clamp(l.x, -box.half.x, box.half.x), Mathf.Clamp(l.y, -box.half.y, box.half.y));
            Vector2 localNormal;
            if (Mathf.Abs(l.x) <= box.half.x && Mathf.Abs(l.y) <= box.half.y)
            {
                if (box.half.x - Mathf.Abs(l.x) < box.half.y - Mathf.Abs(l.y))
                {
                    localNormal = new Vector2(Mathf.Sign(l.x), 0f);
                    q.x = localNormal.x * box.half.x;
                }
                else
                {
                    localNormal = new Vector2(0f, Mathf.Sign(l.y));
                    q.y = localNormal.y * box.half.y;
                }
            }
            else
            {
                Vector2 d = l - q;
                float dist = d.magnitude;
                if (dist >= c.radius)
                {
                    normal = point = Vector2.zero;
                    return false;
                }
                localNormal = d / dist;
            }
            normal = box.ax * localNormal.x + box.ay * localNormal.y;
            point = ToWorld(box, q);
            return true;
        }

        static bool BoxBox(Shape2D a, Shape2D b, out Vector2 normal, out Vector2 point)
        {
            normal = point = Vector2.zero;
            float best = float.MaxValue;
            Vector2 d = a.center - b.center;
            foreach (Vector2 u in new[] { a.ax, a.ay, b.ax, b.ay })
            {
                float overlap = Extent(a, u) + Extent(b, u) - Mathf.Abs(Vector2.Dot(d, u));
                if (overlap <= 0f)
                {
                    return false;
                }
                if (overlap < best)
                {
                    best = overlap;
                    normal = Vector2.Dot(d, u) >= 0f ? u : -u;
                }
            }
            Vector2 deepA = Support(a, -normal);
            point = Contains(b, deepA, 1e-3f) ? deepA + normal * (best * 0.5f) : Support(b, normal) - normal * (best * 0.5f);
            return true;
        }

        static float Extent(Shape2D s, Vector2 u)
        {
            return s.half.x * Mathf.Abs(Vector2.Dot(s.ax, u)) + s.half.y * Mathf.Abs(Vector2.Dot(s.ay, u));
        }

        // The box's farthest point along dir: the middle of an edge when an edge faces dir.
        static Vector2 Support(Shape2D s, Vector2 dir)
        {
            Vector2 sum = Vector2.zero;
            int count = 0;
            float max = Extent(s, dir);
            for (int i = 0; i < 4; i++)
            {
                Vector2 v = ToWorld(s, new Vector2((i & 1) == 0 ? -s.half.x : s.half.x, (i & 2) == 0 ? -s.half.y : s.half.y));
                if (Vector2.Dot(v - s.center, dir) >= max - 1e-3f)
                {
                    sum += v;
                    count++;
                }
            }
            return sum / count;
        }

        // Distance along a unit direction to the shape; 0 when the origin is inside (normal against the ray).
        static bool RayShape(Shape2D s, Vector2 origin, Vector2 dir, out float t, out Vector2 normal)
        {
            t = 0f;
            normal = -dir;
            if (Contains(s, origin, 0f))
            {
                return true;
            }
            if (s.circle)
            {
                Vector2 m = origin - s.center;
                float b = Vector2.Dot(m, dir);
                float disc = b * b - (m.sqrMagnitude - s.radius * s.radius);
                if (b > 0f || disc < 0f)
                {
                    return false;
                }
                t = -b - Mathf.Sqrt(disc);
                normal = (origin + dir * t - s.center).normalized;
                return true;
            }
            Vector2 o = ToLocal(s, origin);
            Vector2 dl = new Vector2(Vector2.Dot(dir, s.ax), Vector2.Dot(dir, s.ay));
            float tmin = float.MinValue, tmax = float.MaxValue;
            Vector2 localNormal = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? dl.x : dl.y, h = axis == 0 ? s.half.x : s.half.y;
                if (Mathf.Abs(da) < 1e-8f)
                {
                    if (Mathf.Abs(oa) > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h - oa) / da, t2 = (h - oa) / da;
                float enter = Mathf.Min(t1, t2), exit = Mathf.Max(t1, t2);
                if (enter > tmin)
                {
                    tmin = enter;
                    float side = -Mathf.Sign(da);
                    localNormal = axis == 0 ? new Vector2(side, 0f) : new Vector2(0f, side);
                }
                tmax = Mathf.Min(tmax, exit);
            }
            if (tmin > tmax || tmin < 0f)
            {
                return false;
            }
            t = tmin;
            normal = s.ax * localNormal.x + s.ay * localNormal.y;
            return true;
        }
    }
}
