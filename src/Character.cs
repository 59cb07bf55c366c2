/*
 * Drives a swinging character that latches onto grab nodes, is dragged away from its node by the
 * pointer, and is flung back past the node on release like a slingshot. OnGrabber and
 * OnGrabberRelease store the drag point and arm a jump; FixedUpdate then runs UpdatePlayer, which
 * integrates a spring toward the node or the drag point, performs any armed jump through DoJump
 * and writes the result back as rigidbody velocity. Trigger and collision callbacks attach to
 * nodes, record contact normals for squash deaths and send every death through Die, which picks
 * respawn, scoring or despawn by session mode. OnAllocate must run before InitTemplate, which
 * caches nothing itself and ends by resetting state through InitPlayer.
 */
using Rand = UnityEngine.Random;
using UnityEngine;
using System;

public class Character : EntityTemplated<CharacterTemplate>
{
    /// <summary>
    /// Multiplied by the physics template's gravity factor in InitTemplate to give m_gravity, the
    /// gravity scale used while swinging or falling.
    /// </summary>
    private const float BASE_GRAVITY    = 7f;
    private const float BASE_DRAG_CONNECTED  = 0.9f;
    private const float BASE_DRAG_GRABBIN    = 0.5f;
    /// <summary>
    /// Seconds after a detach during which OnTriggerEnter2D ignores the node just left, so the
    /// character cannot relatch to it straight away.
    /// </summary>
    private const float REGRAB_TIME     = 0.1f;
    /// <summary>
    /// Replaces the template's collision radius on a circle collider whenever the session is in
    /// pachinko mode.
    /// </summary>
    private const float PACHINKO_COLLISION_RADIUS = 0.8f;
    // visual effect constants
    private const float NUDGE_DETECT_TIME           = 3f;
    /// <summary>
    /// Compared against squared speed, so the player counts as stuck below about 6.3 units per
    /// second.
    /// </summary>
    private const float NUDGE_DETECT_THRESHOLD      = 40f;
    private const float NUDGE_FORCE                 = 16f;
    /// <summary>
    /// Compared in IsAllowedToVocalise against the time since the last touch.
    /// </summary>
    private const float TIME_TILL_QUIET_TIME        = 60f;       // how long until we shun our characters
    private const float STRETCH_CONSTANT_FLIGHT     = 0.05f;    // scale for how much the character stretches and squashes in flight
    private const float STRETCH_CONSTANT_GRABBED    = 0.1f;   // scale for how much the character stretches when grabbed
    private const float CHARACTER_PEAK_SPEED        = 40f;      // what is considered max speed for a character in flight

    /// <summary>
    /// Only NORMAL is interactive; FLOAT turns gravity off and drifts around m_startPos, and
    /// SILLOUETTE swaps to the silhouette material and hides the persistent particle.
    /// </summary>
    public enum SpecialModeType
    {
        NORMAL,
        FLOAT,
        SILLOUETTE,
    }
    
    /// <summary>
    /// Input side is a pull distance, output a launch speed: InputLower is the minimum drag that
    /// counts as a jump, InputUpper caps the pull in LimitPullDistance, and the output scales the
    /// jump in GetJumpVector.
    /// </summary>
    [SerializeField]
    RangeNormaliser m_jumpMapping;

    /// <summary>
    /// Used instead of m_jumpMapping for the launch speed only while the session is in pachinko
    /// mode.
    /// </summary>
    [SerializeField]
    RangeNormaliser m_jumpMappingPachinko;

    /// <summary>
    /// Counted down by frame time in UpdatePlayer and restarted at REGRAB_TIME by DetachFromNode.
    /// </summary>
    float m_regrabTimer;
    int m_lastGrabbedNodeId;
    /// <summary>
    /// Kept after detaching so Die can send the character back up to it in prize wheel and
    /// character select modes.
    /// </summary>
    GrabNode m_lastGrabbedNode;

    public bool     IsPlayer        { get { return this == Game.Player; } }
    /// <summary>
    /// True while a drag accepted by OnGrabber is in progress.
    /// </summary>
    public bool     IsGrabbed       { get { return m_validClick; } }   //when pulled away from a node
    public bool     HasGotPastStart { get { return m_hasGotPastStart; } }
    
    /// <summary>
    /// Enabling moves every child onto the PrizeRender layer and hides the shadow; disabling
    /// restores the Player layer.
    /// </summary>
    public void SetRenderMode( bool enable )
    {
        if( enable )
        {
            transform.SetLayerOnAllChildren( LayerMask.NameToLayer( "PrizeRender" ) );
            m_shadow.gameObject.SetActive( !enable );
        }
        else
        {
            transform.SetLayerOnAllChildren( LayerMask.NameToLayer( "Player" ) );
            // Put back on its own layer after the blanket change above, so the grab handle does
            // not stay on the Player layer.
            m_grabber.gameObject.layer = LayerMask.NameToLayer("GrabHandle");
            m_shadow.gameObject.SetActive( !enable );
        }
        
    }

    Rigidbody2D         m_rigidbody;
    /// <summary>
    /// Anchor that FLOAT mode drifts back to; set by InitPlayer, InitSessionPlayer and on entering
    /// FLOAT.
    /// </summary>
    Vector2             m_startPos                  = new Vector2( 0f, -1f );

    float               m_gravity                   = BASE_GRAVITY;
    float               m_dragConnected             = BASE_DRAG_CONNECTED;
    float               m_dragGrabbing              = BASE_DRAG_GRABBIN;
    /// <summary>
    /// Drag points are clamped to x in [-3.75, 3.75] in OnGrabber.
    /// </summary>
    float               m_bounds                    = 3.75f;     // horizontal screen bounds to bounce off

    /// <summary>
    /// m_trueClickPos is the raw pointer position; m_boundedClickPos is the clamped copy that
    /// UpdatePlayer pulls the character toward.
    /// </summary>
    Vector3             m_trueClickPos;
    Vector2             m_boundedClickPos;
    /// <summary>
    /// Last step's velocity, kept so UpdatePlayer can spot the apex where vertical velocity turns
    /// from rising to falling.
    /// </summary>
    Vector2             m_velocityPrev              = Vector2.zero;

    GrabNode            m_node;
    /// <summary>
    /// Set by OnCollisionEnter2D and consumed, then cleared, by AddImpactSquash in the next
    /// UpdatePlayer.
    /// </summary>
    Collision2D         m_lastCollision;
    /// <summary>
    /// m_jumping is armed by a long enough release and carried out in the next UpdatePlayer;
    /// m_forceJumping does the same from ForceJumpUp and also stops a no-longer-grabbable node from
    /// dropping the character first.
    /// </summary>
    bool                m_validClick;
    bool                m_jumping;
    /// <summary>
    /// Copied from m_validClick at each UpdatePlayer, so it lags the drag state by at most one
    /// physics step.
    /// </summary>
    bool                m_touching;
    bool                m_forceJumping;
    /// <summary>
    /// Becomes true on attaching to any node whose template is not tplStart; Die uses it to decide
    /// between respawning and ending the run.
    /// </summary>
    bool                m_hasGotPastStart;
    float               m_dislogeNudgeTimer;
    /// <summary>
    /// After a detach, the node's last position and the smallest squared distance to it seen so
    /// far, used by SetupArms to retract the arms.
    /// </summary>
    Vector2?            m_lastGrabbedNodePos;
    float               m_lastGrabbedDistanceToNodeSqr;

