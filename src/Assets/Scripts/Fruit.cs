/*
 * A fruit that grows while rain falls on its tree, drops once it reaches full size, then fades out
 * and hands itself back to the tree. After FruitTree takes the fruit from its pool and calls
 * SetFruit, rain reaches it through FruitGrowCollision, which raises a target scale. Update eases
 * the real scale toward that target. When the target is at full size and the scale is close
 * enough, Update releases the rigidbody, calls FruitFall and starts a timer that begins the fade.
 * FadeOut lowers alpha each frame and finally calls FruitDisactive.
 */
using UnityEngine;

public class Fruit : MonoBehaviour {
    /// <summary>
    /// Distance in scale units under which the fruit counts as having reached its current target
    /// scale.
    /// </summary>
    private const float m_kfGrowThreshold = 0.05f;
    private const string mk_sFruitCollisionSound = "sfx_objects_fruitTree_fall";
    private const string mk_sFruitCollisionHighSound = "sfx_objects_fruitTree_fall_high";
    private const string mk_sFruitStartGrow = "sfx_objects_fruitTree_grow";
    private const string mk_sFruitStartFall = "sfx_objects_fruitTree_snap";
    [SerializeField]
    private LayerMask m_iSoundCollisionLayer;
    [SerializeField]
    private float m_fMinVelocityForTriggerHighSound;

    private bool m_bActive = false;
    private int m_iIndex;
    private float m_fActualTime;
    private FruitTree m_oFruitTree;
    private Rigidbody m_oRigidbody;
    private Renderer m_oRenderer;
    private Collider m_oCollider;
    private Color m_cOrigColor;
    private Vector3 m_v3Velocity;
    /// <summary>
    /// Full size, Vector3.one times the tree's ScaleGrowRatio. Once the target reaches it, the
    /// fruit falls.
    /// </summary>
    private Vector3 m_v3ScaleGrow;
    /// <summary>
    /// Current target scale. It starts at one, is raised by rain steps and is capped at
    /// m_v3ScaleGrow.
    /// </summary>
    private Vector3 m_v3ActualScaleGrow;
    private Timer m_oFruitTimer;
    private bool m_bFadeOut = false;
    private bool m_bFall = false;
    private bool m_bGrowing = false;

    protected void Awake() {
        m_oRigidbody = gameObject.GetComponent<Rigidbody>();
        m_oRenderer = gameObject.GetComponent<Renderer>();
        m_oCollider = gameObject.GetComponent<Collider>();
        m_oFruitTimer = gameObject.GetComponent<Timer>();
        // Reuses an existing Timer component and adds one only if none is present.
        if (m_oFruitTimer == null)
            m_oFruitTimer = gameObject.AddComponent<Timer>();
        m_cOrigColor = m_oRenderer.material.color;
        // Alpha is forced to 1 so every fade starts from fully opaque, whatever the material's own
        // alpha is.
        m_cOrigColor.a = 1f;
    }

    private void OnDisable() {
        m_bActive = false;
    }

    public void SetFruit(FruitTree oFruitTree, int iIndex, bool bActive) {
        // The tree is stored only on the first call, so a pooled fruit keeps the tree it was first
        // given.
        if (m_oFruitTree == null)
            m_oFruitTree = oFruitTree;
        // Clears fall, grow and fade flags, re-enables the collider and renderer, makes the body
        // kinematic and discards any pending fade timer before the fruit is reused.
        Reset();
        m_iIndex = iIndex;
        m_v3ActualScaleGrow = Vector3.one;
        m_v3ScaleGrow = Vector3.one * m_oFruitTree.ScaleGrowRatio;
        // Respawned fruits arrive with bActive false and do nothing in Update until Activate is
        // called.
        m_bActive = bActive;
    }

    public void Activate() {
        if (m_bActive)
            return;

        m_bActive = true;
    }

