/*
 * Drives a grabbable node whose look and rules come from a GrabNodeTemplate. InitTemplate puts the
 * node back in its default extended state each time a template is applied. Each frame, Update
 * counts down a hang timer while a Character holds the node, blinks a warning near the end and
 * retracts the node at zero. While the node is free, a reuse timer lets it extend again. Light
 * flashing, scale bounces and path movement are layered onto the same frame.
 */
using UnityEngine;
using DG.Tweening.Plugins.Core.PathCore;

public class GrabNode : EntityTemplated<GrabNodeTemplate>
{
	/// <summary>
	/// Template id strings that InitTemplate, ChangeToEasy and other code compare against
	/// Template.Id.
	/// </summary>
	public class Templates
	{
		public const string REGULAR = "tplRegular";
		public const string FAST = "tplFast";
		public const string START = "tplStart";
		public const string PRIZE = "tplPrize";
		public const string EASY = "tplEasy";
		public const string MEDIUM = "tplMedium";
		public const string HARD = "tplHard";
		public const string CHAR_SELECT = "tplCharSelect";
		public const string CHAR_SELECT_LOCKED = "tplCharSelectLocked";
		public const string REVIVE = "tplRevive";
		public const string LEVEL_COMPLETE = "tplLevelComplete";
		public const string GAME_PRIZE = "tplGamePrize";
		public const string PRIZE_WHEEL_LAUNCH = "tplLuckySlingLaunch";
		public const string PRIZE_WON = "tplPrizeWon";
		public const string CREDITS = "tplCredits";
	}
	public enum SetSortingType
	{
		NONE = 0,
		ODD,
		EVEN
	}

	public const float PRIZE_FLASH_TIME = .4f;

	[SerializeField]
	private SpriteRenderer m_node;
	[SerializeField]
	private SpriteRenderer m_nodeBacking;
	[SerializeField]
	private GameObject m_light;
	[SerializeField]
	private GameObject m_shadow;
	[SerializeField]
	private Sprite m_disabledSprite;
	[SerializeField]
	private AnimationCurvePrefab m_bounceUp;
	[SerializeField]
	private AnimationCurvePrefab m_bounceDown;
	[SerializeField]
	private AnimationCurvePrefab m_bounceUpShadow;

	/// <summary>
	/// Once the remaining hang time drops to this many seconds or fewer, Update calls ShowWarning
	/// every frame.
	/// </summary>
	private float m_warningTime = 2.0f;
	/// <summary>
	/// Seconds the node must stay free after a noisy retract before Update extends it again.
	/// </summary>
	private float m_reuseTime = 1.0f;
	private float m_bounceTime = .4f;	// how long the node "bounces" when turning on

	private SpriteRenderer m_spriteRender;
	private SpriteRenderer m_lightRender;

	/// <summary>
	/// Counts up on every frame that is not a timed grab; a noisy RetractNode sets it back to 0.
	/// </summary>
	private float m_reuseTimer = 0;
	/// <summary>
	/// Remaining hang time. OnGrab sets it from the template, and it is only counted down while the
	/// node is grabbed.
	/// </summary>
	private float m_timer;
	private float m_flashTimer = 0f;

	private Character m_grabbedBy = null;
	private bool m_isLit = false;
	/// <summary>
	/// Passed inverted to UpdateLevelEntity. InitTemplate clears it for prize nodes and for
	/// prize-wheel or character-select sessions.
	/// </summary>
	private bool m_autoCull = true;

	private float m_bounceTimer;
	private bool m_bouncingUp;
	private bool m_bouncingDown;
	private float m_originalColliderRadius;
	private float m_flashInterval;
	private SetSortingType m_sortingType;

	public void SetSorting(SetSortingType sort)
	{
		m_sortingType = sort;
	}

	public SetSortingType GetSortingType()
	{
		return m_sortingType;
	}

