/*
 * Opens a gate when every glyph in m_aoGlyphs is active. It then plays a sound, starts a
 * cinematic, disables the crystals and, after 0.2 s, deselects the sun and discards its ray. If
 * the reference spawn point has already fired at Start, the gate opens immediately and the puzzle
 * counts as solved. Respawn resets unsolved glyphs, while game restart and ResetComponent reset
 * everything. God mode either restores the solved state or resets the puzzle.
 */
using UnityEngine;

public class GlyphsPuzzle : GameComponent {
    private const string mk_sRightSequenceSound = "sfx_objects_glyphDoor_correct";

    [SerializeField]
    private Glyph[] m_aoGlyphs;
    [SerializeField]
    private Gate m_oGate;
    [SerializeField]
    private SunRay m_oSunRay;
    [SerializeField]
    private Sun m_oSun;
    [SerializeField]
    private Cinematic m_oCinematic;
    [SerializeField]
    private BasedOnSpawnPoint m_oReferenceProgression;
    [SerializeField]
    private GlyphsCristal[] m_aoGlyphsCristalToDisabilitate;

    private bool m_bGateOpened;

    private Timer m_oResetSunDelay;
    private float m_fResetTimeSunDelay = 0.2f;

    protected override void Start() {
        if (m_oReferenceProgression != null && m_oReferenceProgression.IsSpawnPointFired) {
            if (m_oGate != null) {
                m_oGate.ImmediateOpenGate();
            }
            m_bGateOpened = true;
        }
        // The Timer is added after the progression check, so it exists whichever branch runs.
        m_oResetSunDelay = gameObject.AddComponent<Timer>();        
    }

    protected override void OnEnable() {
        // Subscribes directly to the static manager events instead of calling the base OnEnable;
        // OnDisable mirrors this list.
        GameManager.OnGameRestarted += GameRestarted;
        RespawnManager.OnRespawn += RestoreLastSpawnPointState;
        MaskManager.OnGodModeStarted += GodModeStarted;
    }

    protected override void OnDisable() {
        GameManager.OnGameRestarted -= GameRestarted;
        RespawnManager.OnRespawn -= RestoreLastSpawnPointState;
        MaskManager.OnGodModeStarted -= GodModeStarted;
    }

    protected override void Update() {
        base.Update();
        if (!m_bGateOpened) {
            CheckPuzzleGlyphs();
        }
    }

    private void CheckPuzzleGlyphs() {
        // Any inactive glyph ends the check for this frame, while an empty glyph array passes at
        // once.
        for (int i = 0; i < m_aoGlyphs.Length; ++i) {
            if (!m_aoGlyphs[i].Active) {
                return;
            }
        }
        // Setting the flag first stops Update from solving the puzzle again on the next frame.
        m_bGateOpened = true;
        m_oGate.OpenGate();
        AudioManager.Play3DSoundAtPosition(mk_sRightSequenceSound, m_oGate.transform.position);
        m_oCinematic.StartCinematic();
        EnableGlyphsCristal(false);
        // The delayed call clears the sun selection shortly after the gate starts opening.
        m_oResetSunDelay.Start(m_fResetTimeSunDelay,DiscardSunRay);
    }

    public override void ResetComponent() {
        base.ResetComponent();
        ResetPuzzle();
        m_bGateOpened = false;
    }

    protected override void RestoreLastSpawnPointState() {
        base.RestoreLastSpawnPointState();
        // A solved puzzle keeps its glyphs across respawn.
        if (!m_bGateOpened) {
            ResetPuzzle();
        }
    }

    protected override void GameRestarted() {
        base.GameRestarted();
        ResetPuzzle();
        m_bGateOpened = false;
    }

    protected override void GodModeStarted() {
        base.GodModeStarted();
        if (m_bGateOpened) {
            RestoreCompletedPuzzle();
        }
        else {
            ResetPuzzle();
        }
    }

    private void ResetPuzzle() {
        for (int i = 0; i < m_aoGlyphs.Length; ++i) {
            m_aoGlyphs[i].Reset();
        }
        EnableGlyphsCristal(true);
    }

    /// <summary>
    /// Marks the puzzle solved and lights every glyph, with the crystals disabled so they cannot
    /// flip the glyphs back.
    /// </summary>
    private void RestoreCompletedPuzzle() {
        m_bGateOpened = true;
        for (int i = 0; i < m_aoGlyphs.Length; ++i) {
            m_aoGlyphs[i].TurnOn();
        }
        EnableGlyphsCristal(false);
    }

    private void EnableGlyphsCristal(bool enable) {
        for (int i = 0; i < m_aoGlyphsCristalToDisabilitate.Length; ++i) {
            m_aoGlyphsCristalToDisabilitate[i].EnableCristal(enable);
        }
    }

    private void DiscardSunRay() {
        m_oSun.ForceDeselection();
        m_oSunRay.DiscardRay();
    }
}
