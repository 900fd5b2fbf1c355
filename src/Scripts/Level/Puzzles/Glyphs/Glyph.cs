/*
 * Two-state glyph that shows either the active or the inactive texture. GlyphsCristal toggles or
 * resets glyphs, and GlyphsPuzzle reads Active to decide when the puzzle is solved.
 */
using UnityEngine;

public class Glyph : MonoBehaviour {
    private Renderer m_oRenderer;
    private bool m_bActive;
    [SerializeField]
    private Texture m_oActiveTexture;

    [SerializeField]
    private Texture m_oNonActiveTexture;

    public bool Active {
        get { return m_bActive; }
    }

    private void Awake() {
        m_oRenderer = gameObject.GetComponent<Renderer>();
    }

    private void Start() {

    }

    public void Switch() {
        m_bActive = !m_bActive;
        // Renderer.material gives this renderer its own material instance, so changing its texture
        // leaves other objects sharing the asset untouched.
        m_oRenderer.material.mainTexture = m_bActive ? m_oActiveTexture : m_oNonActiveTexture;
    }

    public void TurnOn() {
        m_bActive = true;
        m_oRenderer.material.mainTexture = m_oActiveTexture;
    }

    public void Reset() {
        m_bActive = false;
        m_oRenderer.material.mainTexture = m_oNonActiveTexture;
    }
}