    protected void Update() {
        if (!m_bActive)
            return;

        // GrowTime is the SmoothDamp smoothing time. m_v3Velocity carries the damping speed from
        // frame to frame.
        transform.localScale = Vector3.SmoothDamp(transform.localScale, m_v3ActualScaleGrow, ref m_v3Velocity, m_oFruitTree.GrowTime);

        // For example, with ratio 2 and the target at (2,2,2), the fall branch runs once the scale
        // is within 0.05 of it. A target below full size only clears m_bGrowing, so the next rain
        // hit plays the grow sound again.
        if (!m_bFall && Vector3.Distance(transform.localScale, m_v3ActualScaleGrow) <= m_kfGrowThreshold) {
            // Exact equality works because FruitGrowCollision assigns m_v3ScaleGrow itself when it
            // caps the target.
            if (m_v3ActualScaleGrow == m_v3ScaleGrow) {
                m_bFall = true;
                m_bGrowing = false;
                m_oFruitTree.FruitFall(this);
                AudioManager.Play3DSound(mk_sFruitStartFall, transform);
                // The fruit stops being kinematic so physics drops it from the tree.
                m_oRigidbody.isKinematic = false;
                m_oFruitTimer.Start(m_oFruitTree.FruitTimeAfterFalling, StartFadeOut);
            } else {
                m_bGrowing = false;
            }
        }
        if (m_bFadeOut)
            FadeOut();
    }

    //Se usa para reproducir efecto de sonido cuando caera la bola
    private void OnCollisionEnter(Collision oCollision) {
        // Shifts the hit object's layer into its bit and tests it against the mask.
        if ((1 << oCollision.collider.gameObject.layer & m_iSoundCollisionLayer.value) > 0) {

            if (m_oRigidbody.velocity.magnitude >= m_fMinVelocityForTriggerHighSound) {
                AudioManager.Play3DSound(mk_sFruitCollisionHighSound, transform);
            } else {
                AudioManager.Play3DSound(mk_sFruitCollisionSound, transform);
            }
            
        }
    }

    public void FruitGrowCollision(float fStep) {
        // The same step is added to all three axes. Example: ratio 2, step 0.3, starting at 1
        // gives 1.3, 1.6, 1.9, then 2.2, which is capped to 2.
        m_v3ActualScaleGrow += (Vector3.one * fStep);

        // Only x is compared, which works because growth is always uniform.
        if (m_v3ActualScaleGrow.x >= m_v3ScaleGrow.x) {
            m_v3ActualScaleGrow = m_v3ScaleGrow;
        }

        // The grow sound plays once at the start of a growth spurt, never while the fruit falls or
        // fades.
        if(!m_bGrowing && !m_bFall && !m_bFadeOut) {
            AudioManager.Play3DSound(mk_sFruitStartGrow, transform);
            m_bGrowing = true;
        }
    }

    private void FadeOut() {
        m_fActualTime += Time.deltaTime;
        // Alpha falls linearly. With a FadeOutFruitTime of 2, alpha is 0.75 after 0.5 s.
        if (m_fActualTime < m_oFruitTree.FadeOutFruitTime)
            m_oRenderer.material.color = new Color(m_cOrigColor.r, m_cOrigColor.g, m_cOrigColor.b, 1f - (m_fActualTime / m_oFruitTree.FadeOutFruitTime));
        else {
            m_oRenderer.material.color = new Color(m_cOrigColor.r, m_cOrigColor.g, m_cOrigColor.b, 0f);
            m_oRenderer.enabled = false;
            m_bFadeOut = false;
            m_bGrowing = false;
            // The tree removes the fruit from its active list and deactivates it, and OnDisable
            // then clears m_bActive.
            m_oFruitTree.FruitDisactive(this);
        }
    }

    private void StartFadeOut() {
        // The fruit is frozen and loses its collider while fading, so it stays where it landed.
        m_oRigidbody.isKinematic = true;
        m_oCollider.enabled = false;
        m_bFadeOut = true;
        m_bGrowing = false;
        m_fActualTime = 0f;
    }

    private void Reset() {
        m_bFall = false;
        m_bGrowing = false;
        m_bFadeOut = false;
        m_oCollider.enabled = true;
        m_oRenderer.enabled = true;
        // Restores full alpha and keeps the material's current RGB.
        m_oRenderer.material.color = new Color(m_oRenderer.material.color.r, m_oRenderer.material.color.g, m_oRenderer.material.color.b, 1f);
        m_oRigidbody.isKinematic = true;
        m_oFruitTimer.Discard();
    }

    public int Index {
        get { return m_iIndex; }
    }
}
