/*
 * Rescales the object uniformly toward a width of XMaxSize hundredths of the screen width in
 * pixels. It runs once in Awake and, unless calulateStartOnly is set, again on every FixedUpdate.
 */
using UnityEngine;

public class XScaleModifayer : MonoBehaviour
{
    public bool scaleDownOnly;
    public bool calulateStartOnly;
    public float XMaxSize = 10.0f;
  
	void Awake ()
    {
        Calculate();
	}

    void FixedUpdate()
    {
        if(!calulateStartOnly)
            Calculate();
    }

    public void Calculate()
    {
        Rect bounds = PreviewScreenUtil.getObjectBounds(gameObject);
        // On a 1080-pixel-wide screen with XMaxSize 10, maxX is 108, so a bounds width of 54
        // doubles the scale.
        float maxX = (Screen.width / 100.0f) * XMaxSize;
        // With scaleDownOnly set, an object already narrower than maxX is left alone, so it can
        // only shrink.
        if (bounds.width < maxX && scaleDownOnly == true)
            return;
        float s = maxX / bounds.width;
        // All three axes are multiplied by the same factor, keeping the object's proportions.
        transform.localScale = transform.localScale * s;
    }
}
