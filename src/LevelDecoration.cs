/*
 * A still decoration that applies its template's sprite settings and updates without placeholder
 * movement, so each frame it only reports its persistent sound and checks whether it should be
 * culled.
 */
using UnityEngine;

public class LevelDecoration : EntityTemplated<LevelDecorationTemplate>
{
    [SerializeField] Transform m_spriteTrans;
    
    public override bool InitTemplate()
    {
        Template.SpriteTemplate.ApplyTo(m_spriteTrans, false);
        return true;
    }

    void Update()
    {
        UpdateLevelEntity(MoveOption.NONE);
    }
}