    [SerializeField]
    SquashAndStretch    m_playerScaler;

    [SerializeField]
    private Transform m_bodySprite;

    [SerializeField]
    private SpriteRenderer m_leftArmSprite;

    [SerializeField]
    private SpriteRenderer m_rightArmSprite;

    [SerializeField]
    private GrabHandle m_grabber;
    public bool Touching
    {
        get { return m_touching; }
        set { m_touching = value; }
    }
    /// <summary>
    /// Used for ordinary nodes; the non-player radius is used on character select nodes.
    /// </summary>
    [SerializeField]
    private float m_grabberRadiusPlayer = 3.22f;

    [SerializeField]
    private float m_grabberRadiusNonPlayer = 1.4f;

    [SerializeField]
    private SpriteRenderer m_shadow;

    [SerializeField]
    private Limb[] m_limbs;

    [SerializeField]
    private CharacterFace      m_face;
    public CharacterDisposition DefaultDisposition { get { return m_defaultDisposition; } }

    [HeavyDutyInspector.Comment("Used if none specified in Template", HeavyDutyInspector.CommentType.None)]
    [SerializeField]
    private CharacterDisposition      m_defaultDisposition;

    /// <summary>
    /// Applied to the rigidbody each physics step while attached and passed to the face for its
    /// expressions.
    /// </summary>
    CharacterTwitchControl      m_twitchControl     = new CharacterTwitchControl();

    [SerializeField]
    private CharacterPhysicsTemplate m_defaultPhysics;

    /// <summary>
    /// The template's physics when it has one, otherwise m_defaultPhysics; chosen in InitTemplate.
    /// </summary>
    CharacterPhysicsTemplate m_currentPhysics;

    EntityParticle m_particlePersistent;

    Collider2D  m_collision;

    /// <summary>
    /// Contact normals recorded by OnCollisionStay2D during the current physics step and cleared at
    /// the start of each FixedUpdate; a squasher normal also blocks new drags in OnGrabber.
    /// </summary>
    Vector2?    m_squasherPushVector = null;
    Vector2?    m_nonSquasherPushVector = null;
    public Vector2 Velocity { get { return m_rigidbody.velocity; } }

    /// <summary>
    /// Makes IsOnScreen report true so the face keeps updating off camera; nothing in this class
    /// clears it.
    /// </summary>
    bool        m_forceOnScreen;
    public void SetForceOnScreen() { m_forceOnScreen = true; }

    /// <summary>
    /// While detached, UpdatePlayer steers horizontal motion toward this point's x; AttachToNode
    /// clears it.
    /// </summary>
    Vector2?    m_fallTarget;
    public void SetFallTarget( Vector2? pos )
    {
        m_fallTarget = pos;
    }

    public void SetVelocity( Vector2 vel )
    {
        m_rigidbody.velocity = vel;
    }
    /// <summary>
    /// Setting the mode reapplies material, sorting layer, collision, grab handle, inertia and
    /// gravity, so it needs m_currentPhysics and the cached components in place.
    /// </summary>
    public SpecialModeType SpecialMode
    {
        get
        {
            return m_specialMode;
        }
        set
        {
            m_specialMode = value;

            Material mat = Game.Instance.SpriteMaterial;

            string playerSortingLayer = "Player";

            // Entering FLOAT drops the node without using it, stops the body and makes the current
            // position the drift anchor.
            if( m_specialMode == SpecialModeType.FLOAT )
            {
                ForceDetach( false );
                m_rigidbody.velocity = Vector2.zero;
                m_startPos           = m_transform.position;
            }
            else if( m_specialMode == SpecialModeType.SILLOUETTE )
            {
                mat = Game.Instance.SpriteMaterialSilouette;
                playerSortingLayer = "PlayerShadow";

                if( m_particlePersistent.NotNullOrDespawned() )
                {
                    m_particlePersistent.gameObject.SetActive( false );
                }
            }
            else
            {
                if( m_particlePersistent.NotNullOrDespawned() )
                {
                    m_particlePersistent.gameObject.SetActive( true );
                }
            }
                
            m_transform.SetMaterialOnAllSpriteRenderers( mat );
            m_transform.SetSortingLayerOnAllSpriteRenderers( playerSortingLayer );

            bool floatMode = (m_specialMode == SpecialModeType.FLOAT);

            // The shadow keeps the normal sprite material whatever was applied to the other
            // renderers above.
            m_shadow.material           = Game.Instance.SpriteMaterial;
            bool interactive            = IsInteractive();
            // Collider and grab handle are only live in NORMAL, so FLOAT and SILLOUETTE characters
            // cannot be hit or dragged.
            m_collision.enabled         = interactive;
            m_grabber.SetActive( interactive );
            m_rigidbody.inertia         = m_currentPhysics.m_inertia;
            m_rigidbody.gravityScale    = floatMode ? 0 : m_gravity;
        }
    }
    SpecialModeType     m_specialMode;

    public bool IsInteractive()
    {
        return ( m_specialMode == SpecialModeType.NORMAL );
    }

    int                 m_attachedFrames;

    public GrabNode Node        { get { return m_node; } }
    /// <summary>
    /// Uses the despawn check, so a node that has despawned counts as not attached even while
    /// m_node still refers to it.
    /// </summary>
    public bool     IsAttached  { get { return m_node.NotNullOrDespawned(); } }

    private void SetShader( Shader shader )
    {
    }

    /// <summary>
    /// Caches the rigidbody and collider that nearly every other method relies on.
    /// </summary>
    public override void OnAllocate()
    {
        m_rigidbody         = base.GetComponent<Rigidbody2D>();
        m_collision         = base.GetComponent<Collider2D>();
        m_defaultDisposition.Init();
        m_face.Init();
    }