	public float FlashInterval
	{
		get{return m_flashInterval;}
		set{m_flashInterval = value;}
	}
	public bool IsLit
	{
		get { return m_isLit; }
		set
		{
			m_isLit = value;
		}
	}
	public bool IsGrabbed { get { return m_grabbedBy.NotNull(); } }

	public Character Grabber { get{ return m_grabbedBy; } }
	private CircleCollider2D m_collider;
	private bool m_manualAllowGrab;
	/// <summary>
	/// True after ExtendNode and false after RetractNode. This is separate from IsGrabbable, which
	/// checks the template rules.
	/// </summary>
	private bool m_grabbable;

	public bool Grabbable { get { return m_grabbable; } }

	void Awake()
	{
		m_spriteRender = m_node.GetComponent<SpriteRenderer>();
		m_lightRender = m_light.GetComponent<SpriteRenderer>();
		m_collider = m_node.GetComponent<CircleCollider2D>();
		// Stored once so InitTemplate can undo the radius of 2 that the start and launch templates
		// set.
		m_originalColliderRadius = m_collider.radius;
	}

	public void SetRenderMode(bool enable)
	{
		if (enable)
		{
			transform.SetLayerOnAllChildren(LayerMask.NameToLayer("PrizeRender"));
		}
		else
		{
			transform.SetLayerOnAllChildren(LayerMask.NameToLayer("GrabNode"));
		}
	}

	/// <summary>
	/// Runs whenever a template is applied, so it sets again every per-node state an earlier
	/// template may have changed: layer, sprites, light, extension, collider radius, scale,
	/// culling, flash interval and sorting.
	/// </summary>
	public override bool InitTemplate()
	{
		SetRenderMode(false);
		m_spriteRender.sprite = Template.m_sprite;
		m_lightRender.sprite = Template.m_lightSprite;
		m_nodeBacking.sprite = Template.m_backingSprite;

		Reset();
		m_collider.radius = m_originalColliderRadius;
		m_node.transform.SetLocalScale(1.0f);
		m_autoCull = true;
		if(Template.Id == GrabNode.Templates.PRIZE
			|| Game.Session.PrizeWheelMode
			|| Game.Session.CharSelectMode)
		{
			m_autoCull = false;
		}
		// Prize nodes blink every 0.4 s through UpdateFlash; an interval of 0 turns the blinking
		// off.
		if (Template.m_isPrizeNode)
		{
			m_flashInterval = PRIZE_FLASH_TIME;
		}
		else
		{
			m_flashInterval = 0;
		}
		// Can't find scriptable objects in time for grab node template
		// setup for start node
		switch(Template.Id)
		{
		case Templates.START:
			Game.Level.RegisterStartNode(this);
			m_collider.radius = 2;
			break;
		case Templates.PRIZE_WHEEL_LAUNCH:
			m_collider.radius = 2;
			break;
		}

		m_sortingType = SetSortingType.NONE;

		return true;
	}


	public override void OnDespawn()
	{
		
	}

	/// <summary>
	/// The backing sprite shows for stationary nodes and circular movers, and is hidden for nodes
	/// on other kinds of movement.
	/// </summary>
	protected override void OnSetSpawnPlaceholder()
	{
		if (m_nodeBacking.NotNull())
		{
			m_nodeBacking.gameObject.SetActive(!m_spawnPlaceholder.MoveParams.HasMovement() || m_spawnPlaceholder.MoveParams.HasCircularMovement());
		}
	}

	/// <summary>
	/// Also clears the manual grab override and the grabber. The flash timer starts at 0.5, above
	/// the 0.4 prize interval, so UpdateFlash toggles the light on the first frame.
	/// </summary>
	private void Reset(bool quietly = true)
	{
		m_manualAllowGrab = false;
		m_grabbedBy = null;
		TurnOffLight();
		if (quietly)
		{
			ExtendNode(true);
		}
		else
		{
			ExtendNode(false);		
		}
		m_flashTimer = .5f;
	}

