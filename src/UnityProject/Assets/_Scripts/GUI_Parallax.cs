/*
 * Tilts a UI element with the device: each frame its anchored position eases through SmoothDamp,
 * over about 0.1 s, toward the Awake position plus acceleration times m_vOffset. For example,
 * acceleration x 0.5 with offset 40 aims 20 units right.
 */
using UnityEngine;

public class GUI_Parallax : MonoBehaviour
{
    [SerializeField]
    private Vector2 m_vOffset = Vector2.zero;

    RectTransform m_rctTransform = null;

    Vector2 m_vOriginalPosition = Vector2.zero;
    Vector2 m_vSpeed = Vector2.zero;

    private void Awake()
    {
        m_rctTransform = gameObject.GetComponent<RectTransform>();
        m_vOriginalPosition = m_rctTransform.anchoredPosition;
        m_vSpeed = Vector2.zero;
    }

    private void Update()
    {
        Vector2 vTarget = m_vOriginalPosition;
        vTarget.x += Input.acceleration.x * m_vOffset.x;
        vTarget.y += Input.acceleration.y * m_vOffset.y;

        m_rctTransform.anchoredPosition = Vector2.SmoothDamp(m_rctTransform.anchoredPosition, vTarget, ref m_vSpeed, 0.1f);
    }
}
