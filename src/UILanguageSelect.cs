/*
 * An options sub-screen that switches the string table's language and goes back to options.
 */
using UnityEngine;


using UnityEngine.UI;

public class UILanguageSelect : UIScreen
{
    public void SetLanguage(string language)
    {
        StringTable.SetLanguage(language);
    }

    public void OnClickedBack()
    {
        Game.UI.SwitchScreen(this, Game.UI.Options);
    }
}