	public void OnGrab(Character grabber)
	{
		m_grabbedBy = grabber;
		// With a hang time of 0, Update skips the countdown, so the node can be held with no
		// limit.
		m_timer = Template.m_hangTime;
	}

	void Update()
	{
		if(IsGrabbed && Template.m_hangTime > 0)
		{
			if (m_timer <= 0)
			{
				Expire();
				return;
			}
			else
			{
				m_timer -= Time.deltaTime;
				if (m_timer <= m_warningTime)
				{
					ShowWarning();
				}
			}
		}
		else
		{
			// This also runs while a node with no hang time is held, so reuse time can pass during
			// an untimed grab.
			m_reuseTimer += Time.deltaTime;
		}

		if (m_flashInterval>0)
		{
			UpdateFlash();
		}
		// A noisy extend or retract sets m_bounceTimer to 0, and DoBounce then advances it until
		// it reaches m_bounceTime.
		if (m_bounceTimer < m_bounceTime)
		{
			DoBounce();
		}

		MoveOption option = MoveOption.NORMAL;
		// Nodes that only move when grabbed stay still while free. They also stop once MoveTimer
		// passes a positive move time limit; a limit of 0 means no limit.
		if (Template.m_onlyMovesWhenGrabbed)
		{
			if (!IsGrabbed)
			{
				option = MoveOption.NONE;
			}
			else if ((Template.m_moveTimeLimit > 0f) && (MoveTimer > Template.m_moveTimeLimit))
			{
				option = MoveOption.NONE;
			}
		}
		UpdateLevelEntity(option, !m_autoCull);

		// Auto-extension happens only in normal, playing sessions, once the node is retracted and
		// has been free for m_reuseTime.
		if (Template.m_autoExtends && Game.Session.NormalMode && Game.Session.Playing && !m_grabbable && m_reuseTimer >= m_reuseTime)
		{
			ExtendNode();
		}
	}

	private void DoBounce()
	{
		m_bounceTimer += Time.deltaTime;
		if (m_bouncingUp)
		{
			// The curves are sampled at the bounce fraction. Because the timer is advanced first,
			// that fraction can go slightly past 1 on the last frame.
			m_node.gameObject.transform.SetLocalScale(m_bounceUp.Evaluate(m_bounceTimer / m_bounceTime));
			float shadowPosition = m_bounceUpShadow.Evaluate(m_bounceTimer / m_bounceTime);
			// The shadow's width runs from 0.75 to 1 while its height follows the curve. A sample
			// of 0 gives (0.75, 0); a sample of 1 gives (1, 1).
			m_shadow.transform.SetLocalScale2D(new Vector2(0.75f + (shadowPosition * 0.25f), shadowPosition));
		}
		else if (m_bouncingDown)
		{
			m_node.gameObject.transform.SetLocalScale(m_bounceDown.Evaluate(m_bounceTimer / m_bounceTime));
		}
	}

	private void ShowWarning()
	{
		// warning is the time spent inside the warning window. Dividing by (m_timer + 2) makes the
		// sine run faster as the timer falls, so the blinking speeds up. The beep plays only when
		// the light switches from off to on. Its second argument rises from 0.3 at the start of
		// the window to about 0.97 at expiry.
		float warning = m_warningTime - m_timer;
		warning = Mathf.Sin(warning* 100/(m_timer + 2));
		if (warning > 0)
		{
			if (!IsLit)
			{
				TurnOnLight();
				Sound.Play(Template.m_soundWarning,.3f + ((m_warningTime - m_timer)/3),2);
			}
		}
		else
		{
			if (IsLit)
			{
				TurnOffLight();
			}
		}
	}

	private void UpdateFlash()
	{
		// Once the flash timer passes the interval, the light is toggled and the count starts
		// again.
		if(m_flashTimer > m_flashInterval)
		{
			if (m_isLit)
			{
				TurnOffLight();
			}
			else
			{
				TurnOnLight();
			}
			m_flashTimer = 0;

		}
		m_flashTimer += Time.deltaTime;
	}

