/*
 * Base for gates that open or close by playing one clip forward or backward on an Animation
 * component found in the gate or its children. OpenGate and CloseGate set the clip speed to +1 or
 * -1 and call PlayAnimationClip, which keeps the clip time inside the clip's length.
 * SpawnPointFired records the open state. RestoreLastSpawnPointState snaps to that state without
 * animating, and GameRestarted snaps the gate closed.
 */
using UnityEngine;

public class Gate : BaseComponent {

    [SerializeField]
    protected AnimationClip m_oMoveGate = null;
    [SerializeField]
    private string m_sDoorOpenSound;

    private Vector3 m_v3InitPos;
    private Quaternion m_qInitRotation;
    protected Animation m_oAnimation;

    protected bool m_bOpenGate = false;
    
    private bool m_bLastSpawnOpenGate = false;
    
	protected override void Awake () {
        base.Awake();

        // Takes the first Animation in this object or its children. Its transform is the part that
        // moves.
        m_oAnimation = gameObject.GetComponentInChildren<Animation>();
        if (m_oAnimation)
        {
            // The clip is added by name only if the Animation does not already hold it.
            AddAnimationClip();
        }
        else
        {
            Debug.LogError(gameObject.name + " - There's no animation component!");
        }

        // The starting local pose is saved so ImmediateCloseGate can restore it exactly.
        m_v3InitPos = m_oAnimation.transform.localPosition;
        m_qInitRotation = m_oAnimation.transform.localRotation;
    }

    protected override void GameRestarted() {
        base.GameRestarted();
        ImmediateCloseGate();
        m_bLastSpawnOpenGate = false;
        m_bOpenGate = false;
    }

    protected override void SpawnPointFired() {
        base.SpawnPointFired();
        m_bLastSpawnOpenGate = m_bOpenGate;
    }

    protected override void RestoreLastSpawnPointState() {
        base.RestoreLastSpawnPointState();
        m_bOpenGate = m_bLastSpawnOpenGate;

        if (m_bLastSpawnOpenGate)
        {
            ImmediateOpenGate();
        }
        else
        {
            ImmediateCloseGate();
        }
    }

    #region Open And Close Gate
    public void OpenGate() {
        OpenGate(true);
    }

    /// <summary>
    /// Passing false replays the opening without changing m_bOpenGate or playing the door sound.
    /// </summary>
    protected void OpenGate(bool bChangeOpenGateState) {

        m_oAnimation[m_oMoveGate.name].speed = 1;            
        PlayAnimationClip();
        if (bChangeOpenGateState)
        {
            m_bOpenGate = true;

            if (m_sDoorOpenSound != null)
                AudioManager.Play3DSound(m_sDoorOpenSound, transform);
        }
    }

    protected void CloseGate() {

        // Speed -1 plays the clip backward toward the closed pose.
        m_oAnimation[m_oMoveGate.name].speed = -1;            
        PlayAnimationClip();
        m_bOpenGate = false;
    }
    #endregion
    #region AnimationClip

    private void AddAnimationClip() 
    {
        if(!m_oAnimation.GetClip(m_oMoveGate.name))
        {
            m_oAnimation.AddClip(m_oMoveGate, m_oMoveGate.name);
        }
    }

    protected virtual void PlayAnimationClip()
    {
        if(!m_oAnimation.IsPlaying(m_oMoveGate.name))
        {
            m_oAnimation.Play(m_oMoveGate.name);
        }
        // The time is clamped to the range 0 to clip length, so reversing a finished clip, or
        // reversing in the middle of it, continues from a valid point.
        if (m_oAnimation[m_oMoveGate.name].time < 0.0f)
        {
            m_oAnimation[m_oMoveGate.name].time = 0.0f;
        }
        else if(m_oAnimation[m_oMoveGate.name].time > m_oAnimation.GetClip(m_oMoveGate.name).length)
        {
            m_oAnimation[m_oMoveGate.name].time = m_oAnimation.GetClip(m_oMoveGate.name).length;
        }
    }

    private void ImmediateCloseGate() 
    {
        // Stops and rewinds the clip, then puts back the pose saved in Awake.
        m_oAnimation.GetComponent<Animation>().Stop();
        m_oAnimation.GetComponent<Animation>().Rewind();
        m_oAnimation.transform.localPosition = m_v3InitPos;
        m_oAnimation.transform.localRotation = m_qInitRotation;
    }

    public void ImmediateOpenGate() {
        m_bOpenGate = true;
        m_oAnimation.Play(m_oMoveGate.name);
        // A normalized time of 1 jumps the playing clip to its last frame, the fully open pose.
        m_oAnimation[m_oMoveGate.name].normalizedTime = 1f;
    }

    #endregion
    public Animation Animation {get{ return m_oAnimation; } }
    public bool GateOpen {get{ return m_bOpenGate; } }
}
