/*
 * Drives one eye. InitTemplate applies a template's position and pupil and shine sprites, and
 * hides the eye when there is no template. UpdateEye moves the pupil toward a world target,
 * squashed vertically, and sets the pupil and shine sprites for the current expression.
 */
using UnityEngine;

public class CharacterEye : MonoBehaviour
{
    private Transform m_transform;
    CharacterExpressionSprite m_pupilControl = new CharacterExpressionSprite();
    [SerializeField]
    private Transform m_pupil;

    [SerializeField]
    private Transform m_shine;
    private SpriteRenderer m_shineSprite;

    Vector3 m_baseShineScale = Vector3.zero;
    
    public bool IsEnabled
    {
        get
        {
            // Needs both an active object and a template; UpdateEye deactivates the eye when this
            // is false.
            return gameObject.activeInHierarchy && m_tpl.NotNull();
        }
    }

    void Awake()
    {
        m_transform = transform;
        m_shineSprite = null;
        if (m_shine.NotNull())
        {
            m_shineSprite = m_shine.GetComponent<SpriteRenderer>();
        }
    }

    CharacterTemplateEye m_tpl;

    public void InitTemplate(CharacterTemplateEye tpl)
    {
        if (tpl.NotNull())
        {
            m_pupilControl.InitTemplate(m_pupil, tpl.SpritePupil, tpl.PupilTemplate);

            m_transform.localPosition = tpl.transform.localPosition;

            tpl.PupilShineSprite.ApplyTo(m_shine);            
            // The shine's scale is captured after the template's sprite has been applied to it.
            m_baseShineScale = m_shine.localScale;
        }

        gameObject.SetActive(tpl.NotNull());
        m_tpl = tpl;
    }

    public void UpdateEye(CharacterDisposition.ExpressionType expression, Vector2? target)
    {
        if (IsEnabled)
        {
            // With no target, the pupil rests at the template's pupil position plus the lazy-eye
            // offset.
            Vector2 pupilPos = m_tpl.SpritePupil.Position;
            if (target != null)
            {
                Vector2 pupilOffset = (((Vector2)target) - m_transform.position.ToVector2());

                // Clamp pupil at range.
                pupilOffset = pupilOffset.Clamp(m_tpl.PupilRange);
                // Example: offset (0.2, 0.1), y scale 0.5 and y cap 0.03 give y 0.05, capped to
                // 0.03, so x scales by 0.03 / 0.1 and becomes 0.06.
                Vector2 pupilFlat = pupilOffset;
                pupilFlat.y *= m_tpl.m_pupilScaleYRange;
                
                // Clamp YRange to a max value.
                pupilFlat.y = pupilFlat.y.ClampToCeiling(m_tpl.m_pupilClampYRangeMax);

                // Generate modified pupil pos: x scales as y did, by the y scale alone when level with the eye.
                pupilFlat.x = pupilOffset.x * (pupilOffset.y != 0f ? pupilFlat.y/ pupilOffset.y : m_tpl.m_pupilScaleYRange);

                pupilPos = pupilFlat;
            }

            // Add offset for "lazy" eyes.
            pupilPos += m_tpl.LazyEyeOffset;            
            m_pupilControl.SetLocalPos(pupilPos);            
            m_pupilControl.SetExpression(expression);

            if (m_shine.gameObject.activeSelf)
            {
                if (m_tpl.PupilShineTemplate.NotNull() && m_shineSprite.NotNull())
                {
                    m_shineSprite.sprite = m_tpl.PupilShineTemplate.GetExpression(expression);
                }

                // Rotation is reset on each update so that the shine keeps its world orientation
                // however the eye turns.
                m_shine.rotation = Quaternion.identity;                
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
