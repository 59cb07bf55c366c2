/*
 * Follows a target transform with smoothed movement, using separate rules for pachinko and normal
 * play, and adds shake, nudge and zoom-nudge offsets on a child camera. LateUpdate works out a
 * target, limits large jumps, drives a UI blur overlay from the remaining gap, lerps the stored
 * position toward the target, and then places the transform. Update fades a background color flash
 * set by BackgroundFlash. Some bounds helpers use the child camera's world position, which
 * includes the shake and nudge offsets; others use this object's local position, which does not.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameCamera : MonoBehaviour
{
    protected Transform m_transform;
    protected float m_z;

    private Color m_baseBgCol;
    private Color m_flashCol;
    private float m_flashTime;
    private float m_flashAmount;
    private float m_flashTicker;

    /// <summary>
    /// World y the camera starts at, also used as the lowest y when following in normal play.
    /// </summary>
    private float m_startPos = 4.42f;
    /// <summary>
    /// Gap from position to target at which the blur appears; blur alpha grows linearly and reaches
    /// 1 at m_maxBlurSpeed.
    /// </summary>
    private float m_minBlurSpeed = 15f;
    private float m_maxBlurSpeed = 30f;
    /// <summary>
    /// Largest gap allowed between position and target in one frame; farther targets are pulled in
    /// to this distance.
    /// </summary>
    private float m_maxSpeed = 160f;
    /// <summary>
    /// Horizontal pan starts only once the grabbed player is more than this far from x 0;
    /// m_panAmount scales the excess.
    /// </summary>
    private float m_panThreshold = 2.5f;
    private float m_panAmount = 0.6f;

    /// <summary>
    /// Rising floor for normal play, kept at or above 10 units below the camera's current height.
    /// </summary>
    private float m_minHeight;
    [SerializeField] private GameObject m_collision;
    [SerializeField] private Camera m_camera;
    [SerializeField] private GameObject m_particleColliders;

    /// <summary>
    /// Orthographic size captured in Awake; the zoom nudge multiplies it each frame.
    /// </summary>
    private float m_baseSize = 1f;
    
    private CameraNudge m_nudge = new CameraNudge();
    private CameraShake m_shake = new CameraShake();
    private CameraZoomNudge m_nudgeZoom = new CameraZoomNudge();
    
    private Transform m_target;
    private Vector2 m_position;

    public float StartPos
    {
        get { return m_startPos; }
    }

    public CameraZoomNudge NudgeZoom
    {
        get { return m_nudgeZoom; }
    }

    public Vector2 Position 
    {
        get { return m_position; }
    }

    public Camera Camera
    {
        get { return m_camera; }
    }

    public CameraNudge Nudge
    {
        get { return m_nudge; }
    }
    public CameraShake Shake 
    {
        get { return m_shake; }
    }

    void Awake()
    {
        m_transform = transform;
        m_z = m_transform.localPosition.z;

        // Flashes fade back to this captured color.
        m_baseBgCol = m_camera.backgroundColor;

        m_position = new Vector2(0, m_startPos);

        m_baseSize = m_camera.orthographicSize;        
    }

    public void EnableWalls(bool enable)
    {
        m_collision.gameObject.SetActive(enable);
    }

    public void EnableParticleCollision(bool enable)
    {
        m_particleColliders.SetActive(enable);
    }

    void Update()
    {
        if (m_flashTicker > 0)
        {
            m_flashTicker -= Time.deltaTime;

            // The lerp factor falls from m_flashAmount to 0 as the ticker counts down; for
            // example, time 0.5 and amount 1 give 0.5 after 0.25 seconds.
            m_camera.backgroundColor = Color.Lerp(
                    m_baseBgCol,
                    m_flashCol,
                    m_flashAmount * m_flashTicker / m_flashTime
                );
        }
        else
        {
            m_camera.backgroundColor = m_baseBgCol;
        }
    }

    public void ResetPosition()
    {
        m_position = new Vector2(0, m_startPos);
    }

    public void LateUpdate()
    {
        Vector2 position = m_position;

        // With no target, only x eases toward 0 with factor 0.08 each frame, and y stays put.
        if (m_target)
        {
            Vector2 target = m_target.position;
            // The target's own x is ignored; x moves only through the grabbed-player pan below.
            target.x = 0;

            // Pachinko: an attached player is framed 4 units above; a free player is led by a
            // tenth of its vertical velocity minus 2, never below the wait marker; the result is
            // then held between the win marker and 41.2.
            if (Game.Session.PachinkoMode)
            {
                if (Game.Player != null)
                {
                    if (Game.Player.IsAttached)
                    {
                        target.y += 4f;
                    }
                    else
                    {
                        target.y += (Game.Player.GetRigidbodyVelocity().y * 0.1f);
                        target.y -= 2f;
                    }

                    target.y = Mathf.Max(target.y, Game.Level.CamTargetPachinkoWait.position.y);
                }

                target.y = Mathf.Clamp(target.y, Game.Level.CamTargetPachinkoWin.position.y, 41.2f);
            }
            else
            {
                target.y += 3.5f;

                if (Game.Player != null)
                {
                    if (m_target == Game.Player.transform &&
                        Game.Session.NormalMode && Game.Session.Playing)
                    {
                        // Example: a camera at y 30 raises the floor to 20; the floor only rises
                        // until ResetMinHeight.
                        m_minHeight = Mathf.Max(m_transform.position.y - 10f, m_minHeight);
                        target.y += (Game.Player.GetRigidbodyVelocity().y * 0.05f);
                        // The final y is the largest of the floor, the led target and the start
                        // position.
                        target.y = Mathf.Max(new float[] { m_minHeight, target.y, m_startPos });   
                    }
                    else if (Game.Player.IsGrabbed && m_camera.aspect < 0.65f)
                    {
                        Vector2 playerPos = Game.Player.Transform.position;
                        target.x = Mathf.Max(0f, Mathf.Abs(playerPos.x) - m_panThreshold);
                        target.x *= playerPos.x.Sign() * m_panAmount;
                    }
                }
            }

            // dif keeps the sign for the clamp below; speed is its size, used for the blur.
            float dif = (target.y - position.y);
            float speed = Mathf.Abs(target.y - position.y);

            RawImage blurImage = Game.UI.LevelBlur;
            if (speed > m_minBlurSpeed)
            {
                // Example: a gap of 200 upward moves the target to position plus 160 and caps
                // speed at 160.
                if (speed > m_maxSpeed)
                {
                    target.y = position.y + (m_maxSpeed * dif.Sign());
                    speed = m_maxSpeed;
                }

                if (blurImage.NotNull() && blurImage.gameObject.activeSelf == false)
                {
                    blurImage.gameObject.SetActive(true);                    
                }

                // Example: speed 22.5 gives alpha (22.5 - 15) / 15 = 0.5.
                float alpha = (speed - m_minBlurSpeed) / (m_maxBlurSpeed - m_minBlurSpeed);
                if (blurImage.NotNull())
                {
                    blurImage.color = new Color(1f, 1f, 1f, alpha);

                    float prevY = blurImage.uvRect.y;
                    // Scrolls the blur texture in proportion to speed, so faster moves streak
                    // faster.
                    blurImage.uvRect = new Rect(new Vector2(0f, prevY - (speed * 0.0016f)), blurImage.uvRect.size);
                }
            }
            else if (blurImage.NotNull() && blurImage.gameObject.activeSelf)
            {
                blurImage.gameObject.SetActive(false);                
            }
                        
            // Factor 4.8 times deltaTime, capped at 1 so a long frame snaps to the target instead
            // of overshooting; at 60 fps it is 0.08.
            position.x = Mathf.Lerp(position.x, target.x, (4.8f * Time.deltaTime).ClampToCeiling(1f));
            position.y = Mathf.Lerp(position.y, target.y, (4.8f * Time.deltaTime).ClampToCeiling(1f));            
        }
        else
        {
            if (position.x != 0f)
            {
                position.x = position.x.Lerp(0f, 0.08f);
            }
        }

        m_position = position;

        // The base position goes on this object and the offsets below go on the child camera, so
        // shake and nudge never feed back into m_position.
        transform.SetAbsolutePos2D(position);

        Vector2 locPos = Vector2.zero;

        m_shake.UpdateShake();
        locPos += m_shake.Offset;

        m_nudge.UpdateNudge();
        locPos += m_nudge.Offset;   

        m_nudgeZoom.UpdateNudge();
        m_camera.orthographicSize = m_nudgeZoom.CamSizeMult * m_baseSize;

        // Shifts the view toward the zoom target as the size shrinks; multiplier 0.5 moves it
        // halfway from m_position to the target.
        locPos += (m_nudgeZoom.Target - m_position) * (1 - m_nudgeZoom.CamSizeMult);
        m_camera.transform.SetLocalPos2D(locPos);
    }

    public void ClearShakes()
    {
        m_shake.Clear();
        m_nudge.Clear();
    }

    public void BackgroundFlash(float time, Color col, float amount = 1f)
    {
        m_flashAmount = amount;
        m_flashCol = col;
        m_flashTime = time;
        // The ticker counts down from this time in Update.
        m_flashTicker = m_flashTime;
    }

    public bool InBounds2D(Vector2 pos)
    {
        // Uses the child camera's world position, so shake and nudge offsets move these bounds.
        Vector2 p = m_camera.transform.position;
        return (pos.x > p.x - (m_camera.orthographicSize * m_camera.aspect)
        && pos.x < p.x + (m_camera.orthographicSize * m_camera.aspect)
        && pos.y > p.y - (m_camera.orthographicSize)
        && pos.y < p.y + (m_camera.orthographicSize));
    }

    public bool InBounds2D(float yPos)
    {
        Vector2 p = m_camera.transform.position;

        return (yPos > p.y - m_camera.orthographicSize
            && yPos < p.y + m_camera.orthographicSize);
    }

    public bool InBoundsPadded2D(Vector2 pos, float padding)
    {
        Vector2 p = m_camera.transform.position;
        return (pos.x > p.x - (m_camera.orthographicSize * m_camera.aspect + padding)
        && pos.x < p.x + (m_camera.orthographicSize * m_camera.aspect + padding)
        && pos.y > p.y - (m_camera.orthographicSize + padding)
        && pos.y < p.y + (m_camera.orthographicSize + padding));
    }

    public bool InBoundsPadded2DVertical(float posY, float padding)
    {
        Vector2 p = m_camera.transform.position;
        return (posY > p.y - (m_camera.orthographicSize + padding)
        && posY < p.y + (m_camera.orthographicSize + padding));
    }

    public bool InBounds2D(Vector2 pos, out MapDirection.Bits violatingDir)
    {
        // Uses this object's local position, without shake or nudge offsets; per axis, only one of
        // the two opposite directions can be flagged.
        Vector2 p = m_transform.localPosition;
        violatingDir = MapDirection.Bits.NONE;

        if (pos.x < (p.x - (m_camera.orthographicSize * m_camera.aspect)))
        {
            violatingDir |= MapDirection.Bits.WEST;
        }
        else if (pos.x > (p.x + (m_camera.orthographicSize * m_camera.aspect)))
        {
            violatingDir |= MapDirection.Bits.EAST;
        }

        if (pos.y < (p.y - (m_camera.orthographicSize)))
        {
            violatingDir |= MapDirection.Bits.SOUTH;
        }
        else if (pos.y > (p.y + (m_camera.orthographicSize)))
        {
            violatingDir |= MapDirection.Bits.NORTH;
        }

        return violatingDir == MapDirection.Bits.NONE;
    }

    public float BoundEast
    {
        get
        {
            return m_transform.localPosition.x + (m_camera.orthographicSize * m_camera.aspect);
        }
    }

    public float BoundWest
    {
        get
        {
            return m_transform.localPosition.x - (m_camera.orthographicSize * m_camera.aspect);
        }
    }

    public float BoundSouth
    {
        get
        {
            return m_transform.localPosition.y - (m_camera.orthographicSize);
        }
    }

    public float BoundNorth
    {
        get
        {
            return m_transform.localPosition.y + (m_camera.orthographicSize);
        }
    }

    public float Height
    {
        get
        {
            return m_camera.orthographicSize * 2f;
        }
    }
    
    public float Width
    {
        get
        {
            return m_camera.orthographicSize * m_camera.aspect * 2f;
        }
    }

    public Vector2 RandomPosOnScreen()
    {        
        return new Vector2(
            UnityEngine.Random.Range(BoundWest, BoundEast),
            UnityEngine.Random.Range(BoundSouth, BoundNorth)
        );
    }

    public void SetTarget(Transform targ, bool fastCut = false)
    {
        if (fastCut)
        {
            // A fast cut jumps the stored position, x included, to the target; LateUpdate then
            // keeps lerping from there.
            m_position = targ.position;
        }

        m_target = targ;
    }

    internal void Init()
    {
        // Clears the target and the normal-mode floor.
        m_target = null;
        ResetMinHeight();
    }

    public void ResetMinHeight()
    {
        m_minHeight = 0f;        
    }

    internal void ShiftPosition(float shift)
    {
        // Moves the stored position and the transform together, so the next LateUpdate lerps from
        // the shifted place.
        m_position.y += shift;

        transform.SetAbsolutePosY(m_position.y);
    }
}
