/*
 * Sun-activated crystal that flips each linked glyph, or resets them all when m_bResetOnly is set,
 * once per continuous sun exposure. A hit plays a sound and fades the crystal in. Update keeps
 * polling the SunRay; once the ray is gone and the animator's base layer is not mid-transition, it
 * fades out and rearms the crystal. GlyphsPuzzle turns it off through EnableCristal.
 */
using UnityEngine;

public class GlyphsCristal : SunReactiveElement {

    private const string mk_sActivateGlyphSound = "sfx_objects_glyphDoor_hit";

    [SerializeField]
    private SunRay m_oSunRay;
    [SerializeField]
    private Glyph[] m_aoGlyphsToSwitch;
    [SerializeField]
    private bool m_bResetOnly;

    [SerializeField]
    private Animator m_oAnimator;

    private int m_iFadeInTriggerHash = Animator.StringToHash("FadeIn");
    private int m_iFadeOutTriggerHash = Animator.StringToHash("FadeOut");

    private bool m_bHitBySun;
    private bool m_bEnabled = true;

    protected override void Update() {
        base.Update();
        if (m_bHitBySun) {
            bool bIsHit = m_oSunRay.IsObjectHitBySun(gameObject);
            if (!bIsHit && !m_oAnimator.IsInTransition(0)) {
                m_bHitBySun = false;
                m_oAnimator.SetTrigger(m_iFadeOutTriggerHash);
            }
        }
    }

    public override void HitBySun(Vector3 vHitPoint) {
        // m_bHitBySun blocks the repeated per-frame hits, so each glyph flips once per exposure
        // rather than every frame.
        if (m_bEnabled && !m_bHitBySun) {
            if (m_bResetOnly) {
                DisableGlyphs();
            }
            else {
                SwitchGlyphs();
            }
            AudioManager.Play3DSoundAtPosition(mk_sActivateGlyphSound, transform.position);
            // Clearing any pending fade-out trigger keeps it from firing after the fade-in.
            m_oAnimator.ResetTrigger(m_iFadeOutTriggerHash);
            m_oAnimator.SetTrigger(m_iFadeInTriggerHash);
            m_bHitBySun = true;
        }
    }

    public void EnableCristal(bool enable) {
        m_bEnabled = enable;
    }

    private void DisableGlyphs() {
        for (int i = 0; i < m_aoGlyphsToSwitch.Length; ++i) {
            m_aoGlyphsToSwitch[i].Reset();
        }
    }

    private void SwitchGlyphs() {
        for (int i = 0; i < m_aoGlyphsToSwitch.Length; ++i) {
            m_aoGlyphsToSwitch[i].Switch();
        }
    }
}
