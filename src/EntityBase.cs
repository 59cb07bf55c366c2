using UnityEngine;

/// <summary>
/// A pooled object handed out by the EntityManager. Despawn returns it to its pool, so a reference
/// can stay non-null after the entity is gone: IsSpawned (or NotNullOrDespawned) tells the two
/// apart, and InstanceId changes with every spawn.
/// </summary>
public class EntityBase : MonoBehaviour
{
    static int s_lastInstanceId = 0;

    protected Transform m_transform;

    EntityManager.Pool m_pool;
    bool m_spawned;
    int m_instanceId;

    public Transform Transform
    {
        get { return m_transform; }
    }

    public Vector2 Position
    {
        get { return m_transform.position; }
    }

    public bool IsSpawned
    {
        get { return m_spawned; }
    }

    public int InstanceId
    {
        get { return m_instanceId; }
    }

    internal void Allocate(EntityManager.Pool pool)
    {
        m_pool = pool;
        m_transform = transform;
        OnAllocate();
    }

    internal void MarkSpawned()
    {
        m_spawned = true;
        m_instanceId = ++s_lastInstanceId;
    }

    /// <summary>
    /// Called once, when the pool creates the instance.
    /// </summary>
    public virtual void OnAllocate()
    {
    }

    /// <summary>
    /// Called on every spawn, after the entity is active. False means the spawn failed.
    /// </summary>
    public virtual bool Init(GameObject template, Vector3 pos, Quaternion rot)
    {
        m_transform.position = pos;
        m_transform.rotation = rot;
        return true;
    }

    public virtual void OnDespawn()
    {
    }

    /// <summary>
    /// Safe to call twice and from the entity's own Update.
    /// </summary>
    public void Despawn()
    {
        if (!m_spawned)
        {
            return;
        }

        m_spawned = false;
        OnDespawn();
        m_pool.Return(this);
    }

    /// <summary>
    /// Back to the pool without OnDespawn, after a failed Init.
    /// </summary>
    internal void Discard()
    {
        m_spawned = false;
        m_pool.Return(this);
    }
}
