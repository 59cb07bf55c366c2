/*
 * A credits screen that owns one character render object while it is shown: Show instantiates it
 * from a prefab, and Hide releases and destroys it. The other handlers pass stored social handles
 * and a page id to NativeUtils, and back returns to the options screen.
 */
using UnityEngine;

public class UICredits : UIScreen
{
    [SerializeField]
    private CreditsRender m_characterRenderPrefab = null;

    private CreditsRender m_characterRender = null;
    
    [SerializeField]
    private string m_twitterDean = "exampleDevOne";
    
    [SerializeField]
    private string m_twitterMatt = "exampleDevTwo";
    
    [SerializeField]
    private string m_twitterZander = "exampleDevThree";

    [SerializeField]
    private string m_facebookUser = "000000000000000";

    public override void Show()
    {
        base.Show();

        if (m_characterRenderPrefab.NotNull())
        {
            // Each Show makes a new instance. Hide clears the reference afterwards, so the next
            // Show starts fresh.
            m_characterRender = Instantiate(m_characterRenderPrefab);
        }
    }

    public override void Hide()
    {
        base.Hide();

        if (m_characterRender.NotNull())
        {
            // Release is called while the object still exists, before Destroy removes it.
            m_characterRender.Release();
            Destroy(m_characterRender.gameObject);
            m_characterRender = null;
        }
    }

    private void Start()
    {
        
    }

    #region Output functions

    public void FollowDean()
    {
        NativeUtils.FollowTwitter(m_twitterDean);
    }

    public void FollowMatt()
    {   
        NativeUtils.FollowTwitter(m_twitterMatt);
    }
    
    public void FollowZander()
    {   
        NativeUtils.FollowTwitter(m_twitterZander);
    }

    public void FacebookPage()
    {
        NativeUtils.FollowFacebook(m_facebookUser);
    }

    public void OnClickedBack()
    {
        // Hands control from this screen to the options screen through the UI manager.
        Game.UI.SwitchScreen(this, Game.UI.Options);
    }

    #endregion OutputFunctions

}
