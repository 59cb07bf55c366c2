/*
 * A decoration whose rotating child follows the polar movement angle of a linked entity. The link
 * is dropped as soon as that entity is gone, and Init clears it so a re-initialised circle starts
 * unlinked.
 */
using UnityEngine;

public class LevelDecorationCircle : LevelEntity
{
    [SerializeField] Transform m_rotating;

    LevelEntity m_linked = null;

    public void Update()
    {
        if(m_linked.NotNullOrDespawned())
        {
            // The angle comes from the linked entity's first movement at its current timer,
            // already mirrored.
            m_rotating.SetLocalRotZ(m_linked.GetLevelPolarMove());
        }
        else
        {
            m_linked = null;
        }

        UpdateLevelEntity();
    }

    public void LinkToLevelEnt(LevelEntity ent)
    {
        m_linked = ent;
    }

    public LevelEntity GetLinkedEnt()
    {
        return m_linked;
    }

    public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
    {
        m_linked = null;
        return base.Init(template, pos, rot);
    }

}