    /// <summary>
    /// Chooses physics, then scales the base constants by it; for example a template gravity of 1.5
    /// gives a gravity scale of 7 × 1.5 = 10.5, and a connected drag factor of 1 leaves the
    /// per-step velocity multiplier at 0.9.
    /// </summary>
    public override bool InitTemplate()
    {
        m_currentPhysics = m_defaultPhysics;
        SetRenderMode(false);
        if (Template.Physics.NotNull())
        {
            m_currentPhysics = Template.Physics;
        }
        
        // Falls back to the default physics material when the chosen physics has none.
        if (m_currentPhysics.m_physicsMat != null)
        {
            m_collision.sharedMaterial = m_currentPhysics.m_physicsMat;
        }
        else
        {
            m_collision.sharedMaterial = m_defaultPhysics.m_physicsMat;
        }
        CircleCollider2D circleCollider = m_collision as CircleCollider2D;
        if (circleCollider)
        {
            circleCollider.radius = Game.Session.PachinkoMode ? PACHINKO_COLLISION_RADIUS : Template.m_collisionRadius;
        }
        m_gravity           = BASE_GRAVITY * m_currentPhysics.m_gravity;
        m_dragConnected     = BASE_DRAG_CONNECTED * m_currentPhysics.m_dragConnected;
        m_dragGrabbing      = BASE_DRAG_GRABBIN * m_currentPhysics.m_dragGrabbing;
        m_rigidbody.mass    = m_currentPhysics.m_mass;

        Template.Body.ApplyTo(m_bodySprite, true);

        m_rightArmSprite.sprite = Template.m_spriteGrabbingArmRight;
        m_rightArmSprite.sortingOrder = -1;
        m_leftArmSprite.sprite = Template.m_spriteGrabbingArmLeft;
        m_leftArmSprite.sortingOrder = -1;

        // The first NumLimbs limb slots take the template's limbs; the rest are initialised with
        // null. Limbs whose template sits under an object named "face" are parented and jointed to
        // the face body, all others to the main rigidbody.
        for (int i = 0; i < m_limbs.Length; i++)
        {
            if (i < Template.NumLimbs)
            {
                var template = Template.GetLimb(i);
                if (template.transform.parent.name == "face")
                {
                    m_limbs[i].transform.SetParent(m_face.transform);
                    m_limbs[i].Joint.connectedBody = m_face.FaceBody;
                }
                else
                {
                    m_limbs[i].transform.SetParent(m_bodySprite.parent);
                    m_limbs[i].Joint.connectedBody = m_rigidbody;
                }
                m_limbs[i].InitTemplate( template, Template );
            }
            else
            {
                m_limbs[i].InitTemplate( null, Template);
            }
        }
        m_face.InitTemplate(Template, this);
        m_shadow.color = Template.m_shadowColour;
        m_shadow.transform.SetLocalScale(Template.m_shadowScale);
        // The persistent particle is created here and despawned in OnDespawn.
        CreatePersistentParticle();
        InitPlayer();
        return true;
    }

    void CreatePersistentParticle()
    {
        // Nothing is spawned when the template names no particle.
        if( Template.m_particlePersistent.NotNullOrEmpty() )
        {
            m_particlePersistent = Game.Entities.SpawnParticle( Template.m_particlePersistent, Transform.position, null ) as EntityParticle;
            if( m_particlePersistent.NotNull() )
            {
                //If the persistent particle does not loop, destroy it.
                if (m_particlePersistent.Particle.NotNull() && !m_particlePersistent.Particle.loop)
                {
                    Debug.LogError("Character particle " + Template.m_particlePersistent + " on " + Template.Id + "doesnt loop.");
                    // A non-looping particle is despawned straight away rather than being parented
                    // to the character.
                    m_particlePersistent.Despawn();
                    m_particlePersistent = null;
                }
                else
                {
                    // Parented so it follows the character while it lives.
                    m_particlePersistent.Transform.SetParent(Transform);
                }
            }
        }
    }

    /// <summary>
    /// Returns the character to a detached, interactive, motionless state; setting SpecialMode
    /// first re-enables collision before DetachFromNode and InitSessionCommon clear node and drag
    /// state.
    /// </summary>
    public void InitPlayer()
    {
        SpecialMode      = SpecialModeType.NORMAL;
        m_lastGrabbedNode= null;
        m_forceJumping = false;
        m_regrabTimer    = 0;
        m_startPos       = Transform.position;
        DetachFromNode();
        InitSessionCommon();
    }

    /// <summary>
    /// Accepts or refuses a drag at the given world point and, when accepted, stores both the raw
    /// and the bounded drag point for UpdatePlayer. Refusal clears m_validClick and happens when
    /// the node is not grabbable, when a squasher is pushing, or on a character select node while a
    /// player exists or any character is not yet attached.
    /// </summary>
    public void OnGrabber( Vector2 mousePosWorld )
    {
        // only output error message if they have clicked directly on us
        // this means that the click originated on a/the grab handle
        if (IsAttached)
        {
            Vector2 nodepos = m_node.Position;
            if( !m_node.IsGrabbable() )
            {
                m_validClick = false;
                return;
            }
            if (m_node.Template.Id == "tplCharSelect")
            {
                if (Game.Player.NotNullOrDespawned())
                {
                    m_validClick = false;
                    return;
                }
                System.Collections.Generic.List<EntityBase>.Enumerator enumerator;
                if (Game.Entities.GetActiveEntities("character", out enumerator))
                {
                    while (enumerator.MoveNext())
                    {
                        Character c = enumerator.Current as Character;
                        if (!c.IsAttached)
                        {
                            m_validClick = false;
                            return;
                        }
                    }
                }
                
            }
            // Outside play in normal or prize wheel mode, the first accepted drag fades the title
            // out.
            if (!Game.Session.Playing)
            {
                if (Game.Session.NormalMode || Game.Session.PrizeWheelMode)
                {
                    if (!m_validClick)
                    {
                        Game.UI.FadeOutTitle();
                    }
                }
            }
            
            if( m_squasherPushVector != null )
            {
                //squasher is currently pushing player!
                m_validClick = false;
                return;
            }

            // Only the first frame of a drag changes sorting, so the dragged character draws in
            // front.
            if( !m_validClick )
            {
                // mouse down
                m_transform.SetSortingLayerOnAllSpriteRenderers( "PlayerPrimary" );
            }

            m_validClick        = true;
            m_trueClickPos      = mousePosWorld;
            m_boundedClickPos   = m_trueClickPos;
            
            // Clamp it to stop the click going past m_Bounds
            if( m_boundedClickPos.x < -m_bounds )
            {
                // Move the bounded click towards the position of the click so it os on the boundary.
                float ratio = -( ( -m_bounds ) - nodepos.x ) / ( m_boundedClickPos.x - nodepos.x );
                // Slides the point along the line from node to click until it meets the boundary:
                // with bounds 3.75, node at (0, 0) and click at (-7.5, -4), ratio is -0.5 and y
                // becomes -2, so after the x clamp below the point is (-3.75, -2).
                m_boundedClickPos.y = nodepos.y - ( ( m_boundedClickPos.y - nodepos.y ) * ratio );
            }
            else if( m_boundedClickPos.x > m_bounds )
            {
                // Move the bounded click towards the position of the click so it os on the boundary.
                float ratio = -( ( m_bounds ) - nodepos.x ) / ( m_boundedClickPos.x - nodepos.x );
                m_boundedClickPos.y = nodepos.y - ( ( m_boundedClickPos.y - nodepos.y ) * ratio );
            }

            m_boundedClickPos.x = Mathf.Clamp( m_boundedClickPos.x, -m_bounds, m_bounds );
            // In pachinko the drag point may rise at most 0.6 above the node, and x is held
            // between two limits that grow with vertical distance from a point 1.2 above the node,
            // taken from the 260 and 280 degree directions; the limits depend on y only.
            if( Game.Session.PachinkoMode && m_node.NotNull() )
            {
                //YUCK
                float constraintHeight = m_node.transform.position.y + 0.6f;
                if( m_boundedClickPos.y > constraintHeight )
                {
                    m_boundedClickPos.y = constraintHeight;
                }

                float constraintHeightX = m_node.transform.position.y + 1.2f;
                Vector2 constraint = 260f.DegreesToVector();
                float maxXDiff = ExtensionsFloat.Abs( m_boundedClickPos.y - constraintHeightX ) * ( constraint.x / ExtensionsFloat.Abs( constraint.y ) );
                if( m_boundedClickPos.x < maxXDiff )
                {
                    m_boundedClickPos.x = maxXDiff;
                }

                Vector2 constraint2 = 280f.DegreesToVector();
                float maxXDiff2     = ExtensionsFloat.Abs( m_boundedClickPos.y - constraintHeightX ) * ( constraint2.x / ExtensionsFloat.Abs( constraint2.y ) );
                if (m_boundedClickPos.x > maxXDiff2)
                {
                    m_boundedClickPos.x = maxXDiff2;
                }
            }
            else if( Game.Session.CharSelectMode && m_node.NotNull() )
            {
                //YUCK
                float constraintHeight = m_node.transform.position.y + 0.6f;
                if( m_boundedClickPos.y > constraintHeight )
                {
                    m_boundedClickPos.y = constraintHeight;
                }
            }
        }
        
    }

