/*
 * Runs one character's face each frame. A blink timer flips open and closed eyes. A fixation timer
 * either fires a random expression or picks a new look target, expression and head tilt. The face
 * is eased toward that target and tilt, and the blink or expression is pushed to the eyes and
 * mouth. `InitTemplate` must run before `UpdateFace`, since both it and `TriggerStimulus` read the
 * disposition and parent it stores. Stimuli, idle looks and expression sounds all share
 * `m_eyeTarget`, `m_expression` and `m_eyeFixTimer`.
 */
using UnityEngine;

public class CharacterFace : MonoBehaviour
{
    Vector2 m_facePosBase = Vector2.zero;
    [SerializeField]
    CharacterEye[] m_eyes;
    [SerializeField]
    Transform m_mouth;
    [SerializeField]
    Transform m_eyeBacking;
    CharacterExpressionSprite m_mouthControl = new CharacterExpressionSprite();
    float m_faceAngleBase;
    float m_faceTargetAngle;
    float m_faceAngle;
    /// <summary>
    /// Starts true with `m_blinkTimer` at zero, so the first `UpdateFace` flips to open eyes and
    /// waits one blink interval before the first blink.
    /// </summary>
    bool m_blinking = true;
    /// <summary>
    /// Null means nothing to look at, so the face eases back to its base position and the eyes get
    /// no target.
    /// </summary>
    Vector2? m_eyeTarget;
    /// <summary>
    /// Stays null until the first stimulus or idle look, and until then `Expression` reports IDLE.
    /// </summary>
    CharacterDisposition.ExpressionTrigger.ExpressionTriggerResponse m_expression;

    public Rigidbody2D FaceBody
    {
        get
        {
            return m_faceBody;
        }  
    }

    public CharacterDisposition.ExpressionType Expression
    {
        get
        {
            return m_expression != null ? m_expression.m_response : CharacterDisposition.ExpressionType.IDLE;
        } 
    }

    public bool Blinking
    {
        get
        {
            return m_blinking;
        } 
    }

    Transform m_transform;
    CharacterDisposition m_disposition;
    Rigidbody2D m_faceBody;
    CharacterTemplate m_template;
    float m_eyeFixTimer;
    float m_randomExpressionTimer;
    float m_blinkTimer;
    Character m_parent;

    void Awake()
    {
        m_transform = transform;
        m_faceBody = GetComponent<Rigidbody2D>();
    }

    public void Init()
    {

    }

    public void InitTemplate(CharacterTemplate template, Character parent)
    {
        m_parent = parent;
        m_template = template;
        if(m_template.Disposition.NotNull())
        {
            m_disposition = m_template.Disposition;
        }
        else
        {
            m_disposition = m_parent.DefaultDisposition;
        }
        
        template.Face.ApplyTo(m_transform);
        // The base pose is captured after the template is applied, so the eye offset and tilt are
        // later added on top of the template's own placement.
        m_facePosBase = m_transform.localPosition;
        m_faceAngle = m_faceAngleBase = m_transform.localRotation.eulerAngles.z;
        m_mouthControl.InitTemplate(m_mouth, template.Mouth, template.MouthExpressions);
        template.EyeBacking.ApplyTo(m_eyeBacking);

        // Starts the countdown to the first random expression.
        m_randomExpressionTimer = m_disposition.m_randomExpressionRange.GetValue(); 

        // Eye slots beyond the template's eye count get a null template; null slots are skipped.
        for(int i = 0; i < m_eyes.Length; ++i)
        {
            if(m_eyes[i].NotNull())
            {
                if(i < template.GetNumEyeTemplates())
                {
                    m_eyes[i].InitTemplate(template.GetEyeTemplate(i));
                }
                else
                {
                    m_eyes[i].InitTemplate(null);
                }
            }
        }
    }

    public void UpdateFace(CharacterTwitchControl twitchControl)
    {
        // Two-phase timer: when it expires while blinking, the eyes open for `GetBlinkInterval`;
        // when it expires while open, they close for `GetBlinkTime`.
        m_blinkTimer -= Time.deltaTime;
        if(m_blinkTimer <= 0.0f)
        {
            m_blinkTimer = m_blinking ? m_disposition.GetBlinkInterval() : m_disposition.GetBlinkTime();
            m_blinking = !m_blinking;
        }

        m_eyeFixTimer -= Time.deltaTime;
        m_randomExpressionTimer -= Time.deltaTime;
        // The random expression is only checked when the current fixation ends, and a range with
        // Max 0 or less turns it off. If `TriggerStimulus` fails, the fix timer stays expired, but
        // the random timer has been reset. The next frame therefore takes the idle branch and
        // calls `SetEyeFix`.
        if (m_eyeFixTimer <= 0.0f)
        {
            if(m_disposition.m_randomExpressionRange.Max > 0.0f && m_randomExpressionTimer <= 0.0f)
            {
                m_randomExpressionTimer = m_disposition.m_randomExpressionRange.GetValue();
                TriggerStimulus(CharacterDisposition.StimulusType.EXTERNAL_RANDOM);
            }
            else
            {
                m_eyeFixTimer = m_disposition.GetFixTime();
                SetEyeFix();
            }
        }

        Vector2 posTarget = m_facePosBase;
        if (m_eyeTarget.HasValue )
        {
            // The offset is the world-space gap from the face to the target, clamped by
            // `FaceMoveRange` and added to the local base. With a target 3 units right and a range
            // of 0.5, the face aims 0.5 right of base.
            Vector2 eyeDiff = m_eyeTarget.Value - m_transform.position.ToVector2();
            eyeDiff = eyeDiff.Clamp(m_template.FaceMoveRange);
            posTarget += eyeDiff;
        }
		// Closes 20% of the remaining gap per call rather than snapping.
		m_transform.localPosition = m_transform.localPosition.ToVector2().Lerp(posTarget, 0.2f);

        // Eases toward the idle tilt chosen in `SetEyeFix`, added to the template's base angle,
        // moving 18% of the way per call.
        m_faceAngle = m_faceAngle.DegreesLerpToward(m_faceTargetAngle + m_faceAngleBase, 0.18f);
        m_transform.SetLocalRotZ(m_faceAngle);
     
        for(int i = 0; i < m_eyes.Length; ++i)
        {
            if(m_eyes[i].NotNull())
            {
                // Blinking overrides the expression for the eyes only; the mouth below still shows
                // `Expression`.
                m_eyes[i].UpdateEye(m_blinking ?  CharacterDisposition.ExpressionType.BLINK : Expression, m_eyeTarget);
            }
        }

        m_mouthControl.SetExpression(Expression);

        // A new twitch is only requested once the previous one has finished. Twitches flagged
        // `m_triggerRandom` also fire a random expression when they start.
        if (twitchControl.IsComplete())
        {
            var twitch = m_disposition.GetTwitch();
            if (twitch != null && twitchControl.StartTwitch(twitch))
            {
                if(twitch.m_triggerRandom)
                {
                    TriggerStimulus(CharacterDisposition.StimulusType.EXTERNAL_RANDOM);
                } 
            }
        }
    }

   

