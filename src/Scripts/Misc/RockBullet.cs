/*
 * Drives a rock that is fired at a point, then fades or vanishes and returns to where it came
 * from. ShootRock snapshots the transform parts to restore, reparents the rock, makes its
 * rigidbody dynamic, applies an impulse and starts a safety timer. Update fades the rock once it
 * rests or a fade is forced. FinishFade then sets the final alpha, freezes the body, restores the
 * saved transform and raises the hide events. A hit on a non-excluded layer can hide it at once
 * and leave particles at the contact point. Reset returns to the state captured in Awake.
 */
using UnityEngine;
/// <summary>
/// Class to manage a rock that can be shot.
/// </summary>
public class RockBullet : MonoBehaviour
{
    [SerializeField]
    private bool               m_bActiveInitCollider;
    [SerializeField]
    private bool               m_bKeepColliderActive;
    [SerializeField]
    private bool               m_bActiveInitRenderer;
    /// <summary>
    /// Seconds after a shot before the timer forces a fade-out, so a rock that never comes to rest
    /// still disappears.
    /// </summary>
    private float              m_fSafetyTime    = 10;                           // seconds
    private Timer              m_oSafetyTimer;
    private Vector3            m_v3VelocityPause;
    private float              m_fFadeTime      = 1;                            // seconds
    private Color              m_cInitColor;
    private float              m_fActualTime;
    /// <summary>
    /// -1 fades out and ends hidden, 1 fades in and ends visible.
    /// </summary>
    private int                m_iFadeType;
    private int[]              m_aiExcludedLayer; // layers of objects where the bullet doesn't have to stop with collisions
    private Collider           m_oCollider;
    private Rigidbody          m_oRigidbody;
    private Renderer           m_oRenderer;
    private ParticleSystem     m_oFX;
    /// <summary>
    /// m_bFade is set by the first Fade call and cleared only by Reset. m_bCheckColorProperty is
    /// fixed in Awake from whether the material has _Color, and every alpha write is skipped
    /// without it.
    /// </summary>
    private bool               m_bShot,
                               m_bFade,
                               m_bForceFade,
                               m_bHideAtCollision,
                               m_bPaused,
                               m_bRestoreParent,
                               m_bRestorePosition,
                               m_bRestoreLocalPosition,
                               m_bRestoreRotation,
                               m_bRestoreFX,
                               m_bCheckColorProperty;
    /// <summary>
    /// Transform values saved at shot time for RestoreOrigValues, each only when its restore flag
    /// was requested.
    /// </summary>
    private Transform          m_trOrigParent;
    private Quaternion         m_qOrigRotation;
    private Vector3            m_v3OrigLocalPosition,
                               m_v3OrigPosition,
                               m_v3OrigFXLocalPosition;
    private Transform          m_trOrigFXParent;
    private string             m_sSound_rock_hit = string.Empty;
    /// <summary>
    /// Transform values captured once in Awake and reapplied by Reset through RestoreInitValues.
    /// </summary>
    private Transform          m_trInitParent;
    private Quaternion         m_qInitRotation;
    private Vector3            m_v3InitLocalPosition,
                               m_v3InitPosition;
    /// <summary>
    /// Reset clears all subscribers, so listeners must subscribe again for each use.
    /// </summary>
    public  System.Action      OnFinishFade;
    public  System.Action      OnHide;
    public  System.Action<RockBullet> OnHideBy;
    //--------------------------------------------------------------------------------------
    public bool IsShot
    {
        get
        {
            return m_bShot;
        }
    }
    //--------------------------------------------------------------------------------------
    public bool IsFading
    {
        get
        {
            return m_bFade;
        }
    }
    //--------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------
    protected void Awake()
    {
        m_oCollider     = gameObject.GetComponent<Collider>();
        m_oRigidbody    = gameObject.GetComponent<Rigidbody>();
        m_oRenderer     = gameObject.GetComponent<Renderer>();
        if (m_oRenderer.material.HasProperty("_Color"))
        {
            m_bCheckColorProperty = true;
        }
        // Without a _Color property white is stored, but it is never written back because every
        // color write checks the same flag.
        m_cInitColor    = m_bCheckColorProperty? m_oRenderer.material.color : Color.white;
        m_trInitParent           = transform.parent;
        m_v3InitLocalPosition    = transform.localPosition;
        m_qInitRotation          = transform.rotation;
        m_v3InitPosition         = transform.position;
        m_oSafetyTimer = gameObject.AddComponent<Timer>();
        Reset();
    }
    //--------------------------------------------------------------------------------------
    protected void Update()
    {
        if (m_bPaused)
        {
            return;
        }
        // A shot rock starts fading once its rigidbody sleeps, that is, has come to rest; a forced
        // fade runs regardless. Fade is called each frame until it finishes.
        if ((m_bShot && m_oRigidbody.IsSleeping()) || m_bForceFade)
        {
            Fade();
        }
        if (m_oFX != null)
        {
            // The hit particles are moved back only once the system reports playing but has no
            // live particle left, so the effect isn't cut off.
            if (m_bRestoreFX && m_oFX.isPlaying && !m_oFX.IsAlive())
            {
                RestoreFX();
                m_bRestoreFX = false;
            }
        }
    }
    /// <summary>
    /// Stops any movement.
    /// </summary>
    public void Pause()
    {
        // Velocity is saved and zeroed only for a non-kinematic body, since a kinematic one isn't
        // moved by it.
        if (!m_oRigidbody.isKinematic)
        {
            m_v3VelocityPause = m_oRigidbody.velocity;
            m_oRigidbody.velocity = Vector3.zero;
        }
        if (m_oSafetyTimer.IsRunning)
        {
            m_oSafetyTimer.Pause();
        }
        // The flag makes Update return early, so a running fade halts too.
        m_bPaused = true;
    }
    public void UnPause()
    {
        if (!m_oRigidbody.isKinematic)
        {
            m_oRigidbody.velocity = m_v3VelocityPause;
        }
        if (m_oSafetyTimer.IsPaused)
        {
            m_oSafetyTimer.UnPause();
        }
        m_bPaused = false;
    }
    //--------------------------------------------------------------------------------------
    void OnCollisionEnter(Collision collision)
    {
        // Reacts only while the collider is on, the shot asked to hide at collision, and the other
        // object's layer is not excluded.
        if (m_oCollider.enabled && m_bHideAtCollision && !IsAnExcludedLayer(collision.gameObject.layer))
        {
            // show particles
            Vector3 v3HitPos = Vector3.zero;
            for (int i = 0; i < collision.contacts.Length; i++)
            {
                v3HitPos += collision.contacts[i].point;
            }
            // The particle position is the mean of the contact points: contacts at (0,0,0) and
            // (2,0,0) give (1,0,0).
            HideAtCollision(v3HitPos / collision.contacts.Length);
        }
    }
    //--------------------------------------------------------------------------------------
    bool IsAnExcludedLayer(int iLayer)
    {
        // A null list, the default when ShootRock got none, excludes nothing.
        if (m_aiExcludedLayer == null)
        {
            return false;
        }
        for (int i = 0; i < m_aiExcludedLayer.Length; i++)
        {
            if (m_aiExcludedLayer[i] == iLayer)
            {
                return true;
            }
        }
        return false;
    }
    //--------------------------------------------------------------------------------------
    public void HideAtCollision(Vector3 v3Pos)
    {
        if (m_oFX != null)
        {
            // The particle system's parent and local position are saved for RestoreFX. It is then
            // moved under the rock's parent so it stays at the hit point while the rock is
            // restored or hidden.
            m_trOrigFXParent = m_oFX.transform.parent;
            m_v3OrigFXLocalPosition = m_oFX.transform.localPosition;
            m_oFX.transform.parent = transform.parent;
            m_oFX.transform.position = v3Pos;
            m_oFX.Play();
            m_bRestoreFX = true;
        }
        ForceFadeOut();
        // ForceFadeOut only sets the fade-out type and FinishFade ends it at once, so the rock
        // vanishes without a gradual fade and OnFinishFade is not raised.
        FinishFade();
    }
    //--------------------------------------------------------------------------------------
    private void FinishFade()
    {
        if (m_oSafetyTimer.IsRunning)
        {
            m_oSafetyTimer.Discard();
        }
        if (m_bCheckColorProperty)
        {
            // Alpha ends at 0 for a fade-out and 1 for a fade-in.
            m_oRenderer.material.color = new Color(m_cInitColor.r, m_cInitColor.g, m_cInitColor.b, m_iFadeType < 0 ? 0 : 1);
        }
        if (m_iFadeType < 0)
        {
            m_oRenderer.enabled = false;
        }
        if (m_bKeepColliderActive)
        {
            m_oCollider.enabled = true;
        }
        else
        {
            m_oCollider.enabled = false;
        }
        // The body is stopped and made kinematic before the transform is restored, so physics
        // doesn't move it afterwards.
        m_oRigidbody.angularVelocity = Vector3.zero;
        m_oRigidbody.velocity        = Vector3.zero;
        m_oRigidbody.isKinematic     = true;
        RestoreOrigValues();
        m_bShot = false;
        m_bForceFade = false;
        // Clearing the name after playing keeps a later finish from repeating the hit sound.
        if (m_sSound_rock_hit != string.Empty)
        {
            AudioManager.Play3DSound(m_sSound_rock_hit, transform);
            m_sSound_rock_hit = string.Empty;
        }
        // OnHide and OnHideBy fire only when the finish left the rock hidden.
        if (m_iFadeType < 0)
        {
            if (OnHide != null)
            {
                OnHide();
            }
            if(OnHideBy != null)
            {
                OnHideBy(this);
            }
        }
    }
    //--------------------------------------------------------------------------------------
    void RestoreFX()
    {
        m_oFX.transform.parent = m_trOrigFXParent;
        m_oFX.transform.localPosition = m_v3OrigFXLocalPosition;
        // Clearing the reference ends tracking of this particle system; ShootRock hands in the
        // next one.
        m_oFX = null;
    }
    //--------------------------------------------------------------------------------------
    public void Reset()
    {
        // Restores color, renderer and collider per the inspector flags, a kinematic body and the
        // Awake-time transform.
        if (m_oRenderer != null && m_bCheckColorProperty)
        {
            m_oRenderer.material.color = m_cInitColor;
        }
        if (m_bActiveInitRenderer)
        {
            m_oRenderer.enabled = true;
        }
        else
        {
            m_oRenderer.enabled = false;
        }
        if (m_bActiveInitCollider)
        {
            m_oCollider.enabled = true;
        }
        else
        {
            m_oCollider.enabled = false;
        }
        m_oRigidbody.isKinematic = true;
        // Runs before the restore flags are cleared, because RestoreInitValues reads them to pick
        // which transform parts go back to the Awake values.
        RestoreInitValues();
        m_bRestorePosition      = false;
        m_bRestoreParent        = false;
        m_bRestoreLocalPosition = false;
        m_bRestoreRotation      = false;
        m_bRestoreFX            = false;
        m_bShot                 = false;
        m_bFade                 = false;
        m_bForceFade            = false;
        m_bHideAtCollision      = false;
        m_bPaused               = false;
        OnFinishFade            = null;
        OnHide                  = null;
        OnHideBy                = null;
        m_sSound_rock_hit       = string.Empty;
        m_oSafetyTimer.Discard();
    }
    //--------------------------------------------------------------------------------------
    private void Fade()
    {
        if (m_oSafetyTimer.IsRunning)
        {
            m_oSafetyTimer.Discard();
        }
        if (!m_bFade)
        {
            m_bFade = true;
        }
        // Elapsed fade time counts from m_fActualTime, which ShootRock and ForceFade set to 0.
        m_fActualTime += Time.deltaTime;
        if (m_fActualTime < m_fFadeTime)
        {
            // fade out
            if (m_bCheckColorProperty)
            {
                // Alpha follows elapsed over fade time: at 0.25 s of 1 s, a fade-out gives 0.75
                // and a fade-in gives 0.25.
                m_oRenderer.material.color = new Color(m_cInitColor.r, m_cInitColor.g, m_cInitColor.b, m_iFadeType < 0 ? 1 - m_fActualTime / m_fFadeTime : m_fActualTime / m_fFadeTime);
            }
        }
        else
        {
            // OnFinishFade is raised only on this gradual path, after FinishFade.
            FinishFade();
            if (OnFinishFade != null)
            {
                OnFinishFade();
            }
        }
    }
    //--------------------------------------------------------------------------------------
    /// <summary>
    /// To force a fade out for rock bullet regardless of collisions and floating conditions.
    /// </summary>
    public void ForceFadeOut()
    {
        ForceFade(-1);
    }
    //--------------------------------------------------------------------------------------
    /// <summary>
    /// To force a fade in for rock bullet regardless of collisions and floating conditions.
    /// </summary>
    public void ForceFadeIn()
    {
        // The renderer and collider must be on, so the rising alpha shows and the rock collides
        // again.
        if (!m_oRenderer.enabled)
        {
            m_oRenderer.enabled = true;
        }
        if (!m_oCollider.enabled)
        {
            m_oCollider.enabled = true;
        }
        ForceFade(1);
    }
    //--------------------------------------------------------------------------------------
    private void ForceFade(int iFadeType)
    {
        if (m_oSafetyTimer.IsRunning)
        {
            m_oSafetyTimer.Discard();
        }
        // m_bForceFade makes Update call Fade from the next unpaused frame, even for a rock that
        // was never shot.
        m_fActualTime = 0;
        m_iFadeType = iFadeType;
        m_bForceFade = true;
    }
    //--------------------------------------------------------------------------------------
    /// <summary>
    /// To shoot a rock to a specific position.
    /// </summary>
    /// <param name="trNewParent">New parent of the rock.</param>
    /// <param name="v3Target">Target position.</param>
    /// <param name="fForce">Force to use.</param>
    /// <param name="bRestoreParent">Whether to restore the rock's parent after shooting.</param>
    /// <param name="bRestoreRotation">Whether to restore the rock's rotation.</param>
    /// <param name="bRestorePosition">Whether to restore the rock's absolute position.</param>
    /// <param name="bRestoreLocalPosition">Whether to restore the rock's local position.</param>
    public void ShootRock(Transform trNewParent, Vector3 v3Target, float fForce, bool bRestoreParent, bool bRestoreRotation, bool bRestorePosition, 
        bool bRestoreLocalPosition, bool bHideAtCollision, int[] aiExcludedLayer = null, ParticleSystem oFX = null)
    {
        // Same as the other overload with no hit sound.
        ShootRock(trNewParent, v3Target, fForce, bRestoreParent, bRestoreRotation, bRestorePosition, 
            bRestoreLocalPosition, bHideAtCollision, string.Empty, aiExcludedLayer, oFX);
    }
    //--------------------------------------------------------------------------------------
    public void ShootRock(Transform trNewParent, Vector3 v3Target, float fForce, bool bRestoreParent, bool bRestoreRotation, bool bRestorePosition, 
        bool bRestoreLocalPosition, bool bHideAtCollision, string sSound_rock_hit = "", int[] aiExcludedLayer = null, ParticleSystem oFX = null)
    {
        // A particle system from an earlier shot is stopped, cleared and put back before the new
        // one is stored, so two shots never share a pending restore.
        if (m_oFX != null)
        {
            if (m_oFX.IsAlive())
            {
                m_oFX.Stop();
                m_oFX.Clear();
            }
            RestoreFX();
            m_bRestoreFX = false;
        }
        m_oFX = oFX;
        if (m_bCheckColorProperty)
        {
            m_oRenderer.material.color = m_cInitColor;
        }
        if (!m_oRenderer.enabled)
        {
            m_oRenderer.enabled = true;
        }
        if (!m_oCollider.enabled)
        {
            m_oCollider.enabled = true;
        }
        m_bRestoreLocalPosition = bRestoreLocalPosition;
        m_bRestoreParent        = bRestoreParent;
        m_bRestorePosition      = bRestorePosition;
        m_bRestoreRotation      = bRestoreRotation;
        m_bHideAtCollision      = bHideAtCollision;
        m_sSound_rock_hit       = sSound_rock_hit;
        m_aiExcludedLayer       = aiExcludedLayer;
        // Values are snapshotted before reparenting, so RestoreOrigValues returns the rock to its
        // pre-shot transform.
        if (m_bRestoreParent)
        {
            m_trOrigParent = transform.parent;
        }
        if (m_bRestoreLocalPosition)
        {
            m_v3OrigLocalPosition = transform.localPosition;
        }
        if (m_bRestoreRotation)
        {
            m_qOrigRotation = transform.rotation;
        }
        if (m_bRestorePosition)
        {
            m_v3OrigPosition = transform.position;
        }
        transform.parent            = trNewParent;
        if (!m_oCollider.enabled)
        {
            m_oCollider.enabled = true;
        }
        m_oRigidbody.isKinematic    = false;
        // The impulse points from the rock to the target with magnitude fForce: from (0,0,0)
        // toward (3,4,0) with force 10, it is (6,8,0).
        m_oRigidbody.AddForce((v3Target - transform.position).normalized * fForce, ForceMode.Impulse);                   // Apply an initial velocity
        m_fActualTime = 0;
        m_bShot = true;
        m_bForceFade = false;
        // A shot always ends in a fade-out. The safety timer forces one if the rock hasn't come to
        // rest within m_fSafetyTime seconds.
        m_iFadeType = -1;
        m_oSafetyTimer.Start(m_fSafetyTime, ForceFadeOut);
    }
    //--------------------------------------------------------------------------------------
    private void RestoreOrigValues()
    {
        if (m_bRestoreParent)
        {
            // Parent goes back first, so the local position below is relative to it. World
            // position is set last and wins if both were saved. Each flag is cleared once used.
            transform.parent = m_trOrigParent;
            m_bRestoreParent = false;
        }
        if (m_bRestoreLocalPosition)
        {
            transform.localPosition = m_v3OrigLocalPosition;
            m_bRestoreLocalPosition = false;
        }
        if (m_bRestoreRotation)
        {
            transform.rotation = m_qOrigRotation;
            m_bRestoreRotation = false;
        }
        if (m_bRestorePosition)
        {
            transform.position = m_v3OrigPosition;
            m_bRestorePosition = false;
        }
    }
    //--------------------------------------------------------------------------------------
    private void RestoreInitValues()
    {
        // Uses the shot's restore flags with the Awake snapshot and clears nothing; Reset clears
        // the flags afterwards.
        if (m_bRestoreParent)
        {
            transform.parent = m_trInitParent;
        }
        if (m_bRestoreLocalPosition)
        {
            transform.localPosition = m_v3InitLocalPosition;
        }
        if (m_bRestoreRotation)
        {
            transform.rotation = m_qInitRotation;
        }
        if (m_bRestorePosition)
        {
            transform.position = m_v3InitPosition;
        }
        if (m_bRestoreFX)
        {
            RestoreFX();
        }
    }
}
