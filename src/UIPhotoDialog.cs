/*
 * Shows a captured render texture as a photo card that slides down into view while a "develop"
 * fade plays over it, and can share the photo as an image with text. Calling Show while the card
 * is already open swaps the image and replays the fade without sliding in again. Hide slides the
 * card up and, once that finishes, releases the texture reference and deactivates the object.
 * Losing application focus also hides the card.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPhotoDialog : MonoBehaviour
{
    #region Properties
	[SerializeField] private RawImage m_displayImage;
	[SerializeField] private RectTransform m_developFade;
	[SerializeField] private RectTransform m_dialogContainer;
    [SerializeField] private RectTransform m_photoOffset;
	[SerializeField] private string m_cameraSound;

    private Vector2 m_originalPosition;
    private LTDescr m_tween;
    private LTDescr m_fadeTween;
    private RenderTexture m_image;
    private string m_shareText;
    #endregion

    #region Awake/Update
    private void Awake()
    {
        // The resting position, used as the slide target and for working out the off-screen start
        // point.
        this.m_originalPosition = this.m_dialogContainer.anchoredPosition;
    }
    #endregion

    #region Button Handling
    public void Show(RenderTexture image, string shareText)
    {
        m_shareText = shareText;
        m_image = image;
        // Each photo gets a random horizontal offset between -40 and 40 and a tilt between -6 and
        // 6 degrees.
        this.m_photoOffset.anchoredPosition = new Vector2(Random.Range(-40f, 40f), -77);
        this.m_photoOffset.SetAbsoluteRotZ(Random.Range(-6f, 6f));

        this.m_displayImage.texture = image;
        
        Sound.Play(m_cameraSound);
        
        // Cancels the previous fade so that two fades do not fight over the overlay alpha.
        if(m_fadeTween != null)
        {
            m_fadeTween.cancel();
        }
        
        m_fadeTween = LeanTween.alpha(m_developFade, 0, 1)
            .setFrom(1)
            .setOnComplete(OnFlashComplete)
            .setEase(LeanTweenType.easeOutQuad);
        
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);

            TranstitionIn();

            Game.UI.PlayWhooshSound();
            LeanTween.delayedCall(0.07f, Game.UI.PlayBounceSound);
        }
    }
    
    private void OnFlashComplete()
    {
        m_fadeTween = null;
    }
    
    private void OnShowComplete()
    {
        this.m_tween = null;
    }
    
    private void TranstitionIn()
    {
        // Places the card one container height above its resting position, then bounces it down
        // into place.
        this.m_dialogContainer.anchoredPosition = new Vector2(this.m_originalPosition.x, this.m_originalPosition.y + this.m_dialogContainer.rect.height);
        
        this.m_tween = LeanTween.move(this.m_dialogContainer, this.m_originalPosition, 0.5f)
            .setEase(LeanTweenType.easeOutBounce)
            .setOnComplete(OnShowComplete);
    }

    private void OnHideComplete()
    {
        m_image = null;
        m_displayImage.texture = null;
        this.gameObject.SetActive(false);
        this.m_tween = null;
    }

    public void Hide()
    {
        if (this.gameObject.activeSelf)
        {
            LeanTween.move(this.m_dialogContainer, new Vector2(this.m_originalPosition.x, this.m_originalPosition.y + this.m_dialogContainer.rect.height), 0.6f)
                .setEase(LeanTweenType.easeInQuint)
                .setOnComplete(OnHideComplete);

            LeanTween.delayedCall(0.15f, Game.UI.PlayWhooshOutSound);

            Game.UI.Pachinko.ShowRetakeIcon(false);
            Game.UI.CharacterSelect.ShowRetakeIcon(false);
        }
    }

    public void Share()
    {
        // ReadPixels copies from the active render texture. So m_image is made active for the
        // copy, and the previous active texture is restored afterwards. m_image is null after Hide
        // completes, so this needs a Show first.
        RenderTexture cachedRender = RenderTexture.active;

        Texture2D image = new Texture2D(m_image.width, m_image.height, TextureFormat.RGB24, false);
        RenderTexture.active = m_image;
        image.ReadPixels(new Rect(0, 0, m_image.width, m_image.height), 0, 0);
        RenderTexture.active = cachedRender;

        NativeUtils.ShareScreenie(m_shareText, image);
    }

    public void OnApplicationFocus(bool focus)
    {
        if(!focus)
        {
            Hide();
        }
    }
    #endregion
}