    /// <summary>
    /// Arms a jump when a valid drag ends farther than InputLower from the node, measured to the
    /// click, or to the character itself in pachinko; UpdatePlayer carries the jump out on the next
    /// step.
    /// </summary>
    public void OnGrabberRelease()
    {
        if( m_node.NotNullOrDespawned() )
        {
            Vector2 click = Game.Session.PachinkoMode ? m_transform.position : m_trueClickPos;
            float dist = Vector2.Distance( m_node.Transform.position, click );

            if( m_validClick && dist > m_jumpMapping.InputLower )
            {
                m_jumping = true;
            }
        }
        // mouse up
        if (!Game.Session.Playing)
        {
            // In menu modes a release that does not jump brings the UI buttons back.
            if (Game.Session.NormalMode || Game.Session.PrizeWheelMode)
            {
                if (!m_jumping)
                {
                    Game.UI.ActivateButtons();
                }
            }
        }
        m_validClick    = false;
    }

    /// <summary>
    /// Clearing the push vectors before the physics step means OnCollisionStay2D compares only
    /// contacts from the same step.
    /// </summary>
    public void FixedUpdate()
    {
        m_squasherPushVector    = null;
        m_nonSquasherPushVector = null;

        if( IsAttached )
        {
            m_twitchControl.ApplyTwitch( m_rigidbody );
        }

        UpdatePlayer();
    }

    void Update()
    {
        // Debug fly mode flies toward the last click at 200 units per second while the button is
        // held and suppresses the stuck nudge.
        if( Game.Debug.NotNull() && Game.Debug.m_fly )
        {
            if( Input.GetMouseButton( 0 ) )
            {
                m_rigidbody.velocity = ( m_trueClickPos - Transform.position ).normalized * 200f;
            }
            else
            {
                m_rigidbody.velocity = Vector2.zero;
            }
            m_dislogeNudgeTimer = 0f;
        }

        SetupArms();

        if( m_face.NotNull() && m_specialMode != SpecialModeType.SILLOUETTE && (IsPlayer || IsOnScreen()) )
        {
            m_face.UpdateFace( m_twitchControl );
        }

        // If the player rests unattached and nearly still for over 3 seconds it is kicked free: at
        // x = 2 the impulse is (-8, 16), up and toward the centre.
        if( IsPlayer && Game.Session.NormalMode && !IsAttached )
        {
            if( m_rigidbody.velocity.sqrMagnitude < NUDGE_DETECT_THRESHOLD )
            {
                m_dislogeNudgeTimer += Time.deltaTime;

                if( m_dislogeNudgeTimer > NUDGE_DETECT_TIME )
                {
                    m_rigidbody.AddForce( new Vector2( NUDGE_FORCE * ExtensionsFloat.Sign( Transform.position.x ) * -0.5f, NUDGE_FORCE ), ForceMode2D.Impulse );
                    m_dislogeNudgeTimer = 0f;
                }
            }
            else
            {
                m_dislogeNudgeTimer = 0f;
            }
        }

        Game.Session.Score.SetHeight( transform.position.y );
    }

    bool IsOnScreen()
    {
        // Negative padding is passed to the camera bounds test.
        return m_forceOnScreen || Game.Camera.InBoundsPadded2D( Position, -1f );
    }

    public bool IsAllowedToVocalise()
    {
        // Needs a node reference, a node template that allows vocalising and a touch within the
        // last 60 seconds.
        return m_node.NotNull() && !m_node.Template.m_preventCharacterFromVocalising && Game.Instance.TimeSinceLastTouch < TIME_TILL_QUIET_TIME;
    }
    public void ForceKill( bool effects )
    {
        Die( effects );
    }
    
