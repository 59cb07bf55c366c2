/*
 * Runs a looping horizontal carousel of character slots for picking a character. InitSession
 * spawns one grab node per slot in a row centred on this object and hangs unlocked characters on
 * them, and ReleaseSession despawns them again. Each FixedUpdate turns either the finger drag
 * speed or the drag-and-click physics into a scroll step. Scroll, WrapNode and SetNodePositions
 * then move the row and carry any slot that leaves one end over to the other end, swapping in the
 * next character when there are more characters than slots. Init must run before InitSession so
 * that m_slots exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterCarousel : MonoBehaviour
{
    /// <summary>
    /// Page size in world units, read only by PagedScrolling.
    /// </summary>
    private const float PAGE_WIDTH = 9;
    /// <summary>
    /// Offset of slot 0; every slot sits at m_scroll + i * SPACING plus its wrap count times
    /// m_width.
    /// </summary>
    private float m_scroll;
    /// <summary>
    /// Init sizes m_slots from this and InitSession derives m_width from it, so both must see the
    /// same value.
    /// </summary>
    [SerializeField] private int NUM_NODES = 8;
    [SerializeField] private float SPACING = 2;    
    [SerializeField] private float m_speedMax = 20f;
    [SerializeField] private float m_speedMin = 1f;
    [SerializeField] private float m_friction = 0.2f;
    [SerializeField] private float m_clickForce = 4;
    [SerializeField] private float m_dragCoefficient = 0.0001f;
    /// <summary>
    /// Evaluated at the fraction of the way between two slot positions (0 to 1); the result scales
    /// m_clickForce to pull the row onto slot positions.
    /// </summary>
    [SerializeField] private AnimationCurve m_clickCurve;

    private SelectionSlot[] m_slots;
    private bool m_touching;
    private float m_scrollSpeed;
    private float m_fingerSpeed;
    /// <summary>
    /// Local x limits past which a node is wrapped to the other end; InitSession sets them half a
    /// spacing outside the row's ends.
    /// </summary>
    private float m_scrollBoundLeft;
    private float m_scrollBoundRight;
    /// <summary>
    /// Length of the whole row, which is the distance a wrapped node jumps.
    /// </summary>
    private float m_width;

    /// <summary>
    /// Last drag position in world space; it is null before the first drag frame, so speed is only
    /// measured from the second frame on.
    /// </summary>
    private Vector2? m_mousePrev;

    /// <summary>
    /// Indices into m_characters of the characters at the front and the back of the row; WrapNode
    /// steps both together to choose the next character to show.
    /// </summary>
    private int m_charIndexLeft;
    private int m_charIndexRight;
    private List<string> m_characters;

    //----------------------------------------------
    // Init
    //----------------------------------------------

    private void Awake()
    {
        Init();
    }

    //----------------------------------------------
    // Start selection menu.
    //----------------------------------------------

    public void InitSession()
    {
        gameObject.SetActive(true);
        // With 8 nodes and spacing 2: width 16, scroll -8, slots at -8, -6 … 6, left bound -9 and
        // right bound 9.
        m_width = NUM_NODES * SPACING;
        m_scroll = -m_width * 0.5f;
        m_scrollBoundLeft = m_scroll - SPACING * 0.5f;
        m_scrollBoundRight = m_scroll + m_width + SPACING * 0.5f;


        // The middle slot is always left without a character.
        int mid = m_slots.Length / 2;

        // Render unlocked characters.
        m_characters = Game.Inventory.UnlockedCharacters;
            
        int charIndex = 0;
        // Example: 3 unlocked characters and 8 slots give 5 empties, so slots 0 to 4 stay bare and
        // characters fill slots 5 to 7.
        int numEmpties = ExtensionsInt.ClampToFloor(m_slots.Length - m_characters.Count, 0);
        m_charIndexLeft = 0;

        for (int i = 0; i < m_slots.Length; ++i)
        {
            // Skip the empty ones to position the character slots.
            string c = null;            
            // Slots before numEmpties and the middle slot get no character; only the others draw
            // from the list.
            if (i >= numEmpties && i != mid)
            {
                // Skip currently selected player character.
                if (charIndex < m_characters.Count && m_characters[charIndex] == Game.Player.Template.Id)
                {
                    ++charIndex;
                }

                // Skipping the player's character can use up the list, and then the slot stays
                // empty.
                if (charIndex < m_characters.Count)
                {
                    c = m_characters[charIndex];
                    // Remembers the last character placed, the point from which WrapNode continues
                    // at the back.
                    m_charIndexRight = charIndex;
                }                
                ++charIndex;
            }

            float x = m_scroll + i * SPACING;
            m_slots[i].Init(base.transform.position.ToVector2() + new Vector2(x, 0), base.transform, c, charIndex);
        }

        // Make nodes conform to node positions.
        SetNodePositions();
    }

    public void ReleaseSession()
    {
        gameObject.SetActive(false);
        for (int i = 0; i < m_slots.Length; ++i)
        {
            m_slots[i].Release();
        }
    }

    //----------------------------------------------
    // Init selection menu.
    //----------------------------------------------

    public void Init()
    {
        gameObject.SetActive(false);
        m_slots = new SelectionSlot[NUM_NODES];

        for (int i = 0; i < m_slots.Length; ++i)
        {
            m_slots[i] = new SelectionSlot();
        }
    }

    //----------------------------------------------
    // Scroll functionality
    //----------------------------------------------

    public void Scroll(float scrollAmount)
    {
        // Node positions read below are where nodes were last placed, before this step's offset is
        // applied, unless an earlier wrap in this loop already repositioned them.
        m_scroll += scrollAmount;
                
        for (int i = 0; i < m_slots.Length; ++i)
        {
            float nodeX = m_slots[i].m_node.Transform.localPosition.x;
            // If node past left edge, and we're scrolling left, push to back.
            if (scrollAmount < 0 && nodeX < m_scrollBoundLeft)
            {
                // Example with the defaults: slot 0 moved to x -9.5 passes the -9 bound, gains one
                // wrap and lands at -9.5 + 16 = 6.5, behind the last slot.
                WrapNode(m_slots[i], 1);
            }
            // Do right;
            else if (scrollAmount > 0 && nodeX > m_scrollBoundRight)
            {
                WrapNode(m_slots[i], -1);
            }            
        }
    }

    /// <summary>
    /// Moves a slot by one full row width (direction = +1 to the back, -1 to the front) and swaps its
    /// character.
    /// </summary>
    private void WrapNode(SelectionSlot slot, int direction)
    {
        // Read before ChangeScroll despawns the slot's character, so the same character can be
        // restored when there are no spare characters to rotate in.
        string prevChar = slot.GetCharacter();
        
        slot.ChangeScroll(direction);
        SetNodePositions();

        // With no more characters than slots, the node's own character returns at its new end.
        if (m_characters.Count > m_slots.Length)
        {
            int charIndex = 0;
            // Both indices step one place in the wrap direction and wrap around the list; a node
            // sent to the front (-1) takes the new left index and a node sent to the back takes
            // the new right index.
            m_charIndexLeft = ExtensionsInt.Wrap(m_charIndexLeft + direction, 0, m_characters.Count);
            m_charIndexRight = ExtensionsInt.Wrap(m_charIndexRight + direction, 0, m_characters.Count);
            charIndex = (direction < 0) ? m_charIndexLeft : m_charIndexRight;
            slot.SetCharacter(m_characters[charIndex]);
        }
        else
        {
            slot.SetCharacter(prevChar);
        }

    }

    /// <summary>
    /// Each physics step picks a speed, clamps it, moves the row by speed times delta, repositions
    /// the nodes, and in normal mode ends the session once the carousel is at or below the camera's
    /// south bound.
    /// </summary>
    void FixedUpdate()
    {
        // Speed for the wheel to spin.
        if (!m_touching)
        {
            SmoothScrolling();    
        }
        else
        {
            // While dragging, speed closes m_friction of the gap to the finger speed each step;
            // for example, going from 0 toward 10 gives 2, then 3.6.
            m_scrollSpeed = ExtensionsFloat.Lerp(m_scrollSpeed, m_fingerSpeed, m_friction);
        }

        // Clamp speed so we don't go insane.
        m_scrollSpeed = ExtensionsFloat.Clamp(m_scrollSpeed, -m_speedMax, m_speedMax);

        // Translate scroll speed to position change.
        float speedChange = m_scrollSpeed * Time.deltaTime;

        Scroll(speedChange);
        SetNodePositions();

        if (Game.Session.NormalMode)
        {
            // Check moving up the stack.
            if (transform.position.y <= Game.Camera.BoundSouth)
            {
                ReleaseSession();
            }
        }
    }

#pragma warning disable 414

    /// <summary>
    /// Sets a speed that snaps m_scroll to the nearest multiple of PAGE_WIDTH; for example, scroll
    /// 7 gives remainder 7, which is past half a page, so the speed is (9 - 7) * 10 = 20.
    /// </summary>
    private void PagedScrolling()
    {
        // C# % keeps the sign of m_scroll, so a negative scroll gives a negative ratio and takes
        // the else branch; for example, -3 gives a speed of 3 before scaling.
        float remainder = m_scroll % PAGE_WIDTH;
        float target = 0;

        if (remainder / PAGE_WIDTH > 0.5f)
        {
            target = PAGE_WIDTH;
            m_scrollSpeed = target - remainder;
        }
        else
        {
            m_scrollSpeed = -remainder;
        }

        m_scrollSpeed *= 10f;
    }

    // Slow down with some drag.
    private void SmoothScrolling()
    {
        // Drag grows with speed, and the default coefficient makes the loss per step tiny, so the
        // m_speedMin cutoff is what brings a spin to rest.
        float drag = ExtensionsFloat.Abs(m_scrollSpeed) * m_dragCoefficient;
        m_scrollSpeed -= drag * Time.deltaTime * ExtensionsFloat.Sign(m_scrollSpeed);

        // clamp speed to 0 if below cutoff
        if (ExtensionsFloat.Abs(m_scrollSpeed) < m_speedMin)
        {
            m_scrollSpeed = 0;
        }

        // Click into node positions:
        float dir = ExtensionsFloat.Sign(m_scrollSpeed);
        // Position within the current spacing, for example 0 to 2 with the default SPACING, which
        // the curve reads as 0 to 1.
        float remainder = ExtensionsFloat.Wrap(m_scroll, 0f, SPACING);
        
        // Use clickforce curve to scale clickforce.
        m_scrollSpeed += m_clickCurve.Evaluate(remainder / SPACING) * m_clickForce * Time.deltaTime;
        
        // Reduce speed if changed directions so we don't reverse back.
        if (ExtensionsFloat.Sign(m_scrollSpeed) != dir)
        {
            // When the click force flips the sign of the speed, keeping only 40% stops the row
            // from bouncing back past the slot.
            m_scrollSpeed *= 0.4f;
        }
    }

    // Reposition nodes based on scroll amount.
    private void SetNodePositions()
    {
        // Loop through nodes and position.
        for (int i = 0; i < m_slots.Length; ++i)
        {
            // Adding whole row widths per wrap keeps each recycled node a full row away from its
            // unwrapped place.
            float posX = m_scroll + i * SPACING;
            m_slots[i].SetX(posX + m_width * m_slots[i].Scrolls);
        }
    }

    // Unlock finger drag from mouse down.
    public void OnMouseUp()
    {
        m_mousePrev = null;
        m_touching = false;
    }

    // Call on dragging.
    public void OnMouseDrag()
    {
        m_touching = true;
        // Unity sends OnMouseDrag every frame while the mouse is held after pressing on this
        // object's collider; the speed is the horizontal world distance per second.
        Vector2 mousePos = Game.Camera.Camera.ScreenToWorldPoint(Input.mousePosition);
        if (m_mousePrev != null)
        {
            // Measure speed in world space.
            m_fingerSpeed = (mousePos - (Vector2)m_mousePrev).x / Time.deltaTime;
        }
        m_mousePrev = mousePos;
    }

    /// <summary>
    /// Fills only the first slot whose node has no character, and does nothing when every slot is
    /// occupied.
    /// </summary>
    internal void RespawnOnEmpty(CharacterTemplate characterTemplate)
    {
        for (int i = 0; i < m_slots.Length; ++i)
        {
            if (!m_slots[i].HasCharacter())
            {
                m_slots[i].SetCharacter(characterTemplate.Id);
                return;
            }
        }

    }

    /// <summary>
    /// One carousel position: its grab node, the character hanging on that node, and how many row
    /// widths it has been wrapped.
    /// </summary>
    public class SelectionSlot
    {
        public GrabNode m_node;
        public int m_characterIndex;
        /// <summary>
        /// Net wraps: +1 for each move to the back and -1 for each move to the front.
        /// </summary>
        int m_scrolls;

        public int Scrolls
        {
            get
            {
                return m_scrolls;
            }
        }

        public string GetCharacter()
        {
            // The slot's character is identified by the template id of whatever is grabbing its
            // node, or null when nothing is.
            return (m_node.Grabber).NotNull() ? m_node.Grabber.Template.Id : null;
        }

        //----------------------------------------------
        // Init / Remove
        //----------------------------------------------

        public void Init(Vector2 pos, Transform parent, string character, int charIndex)
        {
            m_scrolls = 0;
            m_characterIndex = charIndex;
            // The node is parented under the carousel, so SetX and the scroll bounds work in the
            // carousel's local space.
            m_node = Game.Entities.Spawn("grabNode", "tplCharSelect", pos) as GrabNode;
            m_node.Transform.parent = parent;

            if (character.NotNull())
            {
                Character c = Game.Entities.Spawn("character", character, pos) as Character;
                c.ForceAttach(m_node);
            }
        }

        public bool HasCharacter()
        {
            return m_node.Grabber.NotNull();
        }

        //----------------------------------------------
        // Selection functionality
        //----------------------------------------------

        public void ChangeScroll(int change)
        {
            m_scrolls += change;
            if (m_node.Grabber.NotNull())
            {                
                // The old character is despawned and detached here; WrapNode then spawns the
                // replacement.
                m_node.Grabber.Despawn();
                m_node.Detach();
            }
        }

        public void SetCharacter(string character)
        {
            if (character.NotNull())
            {                
                // Spawns the character half a unit below the node before attaching it.
                Character c = Game.Entities.Spawn("character", character, m_node.Transform.position + new Vector3(0f, -0.5f, 0f)) as Character;
                c.ForceAttach(m_node);
            }
        }

        public void SetX(float x)
        {
            m_node.Transform.SetLocalPosX(x);
        }

        //----------------------------------------------
        // Clean up template
        //----------------------------------------------
        internal void Release()
        {
            if (m_node.NotNull())
            {
                if (m_node.Grabber.NotNull())
                {
                    m_node.Grabber.Despawn();
                }
                m_node.Despawn();
                // The reference is cleared so that a second Release skips the despawn.
                m_node = null;
            }
        }
    }
}
