/*
 * Shows or hides a target through FadeIn and FadeOut triggers, and plays a confirmation particle
 * system when the linked PuzzleCore reports completion. A saved FinalPuzzle value of 1 restores
 * both on load.
 */
using LantaRa;
using UnityEngine;

public class FinalPuzzleTarget : MonoBehaviour
{
    private const string m_ksFinalPuzzle = "FinalPuzzle";

    [SerializeField] Animator m_oAnimator;
    [SerializeField] ParticleSystem m_psTreePuzzleConfirmation;
    [SerializeField] PuzzleCore m_oPuzzleCore;

    int m_iFadeInTriggerHash = Animator.StringToHash("FadeIn");
    int m_iFadeOutTriggerHash = Animator.StringToHash("FadeOut");

    bool m_bActive = false;

    private void Awake()
    {
        // A saved value of 1 marks the final puzzle as done, so the target appears and the
        // confirmation plays without waiting for PuzzleCore.
        if(SaveLoad.GetInt(m_ksFinalPuzzle) == 1)
        {
            Activate();
            PuzzleFinished();
        }
    }

    private void OnEnable()
    {
        m_oPuzzleCore.OnPuzzleFinished += PuzzleFinished;
    }

    private void OnDisable()
    {
        m_oPuzzleCore.OnPuzzleFinished -= PuzzleFinished;
    }
	
	/// <summary>
    /// Activates the target cube
    /// </summary>
    public void Activate() 
    {
        // The guard sends the trigger only on a real change, so repeated calls from several path
        // elements queue a single fade.
        if(!m_bActive)
        {
            m_bActive = true;
            m_oAnimator.SetTrigger(m_iFadeInTriggerHash);
        }   
    }

    /// <summary>
    /// Deactivates the target cube
    /// </summary>
    public void Deactivate()
    {
        // Same guard as Activate; calling Deactivate on an inactive target sends no FadeOut.
        if(m_bActive)
        {
            m_bActive = false;
            m_oAnimator.SetTrigger(m_iFadeOutTriggerHash);
        }
    }

    private void PuzzleFinished()
    {
        m_psTreePuzzleConfirmation.Play();
    }

    public bool IsActive { get { return m_bActive; } }
}
