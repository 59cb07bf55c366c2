// Stands in for Unity's engine: 2D bodies, colliders, joints (values only) and the records of hits and contacts.
using System;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;
        public float mass = 1f;
        /// <summary>
        /// inertia is a plain field starting at 1 here. Unity derives a body's inertia from its
        /// colliders and mass until a value is set.
        /// </summary>
        public float inertia = 1f;
        public float drag;
        public float angularDrag = 0.05f;

        [NonSerialized] Vector2 m_force;
        [NonSerialized] Vector2 m_impulse;
        [NonSerialized] float m_torque;
        [NonSerialized] float m_angularImpulse;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>
        /// rotation is read back from the transform's Euler z, which falls in 0 to 360, so turns
        /// past a full circle read wrapped. Unity's Rigidbody2D.rotation keeps accumulating
        /// instead.
        /// </summary>
        public float rotation
        {
            get { return transform.rotation.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                m_impulse += force;
            }
            else
            {
                m_force += force;
            }
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                m_angularImpulse += torque;
            }
            else
            {
                m_torque += torque;
            }
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                float invMass = mass > 0f ? 1f / mass : 1f;
                float invInertia = inertia > 0f ? 1f / inertia : 1f;
                velocity += (Physics2D.gravity * gravityScale + m_force * invMass) * dt + m_impulse * invMass;
                angularVelocity += (m_torque * dt + m_angularImpulse) * invInertia * Mathf.Rad2Deg;
                velocity *= 1f / (1f + dt * drag);
                angularVelocity *= 1f / (1f + dt * angularDrag);
            }
            m_force = m_impulse = Vector2.zero;
            m_torque = m_angularImpulse = 0f;
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
            if (angularVelocity != 0f)
            {
                rotation = rotation + angularVelocity * dt;
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        // The world shape; a plain Collider2D has none.
        internal virtual bool GetShape(out Shape2D shape)
        {
            shape = new Shape2D();
            return false;
        }

        internal Shape2D BaseShape(out Vector2 scale)
        {
            scale = transform.lossyScale;
            Quaternion rot = transform.rotation;
            Vector2 ax = ((Vector2)(rot * Vector3.right)).normalized;
            Vector2 local = new Vector2(offset.x * scale.x, offset.y * scale.y);
            Vector2 world = (Vector2)transform.position + (Vector2)(rot * (Vector3)local);
            return new Shape2D { center = world, ax = ax, ay = new Vector2(-ax.y, ax.x) };
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool GetShape(out Shape2D shape)
        {
            Vector2 scale;
            shape = BaseShape(out scale);
            shape.circle = true;
            shape.radius = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            return true;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool GetShape(out Shape2D shape)
        {
            Vector2 scale;
            shape = BaseShape(out scale);
            shape.half = new Vector2(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y)) * 0.5f;
            return true;
        }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor;
        public Vector2 connectedAnchor;
    }

    public sealed class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance = 1f;
    }

    public struct ContactPoint2D
    {
        internal ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider)
        {
            this.point = point;
            this.normal = normal;
            this.collider = collider;
        }

        public Vector2 point { get; }
        public Vector2 normal { get; }
        public Collider2D collider { get; }
    }

    // Sent to one side: collider, rigidbody and gameObject are the other side's.
    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Vector2 relativeVelocity, ContactPoint2D[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
            rigidbody = collider.attachedRigidbody;
        }

        public Collider2D collider { get; }
        public Rigidbody2D rigidbody { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Vector2 relativeVelocity { get; }
        public ContactPoint2D[] contacts { get; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    // A collider in world space: a circle (center, radius) or a box (center, half extents along ax and ay).
    internal struct Shape2D
    {
        public bool circle;
        public Vector2 center;
        public float radius;
        public Vector2 half;
        public Vector2 ax;
        public Vector2 ay;
    }
}