	public void TurnOnLight()
	{
		m_light.SetActive(true);
		m_isLit = true;
	}

	public void TurnOffLight()
	{
		m_light.SetActive(false);
		m_isLit = false;
	}

	/// <summary>
	/// A quiet extension skips the bounce and the dust; Reset uses it to restore the node without
	/// effects.
	/// </summary>
	public void ExtendNode(bool quietly = false)
	{
		m_node.sprite = Template.m_sprite;
		m_node.sortingLayerName = "PlayerFront";
		m_grabbable = true;
		m_bouncingDown = false;

		m_shadow.SetActive(true);

		if (!quietly)
		{
			m_bouncingUp = true;
			m_bounceTimer = 0;
			Game.Entities.SpawnParticle("nodeDust", transform.position, (Quaternion?)null);
		}
	}
		
	/// <summary>
	/// A noisy retract also restarts the reuse timer, so auto-extension waits m_reuseTime from this
	/// point.
	/// </summary>
	private void RetractNode(bool quietly = false)
	{
		m_node.sprite = m_disabledSprite;
		m_node.sortingLayerName = "PlayerBack";
		m_grabbable = false;
		m_bouncingUp = false;

		m_shadow.SetActive(false);

		if (!quietly)
		{
			m_bouncingDown = true;
			m_bounceTimer = 0;
			Game.Entities.SpawnParticle("nodeDust", transform.position, (Quaternion?)null);
			m_reuseTimer = 0;
		}
	}

	public void Detach()
	{
		m_grabbedBy = null;
		if (IsLit)
		{
			TurnOffLight();
		}
	}

	private void Expire()
	{
		Detach();
		TurnOffLight();
		RetractNode(false);
	}

	internal void UseNode()
	{
		Detach();
		TurnOffLight();
		// Nodes whose template has m_retracts false stay extended after use.
		if (Template.m_retracts)
		{
			RetractNode(false);
		}
	}

	public void AllowGrab()
	{
		m_manualAllowGrab = true;
	}

	/// <summary>
	/// Template permission to grab, which AllowGrab overrides until the next Reset. It has nothing
	/// to do with the extended state reported by Grabbable.
	/// </summary>
	public bool IsGrabbable()
	{
		return m_manualAllowGrab || !Template.m_notGrabbable;
	}

	internal bool IsDetachable()
	{
		return m_manualAllowGrab || (!Template.IsNotDetachable());
	}

	internal void ChangeToEasy()
	{
		if (Template.Id != GrabNode.Templates.REGULAR)
		{
			// Any node not already on the regular template is switched to it.
			SwitchTemplate(Game.Entities.GetTemplate<GrabNodeTemplate>("grabNode", GrabNode.Templates.REGULAR));
		}
	}
}

public class GrabNodeTemplate : EntityTemplateBase
{
	public Sprite m_sprite;
	public Sprite m_lightSprite;
	public Sprite m_backingSprite;
	public bool m_isPrizeNode;
	public bool m_onlyMovesWhenGrabbed = false;
	/// <summary>
	/// Checked against MoveTimer only for m_onlyMovesWhenGrabbed nodes; 0 means no limit.
	/// </summary>
	public float m_moveTimeLimit = 0;
	public float m_hangTime = 3; // 0 = infinite
	public string m_explodeParticle = "explosion";
	public bool m_retracts = true;
	[DarkTonic.MasterAudio.SoundGroup]
	public string m_soundWarning = "gameNodeBeep";

	public bool m_characterCannotDetach = false;
	public bool m_notGrabbable = false;
	public bool m_autoExtends = true;
	public bool m_isCharSelectNode = false;
	public bool m_preventCharacterFromVocalising;

	internal bool IsNotDetachable()
	{
		return m_characterCannotDetach;
	}
}
