/*
 * Makes a platform appear on demand and then vanish on its own. It starts hidden with no
 * collision. Show turns on the collider and renderer and fades the material's alpha up. A Timer
 * then holds the platform fully shown for m_fDurationTime before it fades out and disables itself.
 * Update drives the fades only while the platform is active and not paused, and HideNow cancels
 * the whole cycle at once.
 */
using UnityEngine;

public class AppearingPlatform : MovingPlatform
{
    [SerializeField]
    private Collider m_oCollider;

    [SerializeField]
    private Renderer m_oRenderer;

    [SerializeField]
    private float m_fFadeInTime = 1.0f;

    [SerializeField]
    private float m_fFadeOutTime = 1.0f;

    [SerializeField]
    private float m_fDurationTime = 2.0f;

    /// <summary>
    /// Created in Start; UpdateFadeMaterial and HideNow use it, so both need Start to have run.
    /// </summary>
    private Timer m_oTimer;

    private bool m_bActive;
    private bool m_bFadingIn;
    private bool m_bFadingOut;

    /// <summary>
    /// Seconds into the current fade. Show, StartFadeOut and HideNow reset it to zero, and
    /// ComputeFading caps it at 1.0.
    /// </summary>
    private float m_fFadeElapsedTime;

    private const string mk_sShowPlatformSound = "sfx_objects_mouth_platforms";

    protected override void Start()
    {
        base.Start();
        // The platform starts hidden, with no collision and full transparency, until Show is
        // called.
        m_oCollider.enabled = false;

        Color tempColor = m_oRenderer.material.color;
        tempColor.a = 0.0f;
        m_oRenderer.material.color = tempColor;

        m_oTimer = gameObject.AddComponent<Timer>();
        
        m_oRenderer.enabled = false;
    }

    protected override void Update()
    {
        base.Update();
        if (m_bActive && !Paused)
            ComputeFading();
    }

    private void UpdateFadeMaterial()
    {
        float fAlpha = 0.0f;
        if (m_bFadingIn)
        {
            fAlpha = m_fFadeElapsedTime / m_fFadeInTime;

            // This end test works because ComputeFading clamps the elapsed time to exactly 1.0.
            // When it hits, the timer keeps the platform fully shown for m_fDurationTime and then
            // calls StartFadeOut.
            if (m_fFadeElapsedTime == 1.0f)
            {
                m_oTimer.Start(m_fDurationTime, StartFadeOut);
                m_bFadingIn = false;
            }
        }
        else
        {
            // Alpha falls as time passes: with m_fFadeOutTime 1.0, an elapsed time of 0.25 gives
            // alpha 0.75.
            fAlpha = 1.0f - m_fFadeElapsedTime / m_fFadeOutTime;

            if(m_fFadeElapsedTime == 1.0f)
            {
                m_bActive = false;
                m_oCollider.enabled = false;
                m_bFadingOut = false;

				m_oRenderer.enabled = false;
            }
        }

        Color tempColor = m_oRenderer.material.color;
        tempColor.a = fAlpha;
        m_oRenderer.material.color = tempColor;
    }

    private void ComputeFading()
    {
        if (m_bFadingIn || m_bFadingOut)
        {
            m_fFadeElapsedTime += Time.deltaTime;
            m_fFadeElapsedTime = Mathf.Min(m_fFadeElapsedTime, 1.0f);
            UpdateFadeMaterial();
        }
    }

    private void StartFadeOut()
    {
        m_fFadeElapsedTime = 0.0f;
        m_bFadingOut = true;
    }

    public void Show()
    {
        if (m_bActive == false)
        {
            m_bActive = true;
            m_oCollider.enabled = true;
            m_oRenderer.enabled = true;
            m_bFadingIn = true;
            m_bFadingOut = false;

            Color tempColor = m_oRenderer.material.color;
            tempColor.a = 0.0f;
            m_oRenderer.material.color = tempColor;

            m_fFadeElapsedTime = 0.0f;

            AudioManager.Play3DSoundAtPosition(mk_sShowPlatformSound, transform.position);
        }
    }

    public void HideNow()
    {
        m_bActive = false;
        m_oCollider.enabled = false;
        m_bFadingIn = false;
        m_bFadingOut = false;

        m_fFadeElapsedTime = 0.0f;

        Color tempColor = m_oRenderer.material.color;
        tempColor.a = 0.0f;
        m_oRenderer.material.color = tempColor;

        m_oRenderer.enabled = false;
        m_oTimer.Discard();
    }

	protected override void Pause()
	{
		base.Pause();
	}

	protected override void UnPause()
	{
		base.UnPause();
	}
}
