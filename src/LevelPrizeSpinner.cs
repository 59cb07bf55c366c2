/*
 * A prize wheel of eight grab nodes orbiting a centre. It moves through IDLE, SPIN_UP via
 * StartSpin, SPINNING, and ATTACHED once the player grabs a node. FixedUpdate runs UpdateNodes,
 * which eases speed up, applies the grabbed node's pull and drag, and places the nodes around the
 * wheel. The grabbed node's index picks the prize from m_prizes, and GivePrize awards the coins
 * and freezes the wheel. The spinner loop's pitch and volume follow the speed.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

public class LevelPrizeSpinner : EntityTemplated<LevelPrizeSpinnerTemplate>
{
    /// <summary>
    /// Sets the size of the node and prize arrays and the angular spacing of 360/8 = 45 degrees.
    /// </summary>
    private const int NUM_NODES = 8;
    /// <summary>
    /// Seconds taken to ease the speed from 0 to m_speed.
    /// </summary>
    private const float SPIN_UP_TIME = 0.5f;
    /// <summary>
    /// Enum values index m_prizeSprites. COINS_MAX is an alias of the last coin prize, and
    /// GivePrize pays only values up to it, which leaves out NONE.
    /// </summary>
    public enum SpinnerPrizeTypes { COINS_50, COINS_75, COINS_100, COINS_125, COINS_250, COINS_MAX = COINS_250, NONE };
    public Transform CameraTarget { get { return m_cameraTarget; } }
    /// <summary>
    /// Target speed in degrees per second after spin-up; it also scales the sound pitch, the volume
    /// and the blur alpha.
    /// </summary>
    [SerializeField] private float m_speed = 180.0f;
    /// <summary>
    /// Distance of each node from the wheel centre.
    /// </summary>
    [SerializeField] private float m_radius = 3.0f;

    /// <summary>
    /// How strongly the grabbed node's horizontal side speeds the wheel up or slows it while
    /// attached.
    /// </summary>
    [SerializeField] private float m_playerForce = 10.0f;
    /// <summary>
    /// Proportional drag per second, applied after the linear drag.
    /// </summary>
    [SerializeField] private float m_dragCoefficient = 0.001f;
    /// <summary>
    /// Fixed speed loss per second while the grabbed node is away from the horizontal extremes.
    /// </summary>
    [SerializeField] private float m_dragLinear = 1.0f;
    [SerializeField] private string m_drumrollSound = "pachinkoRoll";
    [SerializeField] private string m_spinnerSound = "prizeWheelSpinLoop";
    /// <summary>
    /// Sprites are indexed by the integer value of each node's prize enum.
    /// </summary>
    [HeavyDutyInspector.Comment("5 coin , 10 coin , 15 coin,none", HeavyDutyInspector.CommentType.None)]
    [SerializeField] private Sprite[] m_prizeSprites;
    
    [SerializeField] private string m_nodeType;

    /// <summary>
    /// Not serialized; filled with spawned nodes in InitTemplate and cleared in OnDespawn.
    /// </summary>
    [System.NonSerialized] private GrabNode[] m_nodes = new GrabNode[NUM_NODES];

    [SerializeField] private Transform m_wheel;
    [SerializeField] private Transform m_cameraTarget;
    [SerializeField] private SpriteRenderer m_blur;

    private ParticleSystem m_coins;
    private PlaySoundResult m_drumrollLoop;
    private PlaySoundResult m_spinnerLoop;
    /// <summary>
    /// Angle in degrees of node 0; node l sits 45*l degrees further on.
    /// </summary>
    private float m_currentSpin = 0.0f;
    private float m_spinSpeed = 0.0f;
    /// <summary>
    /// Prize for each node index, matched one to one with m_nodes and the m_spriteRens entries.
    /// </summary>
    [System.NonSerialized] private SpinnerPrizeTypes[] m_prizes = new SpinnerPrizeTypes[NUM_NODES];
    [SerializeField] private List<SpriteRenderer> m_spriteRens;
    /// <summary>
    /// Once set, UpdateNodes returns at once and the wheel stays frozen.
    /// </summary>
    private bool m_prizeGiven = false;

    private SpinnerState m_state = new SpinnerState();
    

    /// <summary>
    /// Non-null after the player grabs a node; this stops entity movement in Update and stops
    /// further grab checks.
    /// </summary>
    private GrabNode m_playerNode;
    /// <summary>
    /// Stays -1 until a grab, so GetWonPrize returns NONE.
    /// </summary>
    private int m_selectedIndex = -1;

    /// <summary>
    /// Sign applied to every angle change, so +1 and -1 give opposite rotation.
    /// </summary>
    private float m_direction = 1.0f;

    public bool IsIdle { get { return m_state.State == State.IDLE; } }


    public enum State
    {
        IDLE,
        SPIN_UP,
        SPINNING,
        ATTACHED
    }

    public class SpinnerState : StateTimed
    {
        /// <summary>
        /// Exposes the base StateTimed's integer state as the State enum.
        /// </summary>
        public State State { get { return (State)m_state; } set { SetState((int)value); } }
    }


    //-------------------------------------------------------------------------
    private void Awake()
    {
    }

    

    //-------------------------------------------------------------------------
    public override bool InitTemplate()
    {
        for (int i = 0; i < NUM_NODES; i++)
        {
            // Each node spawns at the wheel centre and is parented to the spinner; UpdateNodes
            // moves it onto the circle.
            m_nodes[i] = Game.Entities.Spawn("grabNode", m_nodeType, m_wheel.position) as GrabNode;
            if (m_nodes[i])
            {
                m_nodes[i].Transform.SetParent(Transform);
            }
        }
        m_state.State = State.IDLE;

        // Uses Unity's global Random, not the seeded generator, so the start angle differs between
        // runs.
        m_currentSpin = Random.Range(0.0f, 180.0f);
        // Direction comes from the parity of the whole-degree part: 37.6 gives 37, odd, so +1,
        // while 42.1 gives -1.
        m_direction = (int)m_currentSpin % 2 > 0 ? 1.0f : -1.0f;
        m_prizeGiven = false;
        m_playerNode = null;
        // Places the nodes at the starting angle before any spin.
        UpdateNodes();
        m_spinSpeed = 0.0f;

        SetUpPrizes();

        gameObject.SetActive(true);

        Game.Level.OnPrizeSpinnerSpawn(this);
        Sound.Play(Template.m_soundSpawn);
        // The loop starts silent at half pitch; UpdateSpinnerSound raises both as speed builds.
        SetupSpinnerSound();

        return true;
    }

    //-------------------------------------------------------------------------
    private void SetupSpinnerSound()
    {
        // The null check keeps a second loop from starting while one is already held.
        if (m_spinnerLoop == null)
        {
            m_spinnerLoop = Sound.Play(m_spinnerSound);
            if (m_spinnerLoop != null)
            {
                m_spinnerLoop.ActingVariation.VarAudio.pitch = 0.5f;
                m_spinnerLoop.ActingVariation.VarAudio.volume = 0.0f;
            }
        }
    }

    //-------------------------------------------------------------------------
    private void SetUpPrizes()
    {
        // Clears any earlier selection so no prize counts until a grab.
        m_selectedIndex = -1;

        // Fixed layout: index i holds the prize of node i, with one 250 and one 125 slot and two
        // each of 50, 75 and 100.
        m_prizes[0] = SpinnerPrizeTypes.COINS_250;
        m_prizes[1] = SpinnerPrizeTypes.COINS_75;
        m_prizes[2] = SpinnerPrizeTypes.COINS_100;
        m_prizes[3] = SpinnerPrizeTypes.COINS_50;

        m_prizes[4] = SpinnerPrizeTypes.COINS_125;
        m_prizes[5] = SpinnerPrizeTypes.COINS_75;
        m_prizes[6] = SpinnerPrizeTypes.COINS_100;
        m_prizes[7] = SpinnerPrizeTypes.COINS_50;

        // Renderer i shows the sprite for prize i. Renderers past the prize array, or whose prize
        // has no sprite, are cleared. For example, with four sprites, COINS_250 (value 4) has
        // none.
        for (int i = 0; i < m_spriteRens.Count; i++)
        {
            if (m_spriteRens[i].NotNull() && i < m_prizes.Length && (int)m_prizes[i] < m_prizeSprites.Length)
            {
                m_spriteRens[i].sprite = m_prizeSprites[(int)m_prizes[i]];
            }
            else if (m_spriteRens[i].NotNull())
            {
                m_spriteRens[i].sprite = null;
            }
        }
    }

    //-------------------------------------------------------------------------
    private void FixedUpdate()
    {
        UpdateNodes();
    }

    //-------------------------------------------------------------------------
    private void Update()
    {
        // The spinner follows normal level movement only until a node is grabbed.
        UpdateLevelEntity(m_playerNode == null ? LevelEntity.MoveOption.NORMAL : LevelEntity.MoveOption.NONE);
        UpdateSpinnerSound();
    }

    //-------------------------------------------------------------------------
    private void UpdateSpinnerSound()
    {
        if (m_spinnerLoop != null)
        {
            // Pitch runs from 1 at rest to 2.2 at m_speed, and volume is capped at 0.5. At a
            // quarter of m_speed this gives pitch 1.3 and volume 0.25.
            m_spinnerLoop.ActingVariation.VarAudio.pitch = 1.0f + (Mathf.Abs(m_spinSpeed) * 1.2f / m_speed);
            m_spinnerLoop.ActingVariation.AdjustVolume(Mathf.Min(0.5f, Mathf.Abs(m_spinSpeed) / m_speed));
        }
    }

    //-------------------------------------------------------------------------
    public SpinnerPrizeTypes GetWonPrize()
    {
        // Only valid after PlayerAttached has set the index.
        if (m_selectedIndex >= 0)
        {
            return m_prizes[m_selectedIndex];
        }
        return SpinnerPrizeTypes.NONE;
    }

    //-------------------------------------------------------------------------
    private void UpdateNodes()
    {
        // After the prize, even the node positions stop updating.
        if (m_prizeGiven)
        {
            return;
        }

        m_state.Update();

        if (m_state.State == State.SPIN_UP)
        {
            // Past SPIN_UP_TIME the state becomes SPINNING and keeps the last eased speed, which
            // then stays constant.
            if (m_state.IsFinished(SPIN_UP_TIME))
            {
                m_state.State = State.SPINNING;
            }
            else
            {
                // Eases the speed from 0 to m_speed using the fraction of the spin-up time
                // elapsed.
                m_spinSpeed = LeanTween.EvaluateTween(LeanTweenType.easeInOutSine, 0.0f, m_speed, m_state.GetTimeScaled(SPIN_UP_TIME));
            }
        }
        else if (m_state.State == State.ATTACHED)
        {
            if (m_playerNode)
            {
                GrabNode node = m_playerNode;

                // Unit vector from the wheel centre to the grabbed node; its dot with (-1,0) is 1
                // when the node is directly left and -1 when directly right.
                Vector2 toNode = (node.Transform.position - m_wheel.position);
                toNode = toNode.normalized;
                Vector2 dir = new Vector2(-1.0f, 0.0f);
                float dot = dir.Dot(toNode);

                // The node on the left adds speed and the node on the right removes it, scaled by
                // the force, the direction and the frame time.
                m_spinSpeed += m_playerForce * dot * m_direction * Time.deltaTime;

                // Keeps the speed after the push so the drag below can only lower it.
                float maxSpeed = m_spinSpeed;

                // Drag applies only when the node is more than about 37 degrees from the
                // horizontal axis, since |dot| < 0.8.
                if (ExtensionsFloat.Abs(dot) < 0.8f)
                {
                    // Snaps to zero instead of subtracting past it, which would flip the sign.
                    if (Mathf.Abs(m_spinSpeed) < m_dragLinear * Time.deltaTime)
                    {
                        m_spinSpeed = 0.0f;
                    }
                    else
                    {
                        m_spinSpeed -= ExtensionsFloat.Sign(m_spinSpeed) * m_dragLinear * Time.deltaTime;

                        // The proportional drag is capped at the current speed, so it can bring
                        // the speed to zero but never reverse it.
                        float drag = (Mathf.Abs(m_spinSpeed) * m_dragCoefficient * Time.deltaTime);
                        drag = drag.ClampToCeiling(Mathf.Abs(m_spinSpeed));
                        m_spinSpeed -= ExtensionsFloat.Sign(m_spinSpeed) * drag;

                    }
                }

                if (Mathf.Abs(m_spinSpeed) > Mathf.Abs(maxSpeed))
                {
                    m_spinSpeed = maxSpeed;
                }
            }            
        }

        // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so the rotation rate
        // does not depend on frame rate.
        m_currentSpin += m_spinSpeed * m_direction * Time.deltaTime;

        float angleSep = 360.0f / NUM_NODES;
        for (int l = 0; l < NUM_NODES; ++l)
        {
            float angle = m_currentSpin + l * angleSep;
            // Node l is placed at angle m_currentSpin + 45*l on the circle of m_radius around the
            // wheel.
            m_nodes[l].Transform.position = m_wheel.position.ToVector2() + (angle.DegreesToVector() * m_radius);

            // Only the first node found held by the player triggers an attach, because
            // m_playerNode is set inside.
            if (m_playerNode == null && Game.Player.NotNull() && m_nodes[l].Grabber == Game.Player)
            {
                //node attached to player!
                PlayerAttached(l);
            }
        }
        // The wheel sprite turns by the same angle as node 0.
        m_wheel.SetAbsoluteRotZ(m_currentSpin);
        // Alpha is 1.5*speed/m_speed - 0.3: 0 at 20% speed and 1.2 at full speed, so the blur is
        // invisible on a slow wheel.
        m_blur.color = new Color(1f, 1f, 1f, (m_spinSpeed * 1.5f / m_speed) - 0.3f);
    }

    //-------------------------------------------------------------------------
    public void StartDrumroll()
    {
        // The handle is kept so the roll can be stopped on a grab or on despawn.
        m_drumrollLoop = Sound.Play(m_drumrollSound);
        Sound.Play(Template.m_soundBeginMode);
    }

    //-------------------------------------------------------------------------
    private void PlayerAttached(int i)
    {
        // Stops the drumroll as soon as a node is grabbed.
        if (m_drumrollLoop != null && m_drumrollLoop.ActingVariation != null)
        {
            m_drumrollLoop.ActingVariation.Stop();
        }
        m_drumrollLoop = null;

        Sound.Play(Template.m_soundHitNode);

        m_playerNode = m_nodes[i];
        // This index decides the prize GivePrize pays out.
        m_selectedIndex = i;

        // Every other node is used so that only the grabbed one remains.
        RetractNonAttached();

        m_state.State = State.ATTACHED;
        Game.UI.Title.PrizeWheelArrows.StopFlashing();
    }

    //-------------------------------------------------------------------------
    public void GivePrize()
    {
        // NONE, with no node selected, pays no coins; the sound, the death-counter reset, the loop
        // stop and the freeze still happen.
        if ((int)GetWonPrize() <= (int)SpinnerPrizeTypes.COINS_MAX)
        {
            Game.Inventory.AddSessionCoins(GetPrizeCoinsAmount());

            m_coins = Game.Entities.SpawnParticle("luckySlingCoins", Transform.position).GetComponent<ParticleSystem>();
            // The coin particles run one second per 100 coins: 250 coins stop after 2.5 seconds.
            LeanTween.delayedCall(GetPrizeCoinsAmount() / 100.0f, StopCoins);
        }
        Sound.Play(Template.m_soundGivePrize);
        Game.Session.ResetDeathsSinceReward();

        if (m_spinnerLoop != null)
        {
            m_spinnerLoop.ActingVariation.Stop();
        }

        m_spinnerLoop = null;
        // Freezes UpdateNodes from the next physics step on.
        m_prizeGiven = true;
    }

    //-------------------------------------------------------------------------
    private void StopCoins()
    {
        m_coins.Stop();
        m_coins = null;
    }

    //-------------------------------------------------------------------------
    public override void OnDespawn()
    {
        for (int i = 0; i < NUM_NODES; i++)
        {
            // The spinner spawned these nodes, so it despawns them with itself.
            if (m_nodes[i].NotNullOrDespawned()) m_nodes[i].Despawn();
            m_nodes[i] = null;
        }

        Game.Level.OnPrizeSpinnerDespawn(this);

        if (m_spinnerLoop != null)
        {
            m_spinnerLoop.ActingVariation.Stop();
            m_spinnerLoop = null;
        }

        if (m_drumrollLoop != null)
        {
            m_drumrollLoop.ActingVariation.Stop();
            m_drumrollLoop = null;
        }
    }

    //-------------------------------------------------------------------------
    internal int GetPrizeCoinsAmount()
    {
        // Converts the selected prize into a coin count; NONE gives 0.
        switch (GetWonPrize())
        {
            case SpinnerPrizeTypes.COINS_50:
                return 50;
            case SpinnerPrizeTypes.COINS_75:
                return 75;
            case SpinnerPrizeTypes.COINS_100:
                return 100;
            case SpinnerPrizeTypes.COINS_125:
                return 125;
            case SpinnerPrizeTypes.COINS_250:
                return 250;
            default:
                return 0;
        }
    }

    //-------------------------------------------------------------------------
    internal void RetractAll()
    {
        // Unlike RetractNonAttached, this also uses the grabbed node.
        for (int i = 0; i < NUM_NODES; i++)
        {
            if (m_nodes[i].NotNullOrDespawned())
            {
                m_nodes[i].UseNode();
            }
        }
    }

    //-------------------------------------------------------------------------
    internal void RetractNonAttached()
    {
        for (int i = 0; i < NUM_NODES; i++)
        {
            // Skips the grabbed node so the player keeps holding it.
            if (i != m_selectedIndex)
            {
                m_nodes[i].UseNode();
            }
        }
    }

    //-------------------------------------------------------------------------
    internal void StartSpin()
    {
        // Only starts from IDLE; calls in any other state are ignored and do not reset the speed.
        if (m_state.State == State.IDLE)
        {
            m_state.State = State.SPIN_UP;
            m_spinSpeed = 0.0f;
        }
    }
}
