/*
 * Every frame, sets the inherited timer text to the time left until new prizes.
 */
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Text))]
public class UITimeTillNewPrizes : UITimerText
{ 
    void Update()
    {
        Set(Game.Offers.GetTimeTillRolloverNewPrizes());
    }
}
