/*
 * A purchases screen that hides itself straight away whenever any offer completes successfully.
 * Otherwise, Dismiss closes it through the UI screen switch with no target screen.
 */
using UnityEngine;

public class UIPurchases : UIScreen
{
    private void Awake()
    {
        Game.Offers.OnOfferCompleted += OnOfferComplete;
    }

    private void OnOfferComplete(bool success, OfferManager.OfferBase offer)
    {
        if(success)
        {
            Dismiss(true);
        }
    }
    
    public void Dismiss(bool instantTransition = false)
    {
        if (!instantTransition)
        {
            Game.UI.SwitchScreen(this, null);
        }
        else
        {
            Hide();
        }
    }
}
