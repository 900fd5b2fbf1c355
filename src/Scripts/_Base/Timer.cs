using System;
using UnityEngine;

/// <summary>
/// Calls back once after a time, counted while the component updates; it can be paused, discarded or finished early
/// </summary>
public class Timer : MonoBehaviour
{
    #region Attributes, properties
    private float m_fTime;

    private float m_fElapsed;

    private bool m_bRunning;

    private bool m_bPaused;

    private bool m_bRealTime;

    private Action m_oCallback;

    /// <summary>
    /// True from Start until the callback is called or the timer is discarded
    /// </summary>
    public bool IsRunning
    {
        get { return m_bRunning; }
    }

    /// <summary>
    /// True while a running timer is paused
    /// </summary>
    public bool IsPaused
    {
        get { return m_bRunning && m_bPaused; }
    }
    #endregion

    #region Public functions
    /// <summary>
    /// Starts (or restarts) the timer; the callback is called once when fTime has passed
    /// </summary>
    /// <param name="bRealTime">Counts unscaled time</param>
    public void Start(float fTime, Action oCallback, bool bRealTime = false)
    {
        m_fTime = fTime;
        m_fElapsed = 0.0f;
        m_oCallback = oCallback;
        m_bRealTime = bRealTime;
        m_bPaused = false;
        m_bRunning = true;
    }

    public void Pause()
    {
        m_bPaused = true;
    }

    public void UnPause()
    {
        m_bPaused = false;
    }

    /// <summary>
    /// Stops the timer without calling back
    /// </summary>
    public void Discard()
    {
        m_bRunning = false;
        m_bPaused = false;
    }

    /// <summary>
    /// Stops a running timer and calls back at once
    /// </summary>
    public void FinishTimer()
    {
        if (m_bRunning)
        {
            m_bRunning = false;
            m_oCallback?.Invoke();
        }
    }
    #endregion

    #region Private functions
    private void Update()
    {
        if (!m_bRunning || m_bPaused)
        {
            return;
        }

        m_fElapsed += m_bRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (m_fElapsed >= m_fTime)
        {
            FinishTimer();
        }
    }
    #endregion
}
