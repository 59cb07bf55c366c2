/*
 * Designer tuning for ObstacleLauncher: tracking speed in degrees per second, warmup, firing,
 * interval and cooldown times, and the projectile to spawn.
 */
using UnityEngine;

public class ObstacleLauncherTemplate : EntityTemplateBase
{
    [SerializeField]
    public float m_trackingSpeed;

    [SerializeField]
    public float m_warmupTime = 1.0f;

    [SerializeField]
    public float m_firingTime = 1.0f;

    [SerializeField]
    public float m_firingInterval = 2.0f;

    [SerializeField]
    public float m_cooldownTime = 1.0f;

    public float m_lockOnTime = 0.1f;

    public LevelProjectileTemplate m_projectile;
}