    /// <summary>
    /// Hand-integrates one step: builds a velocity and acceleration, moves a copy of the position,
    /// limits the pull, then sets rigidbody velocity to the displacement divided by the step so the
    /// physics engine lands the body on that position.
    /// </summary>
    public void UpdatePlayer()
    {
        bool            validClick = true;

        if( m_regrabTimer > 0 ) m_regrabTimer -= Time.deltaTime;

        Vector2 charAccel       = Vector2.zero;
        Vector2 charPos         = m_rigidbody.transform.position;
        Vector2 charVelocity    = m_rigidbody.velocity;

        // Uses last step's drag state; while dragging an attached character, motion starts from
        // rest each step and comes only from the acceleration below.
        if( m_touching && IsAttached && ( Game.Debug.IsNull() || !Game.Debug.m_fly ) )
        {
            charVelocity = Vector2.zero;
        }

        m_touching = m_validClick == validClick;

        if( IsAttached )
        {
            Vector2 nodePos = m_node.Position;
            Vector2 dist = nodePos - charPos;

            // A node that stops being grabbable drops the character unless a forced jump is
            // pending.
            if( !m_node.Grabbable && !m_forceJumping )
            {
                Game.Session.OnNodeDetach( this );
                DetachFromNode();
            }
            else
            {
                nodePos = m_node.Transform.position;

                if( m_jumping || m_forceJumping )
                {
                    // The jump's velocity replaces the character's velocity for this step; DoJump
                    // also detaches from detachable nodes.
                    charVelocity = DoJump( m_forceJumping );
                }
                else if( IsAttached )
                {
                    // Spring toward the node with stiffness 40, plus torque to turn the
                    // character's feet... toward the node via the shortest arc scaled by 60.
                    charAccel = dist * 40f;
                    float    angTarget  = ( nodePos - charPos ).ToDegrees() - 90f;
                    float    angTargetMaxAccel = angTarget;
                    float    nodeDist          = Vector2.Distance( nodePos, charPos );

                    // Work out what angular acceleration is required to orientate us spinning towards the rotation pos
                    angTarget    = ExtensionsFloat.DegreesShortestArcTo( m_rigidbody.rotation, angTarget ) * 60f;

                    // While dragging, rotation is heavily damped but driven ten times harder,
                    // gravity is off and a stiff 1200 spring pulls toward the drag point; velocity
                    // is zeroed when the character is already farther from the node than the drag
                    // point.
                    if( m_touching )
                    {
                        // set rotation speed
                        m_rigidbody.angularDrag = 50f;
                        angTarget = angTarget * 10.0f;
                        // stop us going farther away from the end. Instant stop, when moving in the wrong direction!
                        if( dist.sqrMagnitude > ( m_boundedClickPos - nodePos ).sqrMagnitude )
                        {
                            charVelocity = Vector2.zero;
                        }

                        charAccel += ( m_boundedClickPos - charPos ) * 1200.0f;

                        m_playerScaler.Squash( angTargetMaxAccel, nodeDist * STRETCH_CONSTANT_GRABBED * m_currentPhysics.m_stretchGrabbed, 0.5f, BASE_DRAG_CONNECTED );
                        m_rigidbody.gravityScale = 0f;
                    }
                    else
                    {
                        // While hanging free, gravity is on and torque is capped at ±6000 so
                        // swinging stays soft.
                        m_rigidbody.angularDrag = 10f;

                        float maxTorque = 6000;
                        angTarget = Mathf.Clamp( angTarget, -maxTorque, maxTorque );

                        m_rigidbody.gravityScale = m_gravity;

                        m_playerScaler.Squash( angTargetMaxAccel, nodeDist * STRETCH_CONSTANT_FLIGHT * m_currentPhysics.m_stretchInFlight, m_currentPhysics.m_wobbleSpeed, m_currentPhysics.m_wobbleDampening );
                    }

                    m_rigidbody.AddTorque( angTarget * Time.deltaTime );
                }
            }
        }

        Vector2 charAccelWithDeltaTime = charAccel * Time.deltaTime;
        charVelocity += charAccelWithDeltaTime;

        // Per-step drag while attached: with the base values a velocity of 10 becomes 5 when
        // dragging and 9 when hanging.
        if( IsAttached )
        {
            if( m_touching )
            {
                charVelocity *= m_dragGrabbing;
            }
            else
            {
                charVelocity *= m_dragConnected;
            }
        }

        // Position advances by velocity plus half this step's acceleration change.
        charPos += (charVelocity + charAccelWithDeltaTime / 2f) * Time.deltaTime;

        //clamp to within stretched tendrill
        charPos = LimitPullDistance( charPos );

        Vector2 newVel = charPos - new Vector2( m_transform.position.x, m_transform.position.y );

        if( m_fallTarget != null && !IsAttached )
        {
            // Sets the horizontal displacement for this step to a tenth of the gap, so a target 2
            // units away moves the character 0.2 units.
            newVel.x = ((m_fallTarget.Value.x - m_transform.position.x)) * 0.1f;
        }

        m_rigidbody.velocity = newVel / Time.deltaTime;
        AddImpactSquash();

        if( m_specialMode == SpecialModeType.FLOAT )
        {
            Vector2 pullToStart = ( m_startPos - m_transform.position.ToVector2() );

            float distance = pullToStart.magnitude;

            // Beyond 0.2 units from the anchor, FLOAT pushes back with a random jitter that grows
            // with distance.
            if( distance > 0.2f )
            {
                m_rigidbody.AddForce( pullToStart + Rand.insideUnitCircle * distance );
            }
        }

        if( (!IsAttached) && (Game.Session.NormalMode) ) {
            // Fires once at the apex of a detached flight in normal mode.
            if (m_rigidbody.velocity.y < 0 && m_velocityPrev.y >= 0)
            {
                TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_FALLING);
            }
        }

