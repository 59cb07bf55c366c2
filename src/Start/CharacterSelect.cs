using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The character select screen's parts: the page backings that scroll with the pages and the
/// page dots (its left, right and photo buttons are filled in with the screen), and the title's
/// characters button in the holder that the title shows once a second character is unlocked.
/// </summary>
internal static class CharacterSelect
{
    const int PAGES = 3;

    internal static void Screen(UIScroller scroller, UITitle title)
    {
        object[] rects = new object[PAGES];
        object[] dots = new object[PAGES];
        GameObject dotHolder = ((UIDotNavigation)scroller.Get("m_dots")).gameObject;
        for (int i = 0; i < PAGES; i++)
        {
            rects[i] = Build.UIChild(scroller.gameObject, "backing" + i, 640f, 1136f).Add<UICharacterSelectBacking>().Fill();
            dots[i] = Build.UIChild(dotHolder, "dot" + i, 20f, 20f).Add<Image>();
        }
        scroller.Set("m_rects", rects);
        dotHolder.GetComponent<UIDotNavigation>().Set("m_dots", dots);

        GameObject holder = Build.UIChild(title.gameObject, "charactersHolder");
        ((Component)title.Get("m_characters")).transform.SetParent(holder.transform, false);
    }
}
