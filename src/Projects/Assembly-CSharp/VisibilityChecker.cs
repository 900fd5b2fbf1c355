using UnityEngine;

/// <summary>
/// Tells whether the renderer on its object is visible
/// </summary>
public class VisibilityChecker : MonoBehaviour
{
    private bool m_bVisible;

    public bool Visible
    {
        get { return m_bVisible; }
    }

    private void OnBecameVisible()
    {
        m_bVisible = true;
    }

    private void OnBecameInvisible()
    {
        m_bVisible = false;
    }
}
