using UnityEngine;

/// <summary>
/// A level entity that takes its setup from a template of type T, found on the template
/// GameObject passed to Init.
/// </summary>
public class EntityTemplated<T> : LevelEntity where T : EntityTemplateBase
{
    T m_template;

    public T Template
    {
        get { return m_template; }
    }

    public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
    {
        if (!base.Init(template, pos, rot))
        {
            return false;
        }

        m_template = template.NotNull() ? template.GetComponent<T>() : null;
        if (m_template == null)
        {
            Debug.LogError(name + " spawned without a " + typeof(T).Name);
            return false;
        }

        return InitTemplate();
    }

    /// <summary>
    /// Runs after every spawn and template switch, once Template is set.
    /// </summary>
    public virtual bool InitTemplate()
    {
        return true;
    }

    public void SwitchTemplate(T tpl)
    {
        m_template = tpl;
        InitTemplate();
    }
}
