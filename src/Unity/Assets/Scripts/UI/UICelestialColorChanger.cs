/*
 * Tints a set of UI graphics with moon colors while the moon is shown and restores the colors
 * captured in Start when it hides. It subscribes to the Moon's show and hide events while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICelestialColorChanger : MonoBehaviour
{
    [SerializeField]
    private Moon m_oMoon;

    [SerializeField]
    private Graphic[] m_aoGraphicToChange;

    [SerializeField]
    private Color[] m_acMoonColor;

    private Color[] m_acOriginalColor;

    // Use this for initialization
    void Start () {
        m_acOriginalColor = new Color[m_aoGraphicToChange.Length];

        for(int i = 0; i < m_aoGraphicToChange.Length; ++i)
        {
            m_acOriginalColor[i] = m_aoGraphicToChange[i].color;
        }
    }

    private void OnEnable()
    {
        m_oMoon.OnMoonShow += ShowMoonTextColor;
        m_oMoon.OnMoonHide += RestoreNormalColor;
    }

    private void OnDisable()
    {
        m_oMoon.OnMoonShow -= ShowMoonTextColor;
        m_oMoon.OnMoonHide -= RestoreNormalColor;
    }

    private void ShowMoonTextColor()
    {
        for (int i = 0; i < m_aoGraphicToChange.Length; ++i)
        {
            // Colors are matched by index, so m_acMoonColor needs at least as many entries as
            // m_aoGraphicToChange.
            m_aoGraphicToChange[i].color = m_acMoonColor[i];
        }
    }

    private void RestoreNormalColor()
    {
        for (int i = 0; i < m_aoGraphicToChange.Length; i++)
        {
            m_aoGraphicToChange[i].color = m_acOriginalColor[i];
        }
    }
}
