/*
 * Drives one spawned gib piece, either as a physics body or as a splat that jumps to a landing
 * point. InitTemplate resets state from the GibTemplate, Send then launches or places the piece,
 * and Update splats it after a distance-based delay, grows it, fades it and despawns it after the
 * template's lifetime. Sticky physics gibs freeze on their first collision.
 */
using UnityEngine;

public class Gib : EntityTemplated<GibTemplate>
{
    public Gib()
    {
    }

    private const float SPLAT_SCALE_TIME = 0.2f;
    private const float FADE_TIME = 1f;
    private const float SPLAT_TIME = 0.1f;
    private SpriteRenderer m_sprite;
    private Rigidbody2D m_body;
    private Collider2D m_col;
    private bool m_hasSplat;
    private float m_delay;
    private int m_levelMask;
    private float m_ticker;
    private float m_targetScale;

    private void Awake()
    {
        this.m_sprite = base.gameObject.GetComponent<SpriteRenderer>();
        this.m_body = base.gameObject.GetComponent<Rigidbody2D>();
        this.m_col = base.gameObject.GetComponent<Collider2D>();
        // Splat placement raycasts against these two layers only.
        string[] layers = new string[]
		{
			"Level",
			"Bounds"
		};
        this.m_levelMask = LayerMask.GetMask(layers);
    }

    /// <summary>
    /// Resets every per-spawn field, so Send must come after it or its delay and target scale are
    /// lost.
    /// </summary>
    public override bool InitTemplate()
    {
        this.m_body.gravityScale = 1f;
        this.m_body.mass = this.Template.m_mass;
        this.m_sprite.sprite = this.Template.m_sprite;
        this.m_hasSplat = false;
        this.m_body.isKinematic = false;
        this.m_body.velocity = Vector2.zero;
        this.m_delay = 0f;
        this.m_ticker = 0f;
        this.m_targetScale = 1f;
        this.m_sprite.color = this.Template.m_color;
        if (this.Template.m_moveType == GibTemplate.MoveType.SPLAT)
        {
            this.m_body.isKinematic = true;
            this.m_col.enabled = false;
            // Splat gibs start at scale 0 and grow in Update once they splat.
            this.Transform.SetLocalScale(0f);
        }
        else
        {
            this.Transform.SetLocalScale(1f);
        }
        // m_randomRotation scales the range: 1 gives -180 to 180 degrees, 0.5 gives -90 to 90.
        this.Transform.SetLocalRotZ(Random.Range(-180f * this.Template.m_randomRotation, 180f * this.Template.m_randomRotation));
        this.Template.m_spawnNum++;
        // Runs after the SPLAT branch, so it decides the collider for every move type: the count
        // on the shared template starts at 0, so the 1st, 3rd and later odd spawns get no collider
        // and even spawns do.
        this.m_col.enabled = (this.Template.m_spawnNum % 2 == 0);
        return true;
    }

    private void Update()
    {
        // Lifetime runs from spawn: spawned at 10s with m_lifeTime 3, it despawns on the first
        // frame after 13s.
        if ((Time.timeSinceLevelLoad - this.Template.m_lifeTime) > this.SpawnTime)
        {
            this.Despawn();
        }
        else if (this.Template.m_moveType == GibTemplate.MoveType.SPLAT)
        {
            // fadeStart is measured on m_ticker, which starts only at the splat, so the fade
            // begins m_delay later than lifetime minus 1s after spawn and the despawn check cuts
            // it short by that delay.
            float fadeStart = this.Template.m_lifeTime - FADE_TIME;
            if (!this.m_hasSplat)
            {
                if (Time.timeSinceLevelLoad > (this.SpawnTime + this.m_delay))
                {
                    this.Splat();
                }
            }
            else
            {
                this.m_ticker += Time.deltaTime;
                if (this.m_ticker - Time.deltaTime < SPLAT_SCALE_TIME)
                {
                    // Grows to m_targetScale over 0.2s; the frame that passes 0.2s still runs
                    // here and sets the full scale. Example: ticker 0.1 with target 2 gives scale 1.
                    base.transform.SetLocalScale((this.m_targetScale * (this.m_ticker / SPLAT_SCALE_TIME).ClampToCeiling(1f)));
                }
                else if (this.m_ticker > fadeStart)
                {
                    // The fade fraction is (ticker - fadeStart) / FADE_TIME; ticker 2.5 with
                    // fadeStart 2 gives 0.5.
                    base.transform.SetLocalScale((this.m_targetScale.Lerp(0f, ((this.m_ticker - fadeStart) / FADE_TIME).ClampToFloor(0f))));
                }
            }
        }
    }

    public void Send(Vector2 direction, Vector2 inheritedVelocity)
    {
        if (this.Template.m_moveType == GibTemplate.MoveType.SPLAT)
        {
            float roll = Random.Range(0f, 1f);
            float distance = this.Template.m_spread.GetValue(roll);
            // The direction is not normalised, so its length and the inherited velocity also scale
            // the offset, and the ray checks that whole offset.
            Vector2 sendDirection = direction + (inheritedVelocity * this.Template.m_velocityInherit);
            RaycastHit2D hit = Physics2D.Raycast(this.Position, sendDirection, sendDirection.magnitude * distance, this.m_levelMask);
            if (hit.collider != null)
            {
                this.Transform.position = hit.point;
                // The delay grows with distance travelled: a hit 1 unit away with m_spread.Max 2
                // gives 0.1 * 1 / 2 = 0.05s.
                this.m_delay = (SPLAT_TIME * (hit.distance / this.Template.m_spread.Max));
            }
            else
            {
                Vector2 offset = sendDirection * distance;
                this.Transform.position = (this.Transform.position.ToVector2() + offset);
                this.m_delay = ((SPLAT_TIME * offset.magnitude) / this.Template.m_spread.Max);
            }
            this.m_targetScale = this.Template.m_distanceToScale.GetOutput(distance);
            if (this.Template.m_scaleVariation > 0f)
            {
                // m_scaleVariation 0.4 multiplies the target scale by a random factor from 1.0 to
                // 1.4.
                this.m_targetScale += this.m_targetScale * Random.Range(0f, this.Template.m_scaleVariation);
            }
        }
        else
        {
            // Non-splat gibs take direction as their velocity; inheritedVelocity is not used on
            // this path.
            this.m_body.velocity = direction;
        }
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // Only the first collision counts, since Splat sets m_hasSplat; motion is zeroed at the
        // contact point.
        if (!this.m_hasSplat && (this.Template.m_moveType == GibTemplate.MoveType.PHYSICS_STICKY))
        {
            this.m_body.velocity = Vector2.zero;
            this.m_body.angularVelocity = 0f;
            this.m_body.gravityScale = 0f;
            this.Splat();
        }
    }

    /// <summary>
    /// Update's grow and fade apply only to SPLAT gibs; for sticky physics gibs this just freezes
    /// them.
    /// </summary>
    private void Splat()
    {
        this.m_sprite.sprite = this.Template.m_sprite;
        this.m_body.isKinematic = true;
        this.m_hasSplat = true;
    }
}
