using UnityEngine;

/// <summary>
/// A pooled particle effect, played on spawn. It despawns itself once its system is no longer
/// alive: at the end of its duration when it doesn't loop, or after a looping one is stopped.
/// </summary>
public class EntityParticle : EntityBase
{
    ParticleSystem m_particle;

    public ParticleSystem Particle
    {
        get { return m_particle; }
    }

    public override void OnAllocate()
    {
        m_particle = GetComponent<ParticleSystem>();
    }

    public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
    {
        base.Init(template, pos, rot);
        if (m_particle != null)
        {
            m_particle.Play();
        }
        return true;
    }

    void Update()
    {
        if (m_particle == null || !m_particle.IsAlive())
        {
            Despawn();
        }
    }
}
