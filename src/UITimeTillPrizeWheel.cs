/*
 * Every frame, sets the inherited timer text to the time left until the prize wheel rolls over.
 */
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Text))]
public class UITimeTillPrizeWheel : UITimerText
{
    void Update()
    {
        Set(Game.Offers.GetTimeTillRolloverPrizeWheel());
    }
}