        m_velocityPrev = m_rigidbody.velocity;
    }

    /// <summary>
    /// Squash on landing: relative speed 30 gives 30 / 150 = 0.2, speed 60 gives 0.4 which clamps
    /// to 0.3, then scaled by the template's impact factor. The stored collision is cleared even
    /// when attached.
    /// </summary>
    void AddImpactSquash()
    {
        if( m_lastCollision != null )
        {
            if( !IsAttached )
            {
                float amount = m_lastCollision.relativeVelocity.magnitude / 150f;
                amount = Mathf.Clamp( amount, 0f, 0.3f );
                amount *= m_currentPhysics.m_squashImpact;

                m_playerScaler.Squash( m_lastCollision.contacts[ 0 ].normal.ToDegrees(), amount,
                                       m_currentPhysics.m_wobbleSpeed, m_currentPhysics.m_wobbleDampening );
            }

            m_lastCollision = null;
        }
    }

    /// <summary>
    /// Records the collision for AddImpactSquash and, when not being dragged, plays impact sound
    /// and expression above speed 5, with the big particle above 32.
    /// </summary>
    public void OnCollisionEnter2D( Collision2D coll )
    {
        if( this.IsNullOrDespawned() )
        {
            return;
        }

        m_lastCollision = coll;
        if (!Touching) {
            if (coll.relativeVelocity.magnitude > 5f)
            {
                Sound.Play(Template.m_soundImpact);
                TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_BUMPED);
                if ( coll.relativeVelocity.magnitude > 32f )
                {
                    Game.Entities.SpawnParticle(Template.m_particleImpactBig, coll.contacts[0].point, null);
                }
                else
                {
                    Game.Entities.SpawnParticle(Template.m_particleImpactSmall, coll.contacts[0].point, null);
                }
            }
        }
        
        if( coll.collider.CompareTag( "Death" ) )
        {
            Die( true );
        }
    }
    public void EasterEggTransform( CharacterTemplate tpl )
    {
        // Reattaches silently to the node held before the template switch.
        GrabNode lastNode = m_node;
        SwitchTemplate( tpl );
        if( lastNode.NotNull() ) {
            ForceAttach( lastNode );
        }
    }

    /// <summary>
    /// Kills the character when pinned between a squasher and another surface. The first contact of
    /// a step records its normal; a later contact whose normal opposes it (dot below -0.2, more
    /// than about 101.5 degrees apart) triggers Die and tells the squasher.
    /// </summary>
    public void OnCollisionStay2D( Collision2D coll )
    {
        if( this.IsNullOrDespawned() )
        {
            return;
        }

        if( m_squasherPushVector != null )
        {
            if( TestSquash(coll.contacts[0].normal, m_squasherPushVector.Value ) )
            {
                ObstacleSquasher squasher = coll.gameObject.GetComponentInParent<ObstacleSquasher>();
                if( squasher )
                {
                    squasher.OnPlayerKill();
                }

                Die( true );
            }
        }
        if( coll.collider.CompareTag( "DeathSquash" ) )
        {
            if( m_nonSquasherPushVector != null )
            {
                if(TestSquash(coll.contacts[0].normal, m_nonSquasherPushVector.Value ) )
                {
                    ObstacleSquasher squasher = coll.gameObject.GetComponentInParent<ObstacleSquasher>();
                    if( squasher )
                    {
                        squasher.OnPlayerKill();
                    }

                    Die( true );
                }
            }
            else
            {
                // First squasher contact this step: remember its normal and cancel any drag.
                m_squasherPushVector    = coll.contacts[ 0 ].normal;
                m_validClick            = false;
            }
        }
        else
        {
            m_nonSquasherPushVector     = coll.contacts[ 0 ].normal;
        }
    }

    /// <summary>
    /// True when the two contact normals point broadly against each other.
    /// </summary>
    private bool TestSquash( Vector2 normal1, Vector2 normal2 )
    {
        float dot = Vector2.Dot( normal1, normal2 );
        return dot < -0.2f;
    }
    

    /// <summary>
    /// While dragging an attached character, or on a character select node, keeps the position
    /// within InputUpper of the node; if that were 3 and the character were 5 away, it is moved to
    /// 3 away along the same line.
    /// </summary>
    private Vector2 LimitPullDistance( Vector2 currentPos )
    {
        if( (IsAttached && m_touching) || (m_node != null && m_node.Template.m_isCharSelectNode) )
        {
            if( Vector2.Distance( currentPos, m_node.Transform.position ) > m_jumpMapping.InputUpper )
            {
                Vector3 target = m_node.Transform.position - new Vector3( currentPos.x, currentPos.y, 0f );
                target         = target.normalized;
                target        *= m_jumpMapping.InputUpper;

                currentPos = m_node.Transform.position - target;
            }
        }

        return currentPos;
    }

    /// <summary>
    /// The separate arm sprites and the template's grabbing limbs are shown in turn: hiding the
    /// arms brings those limbs back, and ShowArms does the reverse.
    /// </summary>
    private void HideArms()
    {
        m_leftArmSprite.gameObject.SetActive(false);
        m_rightArmSprite.gameObject.SetActive(false);
        for (int i = 0; i < m_limbs.Length; i++)
        {
            if (m_limbs[i].IsInUse && m_limbs[i].IsGrabbingLimb)
            {
                m_limbs[i].Show();
            }
        }
    }

    private void ShowArms()
    {
        m_attachedFrames = 0;
        m_leftArmSprite.gameObject.SetActive(true);
        m_rightArmSprite.gameObject.SetActive(true);
        for (int i = 0; i < m_limbs.Length; i++)
        {
            if (m_limbs[i].IsInUse && m_limbs[i].IsGrabbingLimb)
            {
                m_limbs[i].Hide();
            }
        }
    }

    /// <summary>
    /// Stretches the two arm sprites from the node to the body. After a detach the arms stay on the
    /// last node only while the character keeps getting closer to it; as soon as it moves away, the
    /// arms are hidden.
    /// </summary>
    private void SetupArms()
    {
        const float c_maxArmLength = 1.0f;
        const float c_angExtra = 10.0f;

        const float c_maxRatio = 1.0f;
        const float c_minRatio = 0.9f;
        const float c_armRatio = 2.0f;

        const float c_minAngExtra = 8.0f;

        if( IsAttached || m_lastGrabbedNodePos.HasValue)
        {
            Vector2 pos;
            if (IsAttached)
            {
                pos = new Vector2(m_node.Position.x, m_node.Position.y);
            }
            else
            {
                float dist = (m_lastGrabbedNodePos.Value - Position).sqrMagnitude;
                if (dist < m_lastGrabbedDistanceToNodeSqr)
                {
                    pos = m_lastGrabbedNodePos.Value;
                    m_lastGrabbedDistanceToNodeSqr = dist;
                }
                else
                {
                    HideArms();
                    return;
                }
            }

            Vector2 dirToNode = (pos - this.transform.position.ToVector2());
            // Scale y is the distance to the node; scale x is 1 / ratio with ratio lerped from 0.9
            // to 1 by that distance, so at 0.5 units x is about 1.053 and from 1 unit on it is 1.
            float ang = dirToNode.ToDegrees() - 90;

            float distMax = Vector2.Distance(pos, this.transform.position.ToVector2()) * c_maxArmLength;

            float desRatio = Mathf.Lerp(c_minRatio, c_maxRatio, distMax);

            m_leftArmSprite.transform.position = pos;
            // desRatio is to create a tension when stretched -> same popping effect as main limb
            m_leftArmSprite.transform.SetAbsoluteRotZ(ang - c_angExtra + Mathf.Min(distMax * c_armRatio, c_minAngExtra));
            m_leftArmSprite.transform.SetLocalScale2D(new Vector2(1f / desRatio, distMax));

            m_rightArmSprite.transform.position = pos;
            // desRatio is to create a tension when stretched -> same popping effect as main limb
            m_rightArmSprite.transform.SetAbsoluteRotZ(ang + c_angExtra - Mathf.Min(distMax * c_armRatio, c_minAngExtra));
            // Negative x scale mirrors the right arm.
            m_rightArmSprite.transform.SetLocalScale2D(new Vector2(-1f / desRatio, distMax));

            m_attachedFrames++;
        }
    }

    /// <summary>
    /// Leaving the play area through a Cull trigger while detached kills with effects only in live
    /// normal play after the start node; otherwise the death is silent.
    /// </summary>
    public void OnTriggerStay2D( Collider2D other )
    {
        if( Game.Debug.NotNull() && Game.Debug.m_fly )
        {
            return;
        }

        if( this.IsNullOrDespawned() )
        {
            return;
        }

        if( other.CompareTag( "Cull" ) && !IsAttached )
        {
            if( Game.Session.Playing && m_hasGotPastStart && !Game.Session.PachinkoMode && !Game.Session.PrizeWheelMode )
            {
                Die( true );
            }
            else
            {
                Die( false );
            }
            return;
        }
    }

    public void OnTriggerEnter2D( Collider2D other )
    {
        if( Game.Debug.NotNull() && Game.Debug.m_fly )
        {
            return;
        }

        if( this.IsNullOrDespawned() )
        {
            return;
        }

        // A grabbable node is latched unless it is the node just left and the regrab timer is
        // still running; the session may veto the latch, and the node is checked again after that
        // call.
        if( other.CompareTag( "Grab" ) )
        {
            GrabNode node = other.gameObject.GetComponentInParent<GrabNode>();

            if( node.NotNullOrDespawned() && node.Grabbable && !IsAttached )
            {
                if( m_regrabTimer <= 0f || node.InstanceId != m_lastGrabbedNodeId )
                {
                    
                    bool allowLatch = Game.Session.OnNodeAttach( this, node );

                    if( allowLatch && node.NotNullOrDespawned() )
                    {
                        AttachToNode( node );
                    }
                }
            }
        }
        else if( other.CompareTag( "Death" ) && Game.Session.Playing )
        {
            Die( true );
        }
    }

    /// <summary>
    /// useNode decides whether the node is used up or simply released before the local detach.
    /// </summary>
    public void ForceDetach( bool useNode )
    {
        if( IsAttached )
        {
            if( useNode ) m_node.UseNode();
            else m_node.Detach();
            DetachFromNode();
        }
    }

    internal void ForceAttach( GrabNode node )
    {
        AttachToNode( node, true );
    }

    /// <summary>
    /// Latches onto a node, sets grab handle, collision, sorting and inertia for it, and plays grab
    /// effects unless silent.
    /// </summary>
    private void AttachToNode( GrabNode newNode, bool isSilent = false )
    {
        m_fallTarget = null;

        newNode.OnGrab(this);

        m_node = newNode;
        m_lastGrabbedNodeId = newNode.InstanceId;
        m_lastGrabbedNode   = newNode;

        bool isCharSelectNode = newNode.Template.m_isCharSelectNode;
        bool isPrize = newNode.Template.Id == "tplPrize";

        // Prize nodes cannot be dragged; character select nodes get the smaller grab radius.
        if ( isPrize )
        {
            m_grabber.SetActive( false );
        }
        else
        {
            m_grabber.SetActive(IsInteractive());
            m_grabber.SetRadius(!isCharSelectNode ? m_grabberRadiusPlayer : m_grabberRadiusNonPlayer);
        }

        if ( newNode.Template.Id != "tplStart" )
        {
            m_hasGotPastStart = true;
        }
        else
        {
            m_hasGotPastStart = false;
        }

        // Collision stays off while hanging on character select or prize nodes.
        m_collision.enabled = !isCharSelectNode && !isPrize;

        ShowArms();

        if (!isSilent)
        {
            Sound.Play(Template.m_soundGrab);
            if ( Template.m_particleGrabNode.NotNullOrEmpty() )
            {
                Game.Entities.SpawnParticle( Template.m_particleGrabNode, newNode.Transform.position );
            }
        }
        if (newNode.GetSortingType() != GrabNode.SetSortingType.NONE)
        {
            m_transform.SetSortingLayerOnAllSpriteRenderers(newNode.GetSortingType() == GrabNode.SetSortingType.EVEN ? "Player" : "PlayerOdd");
        }

        // Inertia is 60% of the physics value with a floor of 0.4, so 1.0 gives 0.6 and 0.5 gives
        // 0.4; DetachFromNode restores it.
        m_rigidbody.inertia = Mathf.Max( 0.4f, m_currentPhysics.m_inertia * 0.6f );
    }

    /// <summary>
    /// Clears all node and drag state, restores free-flight physics and starts the regrab timer. A
    /// live node's position is remembered so SetupArms can retract the arms toward it; without one
    /// the arms are hidden at once.
    /// </summary>
    private void DetachFromNode()
    {
        if (m_node.NotNullOrDespawned())
        {
            m_lastGrabbedNodePos = m_node.Position;
            m_lastGrabbedDistanceToNodeSqr = (m_lastGrabbedNodePos.Value - Position).sqrMagnitude;
        }
        else
        {
            m_lastGrabbedNodePos = null;
            HideArms();
        }
        m_node              = null;    
        m_jumping           = false;
        m_forceJumping      = false;
        m_collision.enabled = true;
        m_rigidbody.inertia = m_currentPhysics.m_inertia;
        m_validClick        = false;
        m_rigidbody.angularDrag = 1f;
        m_rigidbody.gravityScale = m_gravity;
        m_grabber.SetActive( false );
        m_regrabTimer       = REGRAB_TIME;
        m_dislogeNudgeTimer = 0f;
    }
    public void TriggerExpressionStimulus(CharacterDisposition.StimulusType stimulus, float fixTime = -1)
    {
        m_face.TriggerStimulus(stimulus, fixTime);
    }

    public override void OnDespawn()
    {
        base.OnDespawn();

        if( m_particlePersistent.NotNullOrDespawned() )
        {
            m_particlePersistent.Despawn();
            m_particlePersistent = null;
        }
    }

    /// <summary>
    /// Central death handling. It does nothing in debug fly mode or while hanging on the start
    /// node, and despawns quietly in options or for a non-playable character in character select.
    /// </summary>
    void Die( bool withEffects )
    {
        if( Game.Debug.NotNull() && Game.Debug.m_fly )
        {
            return;
        }

        if (IsOnStartNode())
        {
            return;
        }

        if( ( Game.UI.InOptions ) ||
            ( Game.Session.CharSelectMode && !Template.IsPlayable) )
        {
            //called when off screen for the scoring screen.
            DespawnPlayer();
            return;
        }

        if ( withEffects )
        {
            // set pos to bottom of screen if we fell offscreen
            float yPos = transform.position.y;
            bool onGround = false;
            // A character that fell below the camera dies at the bottom edge with the fall sound.
            if ( Game.Camera.BoundSouth > yPos )
            {
                yPos = Game.Camera.BoundSouth;
                Sound.Play("deathFall");
                onGround = true;
            }
            Vector2 deathPos = new Vector2(transform.position.x, yPos);

            Game.Entities.SpawnParticle( Template.m_particleDeath, deathPos, null );

            if( Template.m_gibs.NotNull() )
            {
                Vector2 vel = m_rigidbody.velocity * 1f/40f; //yuck
                // Sixteen gibs are sent out at 22.5 degree steps, sharing 1/40 of the body's
                // velocity, or on the ground a small push toward the centre: at x = 8 that is (-2,
                // 1).
                if (onGround) vel = new Vector2(-Position.x / 4f, 1f);
                for ( int i = 0; i < 16; ++i )
                {
                    Gib gib = Game.Entities.Spawn( "gib", Template.m_gibs.Id, deathPos, Transform.rotation ) as Gib;
                    if( gib.NotNull() )
                    {
                        gib.Send( ( 360f * i / 16f ).DegreesToVector(), vel );
                    }
                }
            }

            Sound.Play( Template.m_soundDie );
            Game.Camera.NudgeZoom.StartNudge( Position );
        }

        ForceDetach( false );

        // Prize wheel and character select send the character back up to its last node if no one
        // holds it; normal runs past the start, and any pachinko death, go to scoring; a death
        // before leaving the start returns to the start node.
        if( (Game.Session.PrizeWheelMode || Game.Session.CharSelectMode)
            && m_hasGotPastStart)
        {
            GrabNode lastNode = m_lastGrabbedNode;
            if( lastNode.NotNullOrDespawned() && !lastNode.IsGrabbed )
            {
                JumpUpToNode( lastNode );
            }
            else
            {
                DespawnPlayer();
            }
        }
        else if( m_hasGotPastStart || Game.Session.PachinkoMode )
        {
            // scoring screen
            Game.Session.OnPlayerDie( this, withEffects );
            DespawnPlayer();
        }
        else
        {
            //havent got past the start yet, respawn on start node.
            GrabNode startNode = Game.Level.GetStartNode();
            if( startNode.NotNullOrDespawned() )
            {
                JumpUpToNode( startNode );
            }
            else
            {
                DespawnPlayer();
            }
        }
        
    }

    /// <summary>
    /// Places the character 5 units below the node and launches it upward at the jump mapping's
    /// output for a half-strength pull, after calling ExtendNode on the node.
    /// </summary>
    public void JumpUpToNode( GrabNode node )
    {
        if( node.NotNullOrDespawned() )
        {
            node.ExtendNode( false );

            Vector2 jumpPos = node.Transform.position;
            jumpPos.y -= 5f;

            Transform.position = jumpPos;

            m_rigidbody.velocity = new Vector3( 0f, m_jumpMapping.GetOutputFromNormalised(0.5f), 0f );
        }
    }

    public void DespawnPlayer()
    {
        Despawn();

        // Also clears the game's player reference when this character was the player.
        if( IsPlayer )
        {
            Game.Instance.SetPlayer( null );
        }
    }

    public void Hide()
    {
        gameObject.SetActive( false );
    }

    public void Show()
    {
        if( IsSpawned )
        {
            gameObject.SetActive( true );
        }
        else
        {
            Debug.LogError( "Trying to Show a despawned player", this );
        }
    }

    /// <summary>
    /// Slingshot direction from the drag point, or the character's position in pachinko, toward the
    /// node; length comes from the matching jump mapping of that distance, times jump power outside
    /// pachinko.
    /// </summary>
    private Vector2 GetJumpVector()
    {
        Vector2 click = Game.Session.PachinkoMode ? m_transform.position : m_trueClickPos;
        Vector2 vectorToNode = m_node.transform.position.ToVector2() - click;

        float distance = vectorToNode.magnitude;
        vectorToNode = vectorToNode.normalized;
        if( Game.Session.PachinkoMode == true)
        {
            vectorToNode *= m_jumpMappingPachinko.GetOutput(distance);
        }
        else
        {
            vectorToNode *= m_jumpMapping.GetOutput(distance) * m_currentPhysics.m_jumpPower;
        }

        return vectorToNode;
    }

    /// <summary>
    /// Returns the launch velocity for UpdatePlayer to use. A forced jump heads upward and toward x
    /// = 0: from x = 14 the direction is (-14, 14), 45 degrees up-left, at 1.2 times the mapping's
    /// top speed.
    /// </summary>
    private Vector2 DoJump( bool forceJumpUp = false )
    {
        m_rigidbody.velocity = Vector2.zero;

        Vector2 vecJump = Vector2.zero;
        if( !forceJumpUp )
        {
            TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_SLUNG);
            vecJump = GetJumpVector();

            // In options, a non-playable character's jump direction is passed to the code check,
            // and a consumed jump returns zero before any sound or detach.
            if( !Template.IsPlayable && Game.UI.InOptions )
            {
                bool success = false;
                if( Game.Instance.TestCode( this, MapDirection.ToDirection( -vecJump ), out success ) )
                {
                    return Vector2.zero;   //cancelled the click because of a code.
                }
            }
        }
        else
        {
            Vector2 toCenter = m_transform.position;
            vecJump.x = -toCenter.x;
            vecJump.y = 14;
            vecJump = vecJump.normalized * m_jumpMapping.OutputUpper * 1.2f;
        }
        
        if( Game.Session.PachinkoMode )
        {
            Sound.Play( "pachinkoLaunch" );
        }
        Sound.Play(Template.m_soundSling);
        if (Template.m_particleSling.NotNullOrEmpty())
        {
            EntityBase particle = Game.Entities.SpawnParticle(Template.m_particleSling, Transform.position);
            if (particle.NotNull())
            {
                particle.Transform.SetParent(Transform);
            }
        }
        

        // Detachable nodes are used up and released; otherwise both jump flags are cleared so the
        // character stays on the node and only this step's velocity is applied.
        if( m_node.IsDetachable() )
        {
            m_node.UseNode();
            Game.Session.OnNodeDetach( this );
            DetachFromNode();
        }
        else
        {
            // silly code to allow start node click jumping without breaking!
            m_jumping = false;
            m_forceJumping = false;
        }

        return vecJump;
    }

    /// <summary>
    /// Resets motion, rotation, drag state and scaling and drops the node reference without
    /// DetachFromNode's bookkeeping.
    /// </summary>
    private void InitSessionCommon()
    {
        m_rigidbody.velocity = Vector2.zero;
        m_rigidbody.rotation = 0f;
        m_validClick = false;
        m_jumping = false;
        m_playerScaler.Reset();
        m_node = null;
    }

    /// <summary>
    /// Starts a session either by jumping up from below the node or by latching onto it silently.
    /// </summary>
    public void InitSessionPlayer( GrabNode node, bool jumpUp )
    {
        gameObject.SetActive( true );
        InitSessionCommon();
        m_startPos           = node.Transform.position.ToVector2();

        if( jumpUp )
        {
            JumpUpToNode( node );
        }
        else
        {
            ForceAttach( node );
        }
    }

    public void StartSession()
    {
        
    }

    public Vector2 GetRigidbodyVelocity()
    {
        return m_rigidbody.velocity;
    }

    /// <summary>
    /// Shakes the camera and replaces the character's velocity outright.
    /// </summary>
    public void Bump( Vector2 vel )
    {
        Game.Camera.Shake.StartShake( 0.06f, 0.04f, 0.3f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.STEPPED );
        m_rigidbody.velocity = vel;
    }

    internal void ForceJumpUp()
    {
        m_forceJumping = true;
    }

    /// <summary>
    /// Checks the node template's name, not its Id, against tplStart.
    /// </summary>
    internal bool IsOnStartNode()
    {
        if( m_node != null && m_node.Template.name == "tplStart" )
        {
            return true;
        }
        return false;
    }

    internal void OnWonInPachinko()
    {
        LeanTween.delayedCall( 1f, DoCheer );
    }

    internal void OnSelected()
    {
        LeanTween.delayedCall( 0.2f, DoCheer );
    }

    /// <summary>
    /// Runs after a delay, so it first checks the character has not despawned.
    /// </summary>
    void DoCheer()
    {
        if( this.NotNullOrDespawned() )
        {
            TriggerExpressionStimulus( CharacterDisposition.StimulusType.EXTERNAL_CHEER );
        }
    }

    internal Vector2 GetShadowScale()
    {
        // Current local scale multiplied by the template's shadow scale.
        return m_transform.localScale.ToVector2() * Template.m_shadowScale;
    }
}
