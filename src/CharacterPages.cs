/*
 * Runs the character-select carousel. Any number of unlocked character sets is shown through three
 * recycled `CharacterPage` objects, each holding five `SelectionSlot`s. A slot spawns its grab
 * node and character only while near the camera, and despawns them once it scrolls away.
 * `FixedUpdate` drives the scroll toward the target page. When the rounded page changes, the page
 * left behind jumps three page widths ahead and is refilled with the next set. A character
 * arriving from play is first steered onto a free node of the centre page. Expected call order is
 * `Init`, `PostInit`, then `InitSession`/`ReleaseSession` pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class CharacterPages : MonoBehaviour
{
    /// <summary>
    /// One position on a page. The node and character exist only while the slot is on screen, and
    /// are created on the visible transition in `CheckOnScreen`.
    /// </summary>
    public class SelectionSlot
    {
        public GrabNode m_node;
        
        /// <summary>
        /// Extra margin in world units beyond the camera's east and west bounds before a slot
        /// counts as off screen.
        /// </summary>
        const float OFF_SCREEN_DIST = 3.0f;
        string m_char;
        bool m_unlocked;
        Transform m_parent;
        /// <summary>
        /// Marks the slot kept for the arriving character, so no character is spawned there. It is
        /// cleared in `OffScreen`, so it applies only to the slot's first stay on screen.
        /// </summary>
        bool m_freeSlot;
        bool m_offScreen = true;
        Vector2 m_pos = Vector2.zero;
        public int m_slotIndex;
        
        public string GetCharacter()
        {
            return m_char;
        }

        public void Init(Vector2 pos, Transform parent, int slotIndex)
        {
            m_pos = pos;
            m_parent = parent;
            m_slotIndex = slotIndex;
        }

        public bool HasCharacterAttached()
        {
            // A slot counts as occupied only when its node exists and something is grabbing it.
            return m_node.NotNullOrDespawned() && m_node.Grabber.NotNull();
        }

        public void SetCharacter(string character, bool unlocked, bool freeSlot)
        {
            m_unlocked = unlocked;
            m_char = character;
            // Resetting to off screen makes the next `CheckOnScreen` that finds the slot visible
            // run `OnScreen` for the new character.
            m_offScreen = true;
            m_freeSlot = freeSlot;
        }

        public void RespawnCharacter()
        {
            if(m_node.NotNullOrDespawned())
            {
                // Spawns the character half a unit below the node, then attaches it.
                Character chr = Game.Entities.Spawn("character", m_char, m_node.Transform.position + new Vector3(0.0f, -0.5f, 0.0f)) as Character;
                if(chr.NotNullOrDespawned())
                {
                    chr.ForceAttach(m_node);
                }
            }
        }

        void OnScreen()
        {
            if (m_node.IsNullOrDespawned())
            {
                // Locked characters use a different node template. The node is parented to the
                // page container so it moves with the scroll. Odd and even slots sort differently
                // to match their staggered heights.
                m_node = Game.Entities.Spawn("grabNode", m_unlocked ? "tplCharSelect" : "tplCharSelectLocked", m_parent.position + m_pos.ToVector3()) as GrabNode;
                m_node.Transform.SetParent(m_parent);
                m_node.SetSorting(m_slotIndex.IsOdd() ? GrabNode.SetSortingType.ODD : GrabNode.SetSortingType.EVEN);
            }

            // No character is spawned for the reserved free slot, an empty slot, or when the live
            // player already uses this character's template.
            if (!m_freeSlot && m_char.NotNull())
            {
                if(Game.Player==null || Game.Player.Template.name != m_char)
                {
                    Character chr = Game.Entities.Spawn("character", m_char, m_node.Transform.position + new Vector3(0.0f, -0.5f, 0.0f)) as Character;
                    if (chr.NotNullOrDespawned())
                    {
                        if (!m_unlocked)
                        {
                            // Locked characters are shown as a silhouette but are still attached.
                            chr.SpecialMode = Character.SpecialModeType.SILLOUETTE;
                        }
                        chr.ForceAttach(m_node);
                    }
                }
            }
        }

        void OffScreen()
        {
            if (m_node.NotNullOrDespawned() )
            {
                // Any attached character is despawned and detached before the node itself is
                // despawned.
                if(m_node.Grabber.NotNull())
                {
                    m_node.Grabber.Despawn();
                    m_node.Detach();
                }
                
                m_node.Despawn();
            }
            m_node = null;
            m_freeSlot = false;
        }

        internal void Release()
        {
            OffScreen();
        }

        internal void CheckOnScreen()
        {
            // Only the horizontal position is tested. With camera bounds -5 to 5, the slot is off
            // screen when its x is below -8 or above 8.
            float screenPos = m_parent.position.x + m_pos.x;
            bool offScreen = screenPos < Game.Camera.BoundWest - OFF_SCREEN_DIST || screenPos > Game.Camera.BoundEast + OFF_SCREEN_DIST;

            // Spawning and despawning happen only when the state changes, not on every call.
            if(offScreen != m_offScreen)
            {
                if(offScreen)
                {
                    OffScreen();
                }
                else
                {
                    OnScreen();
                }
            }

            m_offScreen = offScreen;
        }

        internal GrabNode GetNode()
        {
            return m_node;
        }
    }

    /// <summary>
    /// One of the three reusable pages. It owns a container object whose x is scroll plus this
    /// page's offset.
    /// </summary>
    public class CharacterPage
    {
        public CharacterPage(Transform trans)
        {
            Init(trans);
        }


        /// <summary>
        /// Horizontal gap between neighbouring slots.
        /// </summary>
        float SPACING = 1.4f;
        const float BASE_Y = 0.2f;
        const float STAGGER_Y = -1.4f;

        GameObject m_container;
        float m_offset = 0.0f;
        public float Offset
        {
            get
            {
                return m_offset;
            }
        }

        SelectionSlot[] m_slots = new SelectionSlot[5];


        public void Init(Transform trans)
        {
            m_container = new GameObject("page");
            m_container.transform.SetParent(trans, false);
            for (int i = 0; i < m_slots.Length; ++i)
            {
                m_slots[i] = new SelectionSlot();
            }
        }

        public void InitSession()
        {
            for (int i = 0; i < m_slots.Length; ++i)
            {
                // Even slots sit at y 0.2 and odd ones at -1.4. With five slots and integer
                // division giving 2, x = (i - 2) * 1.4, which gives -2.8, -1.4, 0, 1.4 and 2.8.
                float y = i % 2 == 0 ? BASE_Y : STAGGER_Y;


                float x = (i - m_slots.Length / 2) * SPACING;
                m_slots[i].Init(new Vector2(x, y), m_container.transform, i);
            }
        }

        public void SetCharacterPage(CharacterSet set, string freeSlotCharacter)
        {
            for(int i = 0; i < m_slots.Length; ++i)
            {
                string charName = set.GetCharacter(i);
                if(charName.NotNullOrEmpty())
                {
                    // A slot is reserved as free when its character matches the arriving
                    // character's id.
                    m_slots[i].SetCharacter(charName, Game.Inventory.IsCharacterUnlocked(charName), (charName == freeSlotCharacter));
                }
                else
                {
                    // An empty name leaves the slot with no character and locked.
                    m_slots[i].SetCharacter(null, false, false);
                }
            }
        }

        internal void SetOffset(float offset)
        {
            m_offset = offset;
        }

        internal void ShiftOffset(float shift)
        {
            m_offset += shift;
        }

        internal void SetScroll(float scroll)
        {
            // Moves the page, then lets each slot spawn or despawn by its new position.
            m_container.transform.SetLocalPosX(scroll + m_offset);
            for (int i = 0; i < m_slots.Length; ++i)
            {
                m_slots[i].CheckOnScreen();
            }
        }

        internal void Release()
        {
            for (int i = 0; i < m_slots.Length; ++i)
            {
                m_slots[i].Release();
            }
        }

        /// <summary>
        /// Returns the node of the first slot with no attached character. That node can be null if
        /// the slot is off screen; null is also returned when all five are taken.
        /// </summary>
        internal GrabNode GetFreeNode()
        {
            for(int i = 0; i < m_slots.Length; ++i)
            {
                if(!m_slots[i].HasCharacterAttached())
                {
                    return m_slots[i].GetNode();
                }
            }

            return null;
        }

        internal void RespawnOnEmpty(CharacterTemplate characterTemplate)
        {
            for (int i = 0; i < m_slots.Length; ++i)
            {
                // Only slots showing this template that have lost their character are refilled.
                if(m_slots[i].GetCharacter() == characterTemplate.Id && !m_slots[i].HasCharacterAttached())
                {
                    m_slots[i].RespawnCharacter();
                }
            }
        }

        internal void OnTakePhoto()
        {
            for(int i = 0; i < m_slots.Length; ++i)
            {
                if(m_slots[i].HasCharacterAttached())
                {
                    // Every attached character reacts to the photo stimulus.
                    m_slots[i].m_node.Grabber.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_PHOTO);    
                }
            }
        }
    }
    


    /// <summary>
    /// Pages are 9 units apart and there are three pages, so a recycled page jumps 27 units.
    /// </summary>
    const float PAGE_WIDTH = 9.0f;
    const int NUM_ACTUAL_PAGES = 3;
    
    CharacterPage[] m_pages = new CharacterPage[NUM_ACTUAL_PAGES];

    
   
    [SerializeField]
    ScreenshotCamera m_screenieCam;
    [SerializeField]
    Text m_screenieTextName;
    [SerializeField]
    Text m_screenieTextInfo;
    [SerializeField]
    Image m_screenieBGTex;
    [SerializeField]
    Image m_screenieDetail;
    [SerializeField]
    Image m_screenieVignette;

    float m_scroll;
    float m_scrollSpeed;
    /// <summary>
    /// Unbounded page number from rounding the scroll; the set shown is wrapped from it.
    /// </summary>
    int m_page;
    /// <summary>
    /// Page the scroll heads toward, moved by the arrow buttons.
    /// </summary>
    int m_targetPage;
    /// <summary>
    /// Which of the three page objects is currently in the middle.
    /// </summary>
    int m_centerPageIndex;
    /// <summary>
    /// The previous player character, dropped onto a free node. Scrolling and arrow buttons wait
    /// until it lands.
    /// </summary>
    Character m_characterLanding;
    [SerializeField]
    float m_speedMax = 20.0f;
    List<CharacterSet> m_availableSets = new List<CharacterSet>();

    void Awake()
    {

    }
    public void InitSession()
    {
        // The previous player is kept as the arriving character, and the game's player is cleared.
        m_characterLanding = Game.Player;
        Game.Instance.SetPlayer(null);
        gameObject.SetActive(true);
        List<CharacterSet> sets = Game.Inventory.CharacterSets;
        m_availableSets.Clear();

        // The dots are indexed by every set, but only sets with unlocked characters go into
        // `m_availableSets`.
        Game.UI.CharacterSelect.Dots.SetNumPages(sets.Count);
        for (int i = 0; i < sets.Count; ++i)
        {
            if (sets[i].HasUnlockedCharacters())
            {
                m_availableSets.Add(sets[i]);
                Game.UI.CharacterSelect.Dots.SetPageState(i, UIDotNavigation.DotStateType.AVAILABLE);
            }
            else
            {
                Game.UI.CharacterSelect.Dots.SetPageState(i, UIDotNavigation.DotStateType.UNAVAILABLE);
            }
        }
        
        string selected = Game.Instance.GetSelectedCharacter();
        // Finds the available set holding the selected character. If none holds it, j ends at the
        // count of available sets.
        int j = 0;
        for (; j < m_availableSets.Count; ++j)
        {
            if (m_availableSets[j].HasCharacter(selected))
            {
                break;
            }
        }

        m_centerPageIndex = NUM_ACTUAL_PAGES / 2;
        m_targetPage = m_page = j;
        SetDotNav();
        // Page p is centred when the scroll is -9p.
        m_scroll = -m_page * PAGE_WIDTH;

        for (int i = 0; i < m_pages.Length; ++i)
        {
            m_pages[i].InitSession();

            // With m_page 2, offsets are 9, 18 and 27; with the scroll at -18, the containers sit
            // at -9, 0 and 9, so page object 1 is centred.
            m_pages[i].SetOffset(PAGE_WIDTH * ((m_page) + (i - 1)));
            var set = m_availableSets[ExtensionsInt.Wrap(m_page + (i - 1), 0, m_availableSets.Count)];
            // Only the initial pages reserve a free slot for the arriving character; `ShiftPages`
            // passes null.
            m_pages[i].SetCharacterPage(set, m_characterLanding != null ? m_characterLanding.Template.Id : null);

            Game.UI.CharacterSelect.SetPageTexture(i, set);
        }
        SetPagePositions();
    }

    public void ReleaseSession()
    {
        gameObject.SetActive(false);

        for (int i = 0; i < m_pages.Length; ++i)
        { 
            m_pages[i].Release();
        }
    }

    public void Init()
    {
        gameObject.SetActive(false);
       
        for (int i = 0; i < m_pages.Length; ++i)
        {
            m_pages[i] = new CharacterPage(transform);
        }
    }

    public void PostInit()
    {
        Game.UI.CharacterSelect.m_buttonLeft.onClick.AddListener(OnButtonLeft);
        Game.UI.CharacterSelect.m_buttonRight.onClick.AddListener(OnButtonRight);
    }

    void OnButtonLeft()
    {
        // Ignored while a character is landing. The target may lead the current page by at most
        // two: a press is accepted only when the gap is 0 or 1.
        if (m_characterLanding == null && Mathf.Abs(m_targetPage - m_page) < 2)
        {
            ShiftTargetPage(-1);
        }
    }

    void OnButtonRight()
    {
        if (m_characterLanding == null && Mathf.Abs(m_targetPage - m_page) < 2)
        {
            ShiftTargetPage(1);
        }
    }

    void ShiftTargetPage(int shift)
    {
        m_targetPage += shift;
    }   

    public void Scroll(float scrollAmount)
    {
        m_scroll += scrollAmount;
        // For example, a scroll of -13 gives 1.44 and rounds to page 1, while -14 gives 1.56 and
        // rounds to page 2.
        SetPage((-m_scroll / PAGE_WIDTH).RoundToClosestInt());
    }

    void FixedUpdate()
    {
        if(m_characterLanding.NotNullOrDespawned())
        {
            // While falling, the character is steered to the centre page's first free node.
            // Landing ends once it attaches or no free node exists. During landing the scroll
            // speed is left untouched.
            if (!m_characterLanding.IsAttached)
            {
                var currentPage = m_pages[m_centerPageIndex];
                GrabNode node = currentPage.GetFreeNode();
                if (node.NotNull())
                {
                    m_characterLanding.SetFallTarget((Vector2)node.Transform.position);    
                }
                else
                {
                    m_characterLanding = null;
                }
            }
            else
            {
                m_characterLanding = null;
            }
        }
        else
        {
            PagedScrolling();

            // The speed is capped at ±`m_speedMax`, 20 units per second by default.
            m_scrollSpeed = m_scrollSpeed.Clamp(-m_speedMax, m_speedMax);
        }
        

        float scrollAmount = m_scrollSpeed * Time.deltaTime;

        // Near-zero movement snaps to zero, and the photo button is only enabled while the
        // carousel is still.
        if (scrollAmount.Abs() < 0.001f)
        {
            scrollAmount = 0.0f;
            Game.UI.CharacterSelect.m_photoButton.EnableButton();
        }
        else
        {
            Game.UI.CharacterSelect.m_photoButton.DisableButton();
        }
        

        Scroll(scrollAmount);
        for (int i = 0; i < m_pages.Length; ++i)
        {
            // The UI gets each page's position in page widths, 0 meaning centred.
            Game.UI.CharacterSelect.SetPos(i, (m_pages[i].Offset + m_scroll) / PAGE_WIDTH);
        }

        SetPagePositions();

        if(Game.Session.NormalMode || Game.Session.PrizeWheelMode)
        {
            // In normal or prize-wheel mode, the session ends and the UI hides once the carousel's
            // y plus 2.2 reaches the camera's southern bound.
            if (transform.position.y + 2.2f <= Game.Camera.BoundSouth)
            {
                ReleaseSession();
                Game.UI.CharacterSelect.Hide();
            }

        }
    }

    void Update()
    {

        
    }

    void PagedScrolling()
    {
        m_scrollSpeed = 0.0f;
        // The speed is ten times the remaining distance. Heading to page 1 from a scroll of 0
        // gives (-9 - 0) * 10 = -90, which `FixedUpdate` clamps to -20. The result is a fast start
        // that slows near the target.
        float target = -m_targetPage * PAGE_WIDTH;

        m_scrollSpeed = target - m_scroll;
        m_scrollSpeed *= 10.0f;
    }



    void SetPage(int page)
    {
        if (page != m_page)
        {
            // `m_page` is updated before `SetDotNav` and `ShiftPages`, which both read it.
            int direction = page - m_page;
            m_page = page;
            SetDotNav();
            ShiftPages(direction);
        }
    }

    void SetDotNav()
    {
        int setIndex;
        CharacterSet set = GetCurrentSet(out setIndex);
        Game.UI.CharacterSelect.SetPage(setIndex, set.DisplayName);
    }

    void ShiftPages(int direction)
    {
        // Picks the page on the trailing side, moves it three widths along and refills it with the
        // set beyond the new page. For example, with centre 1 and direction +1, page object 0
        // jumps 27 units right, takes set m_page + 1, and the centre becomes 2.
        int index = ExtensionsInt.Wrap(m_centerPageIndex - direction, 0, NUM_ACTUAL_PAGES);
        m_pages[index].ShiftOffset(PAGE_WIDTH * NUM_ACTUAL_PAGES * direction);
        int set = ExtensionsInt.Wrap(m_page + direction, 0, m_availableSets.Count);
        m_pages[index].SetCharacterPage(m_availableSets[set], null);
        Game.UI.CharacterSelect.SetPageTexture(index, m_availableSets[set]);
        m_centerPageIndex += direction;
        m_centerPageIndex = ExtensionsInt.Wrap(m_centerPageIndex, 0, NUM_ACTUAL_PAGES);
    }

    void SetPagePositions()
    {
        for(int i = 0; i < m_pages.Length; ++i)
        {
            m_pages[i].SetScroll(m_scroll);
        }
    }

    public void OnMouseUp()
    {
        
    }

    public void OnMouseDrag()
    {
        
    }

    internal void RespawnOnEmpty(CharacterTemplate characterTemplate)
    {
        // Refilling is skipped while the carousel is still moving between pages.
        if (m_targetPage == m_page)
        {
            m_pages[m_centerPageIndex].RespawnOnEmpty(characterTemplate);
        }
    }

    internal int GetNumAvailable()
    {
        return m_availableSets.Count;
    }

    CharacterPage GetCurrentPage()
    {
        return m_pages[m_centerPageIndex];
    }

    CharacterSet GetCurrentSet(out int setIndex)
    {
        // The set index is wrapped from the unbounded page number.
        setIndex  = ExtensionsInt.Wrap(m_page, 0, m_availableSets.Count);
        return m_availableSets[setIndex];
    }

    /// <summary>
    /// Reused for every share message. When the share string is missing, `shareString` gets
    /// whatever the builder last held, which is empty on first use.
    /// </summary>
    StringBuilder m_shareTextBuild = new StringBuilder(128);
    public RenderTexture TakeScreenie(ref string shareString)
    {
        int setIndex;
        CharacterSet set = GetCurrentSet(out setIndex);
        // Characters on the current page react before the capture is requested.
        GetCurrentPage().OnTakePhoto();
        if (m_screenieTextName.NotNull())
        {
            m_screenieTextName.SetLocalisionTerm(set.DisplayName);
            m_screenieTextName.color = set.TextColor;
            m_screenieTextName.GetComponent<Outline>().effectColor = set.TextOutlineColor;
        }

        // Shows how many of the set's characters are unlocked out of its total, also used in the
        // share message.
        string unlocked = set.NumUnlockedCharacters().ToString();
        string max = set.GetNumCharacters().ToString();
        if (m_screenieTextInfo.NotNull())
        {
            m_screenieTextInfo.text = string.Format("{0} / {1}", unlocked, max);
            m_screenieTextInfo.color = set.TextColor;
            m_screenieTextInfo.GetComponent<Outline>().effectColor = set.TextOutlineColor;
        }

        string shareStr = StringTable.GetString("GAME/SHARE_CHARACTERSET_MSG");
        if (shareStr.NotNullOrEmpty())
        {
            m_shareTextBuild.Clear();
            m_shareTextBuild.AppendFormat(shareStr, StringTable.Localise(set.DisplayName).ToTitleCase(), unlocked, max);
        }

        shareString = m_shareTextBuild.ToString();

        if(m_screenieBGTex.NotNull() && set.BgTex.NotNull())
        {
            m_screenieBGTex.sprite = set.BgTex;
        }

        if (m_screenieDetail.NotNull() && set.BgDetail.NotNull())
        {
            m_screenieDetail.sprite = set.BgDetail;
            m_screenieDetail.color = set.Color;
        }

        // The vignette colour is applied only when the set has a background texture.
        if(m_screenieVignette.NotNull() && set.BgTex.NotNull())
        {
            m_screenieVignette.color = set.VignetteColor;
        }


        // The capture is started with a callback, and the camera's image is returned straight
        // away.
        m_screenieCam.TakeScreenie(OnScreenieComplete);
        return m_screenieCam.GetImage();
    }

    void OnScreenieComplete()
    {
    }

    internal void ReleaseScreenShot()
    {
        m_screenieCam.Release();
    }
}
