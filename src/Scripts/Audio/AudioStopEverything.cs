/*
 * Stops every sound in Master Audio as soon as this object starts.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AudioStopEverything : MonoBehaviour
{
    void Start()
    {
        MasterAudio.StopEverything();
    }
}
