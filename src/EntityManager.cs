using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns, pools and despawns every entity and particle, and holds the templates of each entity
/// type. Despawned instances wait, inactive, under the manager until they are spawned again.
/// </summary>
public class EntityManager : MonoBehaviour
{
    /// <summary>
    /// One entity type: its key (an EntityDefines value or a type named by chunk data), the
    /// prefab every instance is cloned from, and its templates (inactive children of the
    /// manager, keyed by GameObject name). Types without templates are spawned with a null id.
    /// </summary>
    [Serializable]
    public class EntityType
    {
        public string m_type;
        public EntityBase m_prefab;
        public EntityTemplateBase[] m_templates;
    }

    internal class Pool
    {
        public Transform m_home;
        public EntityBase m_prefab;
        public Stack<EntityBase> m_free = new Stack<EntityBase>();
        public List<EntityBase> m_active = new List<EntityBase>();
        public Dictionary<string, EntityTemplateBase> m_templates = new Dictionary<string, EntityTemplateBase>();
        public List<EntityTemplateBase> m_templateList = new List<EntityTemplateBase>();

        public EntityBase Spawn(GameObject template, Vector3 pos, Quaternion rot)
        {
            EntityBase e;
            if (m_free.Count > 0)
            {
                e = m_free.Pop();
            }
            else
            {
                e = Instantiate(m_prefab);
                e.name = m_prefab.name;
                e.transform.SetParent(m_home, false);
                e.Allocate(this);
            }

            m_active.Add(e);
            e.MarkSpawned();
            e.gameObject.SetActive(true);
            if (!e.Init(template, pos, rot))
            {
                e.Discard();
                return null;
            }
            return e;
        }

        public void Return(EntityBase e)
        {
            m_active.Remove(e);
            e.gameObject.SetActive(false);
            e.transform.SetParent(m_home);
            m_free.Push(e);
        }

        public void DespawnAll()
        {
            while (m_active.Count > 0)
            {
                m_active[m_active.Count - 1].Despawn();
            }
        }
    }

    public EntityType[] m_types;
    /// <summary>
    /// Particle prefabs, each with a ParticleSystem on its root; the prefab's name is its id.
    /// </summary>
    public EntityParticle[] m_particles;

    static readonly List<EntityBase> s_noEntities = new List<EntityBase>();
    static readonly List<EntityTemplateBase> s_noTemplates = new List<EntityTemplateBase>();

    Dictionary<string, Pool> m_pools = new Dictionary<string, Pool>();
    Dictionary<string, Pool> m_particlePools = new Dictionary<string, Pool>();

    public void Init()
    {
        for (int i = 0; i < m_types.Length; ++i)
        {
            Pool pool = new Pool();
            pool.m_home = transform;
            pool.m_prefab = m_types[i].m_prefab;
            for (int t = 0; t < m_types[i].m_templates.Length; ++t)
            {
                EntityTemplateBase tpl = m_types[i].m_templates[t];
                tpl.Init();
                pool.m_templates[tpl.Id] = tpl;
                pool.m_templateList.Add(tpl);
            }
            m_pools[m_types[i].m_type] = pool;
        }

        for (int i = 0; i < m_particles.Length; ++i)
        {
            Pool pool = new Pool();
            pool.m_home = transform;
            pool.m_prefab = m_particles[i];
            m_particlePools[m_particles[i].name] = pool;
        }
    }

    /// <summary>
    /// Returns null, after logging, for an unknown type or template.
    /// </summary>
    public EntityBase Spawn(string entityType, string templateId, Vector3 pos, Quaternion? rot = null)
    {
        Pool pool;
        if (!m_pools.TryGetValue(entityType, out pool))
        {
            Debug.LogError("No entity type " + entityType);
            return null;
        }

        GameObject template = null;
        if (templateId.NotNullOrEmpty())
        {
            EntityTemplateBase tpl;
            if (!pool.m_templates.TryGetValue(templateId, out tpl))
            {
                Debug.LogError("No template " + templateId + " for entity type " + entityType);
                return null;
            }
            template = tpl.gameObject;
        }

        return pool.Spawn(template, pos, rot ?? Quaternion.identity);
    }

    /// <summary>
    /// Returns null for an empty id, and after a warning for an unknown one.
    /// </summary>
    public EntityParticle SpawnParticle(string particleId, Vector3 pos, Quaternion? rot = null)
    {
        if (particleId.IsNullOrEmpty())
        {
            return null;
        }

        Pool pool;
        if (!m_particlePools.TryGetValue(particleId, out pool))
        {
            Debug.LogWarning("No particle " + particleId);
            return null;
        }

        return pool.Spawn(null, pos, rot ?? Quaternion.identity) as EntityParticle;
    }

    /// <summary>
    /// The enumerator is always valid, empty for an unknown type; the result says whether any
    /// entity of the type is active. Despawning while enumerating invalidates it.
    /// </summary>
    public bool GetActiveEntities(string type, out List<EntityBase>.Enumerator it)
    {
        Pool pool;
        if (m_pools.TryGetValue(type, out pool))
        {
            it = pool.m_active.GetEnumerator();
            return pool.m_active.Count > 0;
        }

        it = s_noEntities.GetEnumerator();
        return false;
    }

    public T GetTemplate<T>(string type, string id) where T : EntityTemplateBase
    {
        Pool pool;
        EntityTemplateBase tpl;
        if (m_pools.TryGetValue(type, out pool) && pool.m_templates.TryGetValue(id, out tpl))
        {
            return tpl as T;
        }
        return null;
    }

    public List<EntityTemplateBase> GetTemplateList(string type)
    {
        Pool pool;
        if (m_pools.TryGetValue(type, out pool))
        {
            return pool.m_templateList;
        }
        return s_noTemplates;
    }

    public void DespawnAll()
    {
        foreach (Pool pool in m_pools.Values)
        {
            pool.DespawnAll();
        }
        foreach (Pool pool in m_particlePools.Values)
        {
            pool.DespawnAll();
        }
    }
}
