using System;
using UnityEngine;

/// <summary>
/// A camera, off by default, that renders once into a new RenderTexture per screenie. The texture
/// exists at once; the camera fills it at the end of the frame, and onComplete runs on the next
/// frame. Each screenie is kept until Release or the next TakeScreenie.
/// </summary>
public class ScreenshotCamera : MonoBehaviour
{
    [SerializeField] private Camera m_camera;

    private RenderTexture m_image;
    private Action m_onComplete;
    private float m_takenTime;

    void Awake()
    {
        m_camera.enabled = false;
    }

    public void TakeScreenie(Action onComplete)
    {
        Release();
        m_image = new RenderTexture(Screen.width, Screen.height, 24);
        m_camera.targetTexture = m_image;
        m_camera.enabled = true;
        m_onComplete = onComplete;
        m_takenTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        if (m_camera.enabled && Time.realtimeSinceStartup > m_takenTime)
        {
            m_camera.enabled = false;
            if (m_onComplete != null)
            {
                Action onComplete = m_onComplete;
                m_onComplete = null;
                onComplete();
            }
        }
    }

    public RenderTexture GetImage()
    {
        return m_image;
    }

    public void Release()
    {
        m_camera.enabled = false;
        m_camera.targetTexture = null;
        m_onComplete = null;
        if (m_image != null)
        {
            Destroy(m_image);
            m_image = null;
        }
    }
}
