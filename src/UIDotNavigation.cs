/*
 * A row of page indicator dots. SetNumPages shows the first numDots dots and resets their colour,
 * scale and state. SetPageState shrinks a dot to mark it unavailable. SetSelectedPage colours the
 * chosen page, counting only available dots.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDotNavigation : MonoBehaviour
{
    public enum DotStateType
	{
		AVAILABLE,
		UNAVAILABLE,
	}

    [SerializeField]
    private Image[] m_dots = null;

    [SerializeField]
    private Color m_colorSelected = Color.white;

    [SerializeField]
    private Color m_colorUnselected = Color.white;

	private DotStateType[] m_states;

    public void SetNumPages(int numDots)
    {
		// A new array leaves every dot AVAILABLE, the enum's first value. SetPageState indexes
		// this array, so SetNumPages must run before it.
		m_states = new DotStateType[m_dots.Length];

        for(int i = 0; i < m_dots.Length; ++i)
        {
            m_dots[i].gameObject.SetActive(i < numDots);
            m_dots[i].color = m_colorUnselected;
            m_dots[i].rectTransform.localScale = Vector3.one;
        }
    }

    public void SetSelectedPage(int page)
    {
		for (int i = 0; i < m_dots.Length; ++i)
		{
			if (m_states != null && m_states [i] == UIDotNavigation.DotStateType.UNAVAILABLE) {
				// Unavailable dots are skipped and push the target one slot on, and their colour
				// is left unchanged. For example, with dot 1 unavailable, page 1 selects dot 2.
				page++;
			}
			else
			{
				m_dots[i].color = ((page == i) ? m_colorSelected : m_colorUnselected);
			}
		}
    }

	public void SetPageState(int page, UIDotNavigation.DotStateType state)
	{
		m_states [page] = state;
		m_dots[page].rectTransform.localScale = ((state == UIDotNavigation.DotStateType.AVAILABLE) ? new Vector3(1f, 1f, 1f) : new Vector3(0.4f, 0.4f, 1f));
	}
}
