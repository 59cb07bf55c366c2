using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Character-select page strip with left/right buttons, page dots, a title and a photo button.
/// </summary>
public class UIScroller : MonoBehaviour
{
    // ( magnitude * rectTransform width / number of pages ) gives you the required arbitrary magic number that makes the screen movement equal touch movement
    const float MATTYS_MAGIC_EIGHTY = 80;


    [SerializeField]
    UICharacterSelectBacking[] m_rects;

    [SerializeField]
    GameObject m_retakeIcon;
    
    [SerializeField]
    Text m_pageTitle;

   
    [SerializeField]
    UIDotNavigation m_dots;
        

    public UIButton m_buttonLeft;
    public UIButton m_buttonRight;
    public UIButton m_photoButton;

    public UIDotNavigation Dots { get { return m_dots; } }

    void Update()
    {
        // Page buttons stay locked with one available set, as Show leaves them, and while any
        // character is detached, so the page can't change during that character's movement.
        bool disableButtons = Game.Level.CharSelect.GetNumAvailable() <= 1;
        List<EntityBase>.Enumerator iter;
        if (Game.Entities.GetActiveEntities("character", out iter))
        {
            while (iter.MoveNext())
            {
                Character character = iter.Current as Character;
                if (!character.IsAttached)
                {
                    disableButtons = true;
                    break;
                }
            }
        }
        m_buttonLeft.interactable = !disableButtons;
        m_buttonRight.interactable = !disableButtons;
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        ShowRetakeIcon(false);
        // Paging is pointless with only one available character, so both buttons start disabled.
        m_buttonRight.interactable = m_buttonLeft.interactable = Game.Level.CharSelect.GetNumAvailable() > 1;
    }

    public void ShowRetakeIcon(bool visible = true)
    {
        m_retakeIcon.SetActive(visible);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }


    public void SetPos(int index, float distance)
    {
        // distance is measured in page widths. For example, 1.0 on a 600-wide rect gives an x of
        // 600.
        float absDist = distance * m_rects[index].Transform.sizeDelta.x;
        m_rects[index].Transform.anchoredPosition = new Vector2(absDist, m_rects[index].Transform.anchoredPosition.y);
    }

    internal void SetPage(int page, string title)
    {
        if (m_dots.NotNull())
        {
            m_dots.SetSelectedPage(page);
        }
        if (m_pageTitle)
        {
            m_pageTitle.SetLocalisionTerm(title);
        }
    }

    internal void SetPageTexture(int pageIndex, CharacterSet currentSet)
    {
        m_rects[pageIndex].SetBacking(currentSet);
    }

    /// <summary>
    /// Two backings take turns. The one farther from the centre is offscreen, so it is the one that
    /// gets the next set's texture.
    /// </summary>
    void SetNextPageTexture(CharacterSet nextSet)
    {
        UICharacterSelectBacking next = m_rects[0];
        if (m_rects[1].Transform.localPosition.x.Abs() > m_rects[0].Transform.localPosition.x.Abs())
        {
            next = m_rects[1];
        }
        next.SetBacking(nextSet);
    }

    public void TakeScreenie()
    {
        ShowRetakeIcon();
        Game.UI.DoPhotoFlash();
        string shareText = null;
        RenderTexture texture = Game.Level.CharSelect.TakeScreenie(ref shareText);
        // shareText is filled in by TakeScreenie through the ref and can stay null.
        Game.UI.PhotoDialog.Show(texture, shareText);//easy peasey lemon squeezey
    }
}
