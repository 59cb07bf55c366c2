/*
 * Inspector-editable values with no behaviour of their own: a title, message and three button
 * strings, an integer interval and an Android rating URL.
 */
using UnityEngine;

[System.Serializable]
public class RateMeSettings
{
    [SerializeField]
    public string title = "RATE_OUR_GAME";

    [SerializeField]
    public string message = "RATE_QUESTION";

    [SerializeField]
    public string buttonOk = "OK";

    [SerializeField]
    public string buttonLater = "NOT_NOW";

    [SerializeField]
    public string buttonNo = "NEVER";

    [SerializeField]
    public int requestInterval = 40;

    [SerializeField]
    public string androidRateUrl = "market://details?id=com.example.app";
}
