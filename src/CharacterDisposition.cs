/*
 * Chooses what a character looks at and which expression it shows, from a serialized list of
 * triggers. Init splits the triggers once: look-at stimuli go into a RegrowthSelector and the rest
 * go into a dictionary keyed by stimulus, and Init also builds the stimulus-to-layer table.
 * ChooseLookAtIdle masks look-at triggers whose kind of object is not among the nearby colliders
 * passed in, selects one, and returns an eye target and a random response.
 * ChooseExpressionExternal answers a named event from the dictionary. Timing getters supply fix
 * and blink intervals, and GetTwitch draws from a second selector filled from m_twitches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HeavyDutyInspector;

public class CharacterDisposition : MonoBehaviour
{
    /// <summary>
    /// Extra random spread added on top of the base interval; 0 means the interval is fixed.
    /// </summary>
    public float eyeFixIntervalVar = 0f;
    public float eyeBlinkIntervalVar = 0f;

    
    /// <summary>
    /// Time where the character is most focused on a target.
    /// </summary>
    public float eyeFixInterval = 1.1f;
    public float eyeBlinkInterval = 2f;
    public float eyeBlinkTime = 0.1f;

    public enum ExpressionType
    {
        IDLE,
        BLINK,
        WORRIED,
        PANIC,
        HAPPY,
        VOCALISE,
        CHEER,
    }

    public enum StimulusType
    {
        // Look at
        LOOKAT_PLAYER,
        LOOKAT_BELOW,
        LOOKAT_NODES,
        LOOKAT_DANGERS,
        LOOKAT_REWARDS,
        LOOKAT_OTHER_CHARACTERS,
        EXTERNAL_FALLING,
        /// <summary>
        /// LOOKAT_TOTAL shares the value of EXTERNAL_FALLING, so stimuli below it are look-at ones
        /// and EXTERNAL_FALLING onward are external.
        /// </summary>
        LOOKAT_TOTAL = EXTERNAL_FALLING,
        // External
        EXTERNAL_BUMPED,
        EXTERNAL_SLUNG,
        EXTERNAL_COMPLETED_LEVEL,
        EXTERNAL_CHEER,
        EXTERNAL_NOT_WON_IN_PACHINKO,
        EXTERNAL_RANDOM,
        EXTERNAL_PHOTO,
        EXTERNAL_PACHINKO_EVENT,

        TOTAL
    }
    
    /// <summary>
    /// Holds one trigger per external stimulus; Dictionary.Add throws if two triggers share a
    /// stimulus.
    /// </summary>
    [System.NonSerialized]
    private Dictionary<StimulusType, ExpressionTrigger> m_externalTriggers =  new Dictionary<StimulusType, ExpressionTrigger>();

    /// <summary>
    /// -1 means the one-time setup in Init has not run yet; Init sets it to 0 when it does.
    /// </summary>
    [System.NonSerialized]
    private float m_totalTriggerProb = -1f;

    [SerializeField]
    public RandomRange m_randomExpressionRange;

    [System.NonSerialized]
    private RegrowthSelector<ExpressionTrigger> m_lookAtSelector = new RegrowthSelector<ExpressionTrigger>();

    /// <summary>
    /// Indexed by look-at stimulus value; PLAYER and BELOW get -1 because they have no layer, and
    /// NODES, DANGERS, REWARDS and OTHER_CHARACTERS map to the named layers in that order.
    /// </summary>
    private int[] AwarenessToLayer;

    public void Init()
    {
        if (m_totalTriggerProb == -1.0f)
        {
            m_totalTriggerProb = 0;
            for (int i = 0; i < m_triggers.Count; ++i)
            {
                if ((int)m_triggers[i].Stimulus < (int)StimulusType.LOOKAT_TOTAL)
                {
                    m_lookAtSelector.AddSelection(m_triggers[i], m_triggers[i].m_chance);
                }
                else
                {
                    m_externalTriggers.Add(m_triggers[i].Stimulus, m_triggers[i]);
                }

            }

            AwarenessToLayer = new int[]{
                -1, 
                -1,
                LayerMask.NameToLayer("GrabNode"),
                LayerMask.NameToLayer("Death"),
                LayerMask.NameToLayer("Collectible"),
                LayerMask.NameToLayer("Player")
            };
        }

        // This loop sits outside the one-time guard, so every call to Init adds the twitches
        // again.
        for (int i = 0; i < m_twitches.Count; ++i)
        {
            m_twitchSelector.AddSelection(m_twitches[i], m_twitches[i].m_chance);
        }
    }
    //----------------------------------------------
    // Core interface
    //----------------------------------------------
    
    // Call once per awareness interval
    internal void ChooseLookAtIdle(int numPoints, Collider2D[] points, Character parent, ref Vector2? ref_eyeTarget, ref ExpressionTrigger.ExpressionTriggerResponse ref_expression, bool excludeVocalise)
    {
        // Masks are rebuilt from scratch on each call from the current nearby points.
        m_lookAtSelector.ClearMasks();

        for (int i = 0; i < m_lookAtSelector.GetNumSelections(); ++i)
        {
            var selectionHandle = m_lookAtSelector.GetSelection(i);
            var selection = selectionHandle.Item;
            // Triggers that need an object stay masked unless one of the first numPoints colliders
            // is on the matching layer.
            if (selection.Stimulus > StimulusType.LOOKAT_BELOW)
            {
                int layer = AwarenessToLayer[(int)selection.Stimulus];
                m_lookAtSelector.SetMaskedByIndex(i, true);
                for (int j = 0; j < numPoints; ++j)
                {
                    if (points[j].gameObject.layer == layer)
                    {
                        m_lookAtSelector.SetMaskedByIndex(i, false);
                        break;
                    }
                }
            }
            // Triggers whose first response is VOCALISE or CHEER are masked when the caller asks
            // to exclude vocal responses.
            if (excludeVocalise && selection.Responses.Length > 0)
            {
                if (selection.Responses[0].m_response == ExpressionType.VOCALISE 
                    || selection.Responses[0].m_response == ExpressionType.CHEER)
                {
                    m_lookAtSelector.SetMaskedByIndex(i, true);
                }
            }
        }

        m_lookAtSelector.Update();
        
        var selected = m_lookAtSelector.SelectObject();
        

        // Both outputs are reset first, so with no selection the caller gets no target and no
        // expression.
        ref_eyeTarget = null;
        ref_expression = null;

        if (selected != null)
        {
            // Update expression
            
            // Special case.
            if (selected.Stimulus == StimulusType.LOOKAT_BELOW)
            {
                var p = parent.Position;
                // Looks at a point 5 units below the character.
                p.y -= 5f;
                ref_eyeTarget = p;
            }
            // No target
            else if (selected.Stimulus == StimulusType.LOOKAT_PLAYER)
            {
                ref_eyeTarget = null;
            }
            else
            {            
                // Random start point for game objects. Pick one at random that's the right kind.
                int start = UnityEngine.Random.Range(0, numPoints);
                // Loop
                for (int i = 0; i < numPoints; ++i)
                {
                    // Scans from a random start and wraps around; for example, 4 points and start
                    // 2 check 2, 3, 0, 1, and the first matching layer wins.
                    int index = (start + i) % numPoints;
                    // If object has right layter, then pass the position.
                    if (points[index].gameObject.layer == AwarenessToLayer[(int)selected.Stimulus])
                    {
                        ref_eyeTarget = (Vector2)points[index].transform.position;
                        break;
                    }
                }
            }
            ref_expression = selected.GetResponse();
        }
    }

    internal bool ChooseExpressionExternal(Character parent, StimulusType stimulus, ref Vector2? ref_eyeTarget, ref ExpressionTrigger.ExpressionTriggerResponse ref_expression)
    {        
        // Null expression indicates no change.
        ref_expression = null;

        ExpressionTrigger t = null;
        if (m_externalTriggers.TryGetValue(stimulus, out t))
        {
            // Pachinko events look at the player when there is one, EXTERNAL_RANDOM leaves the
            // caller's target unchanged, and every other stimulus clears it.
            if(t.Stimulus == StimulusType.EXTERNAL_PACHINKO_EVENT || t.Stimulus == StimulusType.EXTERNAL_NOT_WON_IN_PACHINKO)
            {
                if (Game.Player.NotNull())
                {
                    ref_eyeTarget = Game.Player.Position;
                }
            }
            else if (t.Stimulus != StimulusType.EXTERNAL_RANDOM)
            {
                // No target.
                ref_eyeTarget = null;
            }
            
            if (t != null)
            {
                ref_expression = t.GetResponse();
            }
        }
        // False when there is no trigger for the stimulus or the trigger has no responses.
        return (ref_expression != null);
    }
    
    public float GetFixTime()
    {
        if (0 == eyeFixIntervalVar)
        {
            return eyeFixInterval;
        }
        else
        {
            // Example: base 1.1 and spread 0.4 give a value between 1.1 and 1.5.
            return UnityEngine.Random.Range(eyeFixInterval, (eyeFixInterval + eyeFixIntervalVar));
        }
    }
    
    internal float GetBlinkInterval()
    {
        if (0 == eyeBlinkIntervalVar)
        {
            return eyeBlinkInterval;
        }
        else
        {
            return UnityEngine.Random.Range(eyeBlinkInterval, (eyeBlinkInterval + eyeBlinkIntervalVar));
        }
    }

    internal float GetBlinkTime()
    {
        return eyeBlinkTime;
    }
    
    /// <summary>
    /// Searches the full serialized list, so look-at and external stimuli both count.
    /// </summary>
    internal bool HasStimulus(StimulusType stimulus)
    {
        for(int i = 0; i < m_triggers.Count; ++i)
        {
            if(m_triggers[i].Stimulus == stimulus)
            {
                return true;
            }
        }
        return false;
    }
    
    
    /// <summary>
    /// One stimulus together with its selector parameters and the responses it can give.
    /// </summary>
    [System.Serializable]
    public class ExpressionTrigger
    {
        [SerializeField]
        public RegrowthSelectionParams m_chance;
        
        public StimulusType Stimulus
        {
            get
            {
                return m_stimulus;
            }
        }

        public ExpressionTriggerResponse[] Responses
        {
            get
            {
                return m_responses;
            }
        }

        [SerializeField]
        private ExpressionTriggerResponse[] m_responses;
        
        /// <summary>
        /// A trigger left at its default reacts to EXTERNAL_CHEER.
        /// </summary>
        [SerializeField]
        private StimulusType m_stimulus = StimulusType.EXTERNAL_CHEER;

        internal ExpressionTriggerResponse GetResponse()
        {
            if(m_responses.NotNullOrEmpty())
            {
                // Integer Random.Range excludes the upper end, so each index from 0 to Length-1 is
                // equally likely.
                return m_responses[UnityEngine.Random.Range(0, m_responses.Length)];
            }
            else
            {
                return null;
            }
        }
        
        [System.Serializable]
        public class ExpressionTriggerResponse

        {
            [SerializeField]
            public ExpressionType m_response;
            [SerializeField]
            public string m_param;
        }
    }

    /// <summary>
    /// Init reads this list to fill both the look-at selector and the external dictionary.
    /// </summary>
    [Comment("what is our character most aware of. And how it responds")]
    [SerializeField]
    [ReorderableList]
    private List<ExpressionTrigger> m_triggers;

    [ReorderableList]
    [SerializeField]
    private List<CharacterTwitch> m_twitches;

    [NonSerialized]
    private RegrowthSelector<CharacterTwitch> m_twitchSelector = new RegrowthSelector<CharacterTwitch>();

    public CharacterTwitch GetTwitch()
    {
        // With no twitches, null is returned without updating the selector.
        if (m_twitchSelector.GetNumSelections() > 0)
        {
            m_twitchSelector.Update();
            return m_twitchSelector.SelectObject();
        }
        else
        {
            return null;
        }
    }
}