    public bool TriggerStimulus(CharacterDisposition.StimulusType stimulus, float forceFixTime = -1.0f)
    {
        // Falls back to the generic pachinko event when this disposition has no response for the
        // not-won case.
        if(stimulus == CharacterDisposition.StimulusType.EXTERNAL_NOT_WON_IN_PACHINKO && !m_disposition.HasStimulus(stimulus))
        {
            stimulus = CharacterDisposition.StimulusType.EXTERNAL_PACHINKO_EVENT;
        }
        CharacterDisposition.ExpressionTrigger.ExpressionTriggerResponse response = null;
        if (m_disposition.ChooseExpressionExternal(m_parent, stimulus, ref m_eyeTarget, ref response))
        {
            // A VOCALISE response is dropped when the parent may not vocalise, except for the
            // pachinko event. Returning false leaves `m_expression` and the fix timer unchanged.
            if (stimulus != CharacterDisposition.StimulusType.EXTERNAL_PACHINKO_EVENT 
                && response.m_response == CharacterDisposition.ExpressionType.VOCALISE
                && !IsAllowedToVocalise())
            {
                return false;
            }
            m_expression = response;
            // The default of -1 means "use the disposition's fix time"; any positive value holds
            // the expression that long instead.
            if(forceFixTime > 0)
            {
                m_eyeFixTimer = forceFixTime;
            }
            else
            {
                m_eyeFixTimer = m_disposition.GetFixTime();
            }
            
            PlayExpressionSound(m_expression.m_response);
            return true;
        }

        return false;
    }

    public bool IsAllowedToVocalise()
    {
        return m_parent.IsAllowedToVocalise();
    }

    void PlayExpressionSound(CharacterDisposition.ExpressionType expression)
    {
        string soundId = m_parent.Template.m_expressionSounds.GetExpression(expression);
        if(soundId.NotNullOrEmpty())
        {
            var playResult = Sound.Play(soundId);
            if(playResult != null)
            {
                // A sound that plays replaces the fix timer with its clip length, so the next
                // fixation change lines up with the end of the sound.
                m_eyeFixTimer = playResult.ActingVariation.VarAudio.clip.length;
            }
        }
    }


    void SetEyeFix()
    {
        m_eyeTarget = null;
        // In FLOAT mode the eyes wander to a random point within 3 units, with no new expression
        // or tilt.
        if(m_parent.SpecialMode == Character.SpecialModeType.FLOAT)
        {
            m_eyeTarget = transform.position.ToVector2() + Random.insideUnitCircle * 3.0f;
        }
        else
        {
            Collider2D[] others;

            int num = Game.Level.GetPointsOfInterest(m_transform.position, 8.0f, out others);

            // Removes this character's own collider so it never looks at itself. Later entries
            // shift down one place and the count drops. For example, with 3 hits and self at index
            // 0, entries 1 and 2 move to 0 and 1, and num becomes 2.
            for (int i = 0; i < num; ++i)
            {
                Character chr = others[i].GetComponent<Character>();
                if (chr.NotNullOrDespawned() && chr == m_parent)
                {
                    for (int j = i + 1; j < num; ++j)
                    {
                        others[i] = others[j];
                        i++;
                    }
                    num--;
                    break;
                }
            }
            
            // The disposition writes the new look target and expression through the refs. Passing
            // true forbids choosing a vocalising expression.
            m_disposition.ChooseLookAtIdle(num, others, m_parent, ref m_eyeTarget, ref m_expression, !IsAllowedToVocalise());
            PlayExpressionSound(m_expression.m_response);
            // A fresh tilt is picked on every idle fixation and eased toward in `UpdateFace`.
            m_faceTargetAngle = m_template.GetFaceTilt();
        }
    }

    public Vector2? GetEyeTarget()
    {
        return m_eyeTarget;
    }
}
