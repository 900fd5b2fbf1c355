/*
 * Tracks the single puzzle area the player is in. A later entry replaces the earlier one, and
 * ResetCurrentPuzzle logs an error when no area is active.
 */
using UnityEngine;

public class PuzzleResetManager : MonoBehaviour 
{
	#region private variables
	private bool m_bPuzzleResetAllowed;
	private PuzzleReset m_oCurrentPuzzle;
	#endregion
		
	public void EnteredInPuzzleResetArea(PuzzleReset oPuzzle)
	{
		m_bPuzzleResetAllowed = true;
		m_oCurrentPuzzle = oPuzzle;
	}
	
	public void ExitFromPuzzleResetArea(PuzzleReset oPuzzle)
	{
		// Clears only if the caller is the current area. If A is entered and then B, A's exit
		// leaves B active.
		if(m_oCurrentPuzzle == oPuzzle)
		{
			m_bPuzzleResetAllowed = false;
			m_oCurrentPuzzle = null;
		}
	}
	
	public void ResetCurrentPuzzle()
	{
		if(!m_bPuzzleResetAllowed)
		{
			Debug.LogError("Calling puzzle reset without been in a puzzle area");
			return;
		}

		m_oCurrentPuzzle.ResetPuzzle();
	}
	
	public bool IsPuzzleResetAllowed
	{
		get
		{
			return m_bPuzzleResetAllowed;	
		}
	}
}
