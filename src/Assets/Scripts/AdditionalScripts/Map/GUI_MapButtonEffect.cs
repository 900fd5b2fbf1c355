/*
 * Shows the map button's pulse effect only while the saved map-unlocked flag is 1 and the map-seen
 * flag is still 0. ActivateMapTutorial turns the effect on at runtime, without waiting for the
 * next enable.
 */
using UnityEngine;

public class GUI_MapButtonEffect : GUI_PulseEffect
{
    protected override void OnEnable()
    {
        if (LantaRa.SaveLoad.GetInt(GUI_Map.MapSeenKey, 0) == 0 &&
            LantaRa.SaveLoad.GetInt(GUI_Map.MapUnlockedKey, 0) == 1)
        {
            m_imgEffect.gameObject.SetActive(true);
            StartCoroutine(Pulse());
        }
        else
        {
            m_imgEffect.gameObject.SetActive(false);
        }
    }

    // This function has been made to force the activation of the effect
    public void ActivateMapTutorial()
    {
        // The activeInHierarchy check matters because Unity cannot start a coroutine on an
        // inactive GameObject. Unlike OnEnable, the unlock flag is not read here.
        if(gameObject.activeInHierarchy &&
            LantaRa.SaveLoad.GetInt(GUI_Map.MapSeenKey, 0) == 0)
        {
            m_imgEffect.gameObject.SetActive(true);
            StartCoroutine(Pulse());
        }
    }
}
