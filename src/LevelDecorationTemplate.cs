/*
 * Holds the sprite template that LevelDecoration applies; Init fills it from this template's
 * transform.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class LevelDecorationTemplate : EntityTemplateBase
{
    SpriteTemplate m_sprite = new SpriteTemplate();
    public SpriteTemplate SpriteTemplate { get { return m_sprite; } }
    public override void Init()
    {
        m_sprite.Init(transform);
    }
}
