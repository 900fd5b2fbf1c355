/*
 * Turns an enemy around. Setup passes the current facing to the animator's turn parameter.
 * EnterEnd sets the direction parameter to the opposite value and plays the optional turn sound.
 * ExitBegin rotates to the opposite facing instantly, so the animator is set up before the actual
 * rotation.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class EnemyStateTurn : FSMEnemyState
	{
		private const string	mk_sState				= "EnemyTurn";
		
		private const string	mk_sFloatDirection   	= "Dir";
		private const string	mk_sFloatDirectionTurn  = "DirTurn";

		[Header("Components")]
		[SerializeField]
		private CharRotation	m_oCharRotation;
		[Header("Audio")]
		[SerializeField]
		private string			m_sTurnSound;
		
		protected override void SetupStateType()
		{
			m_sState = mk_sState;
		}
		
		protected override void SetupStateInternal()
		{
			m_oAnimator.SetFloat(mk_sFloatDirectionTurn, m_oCharRotation.Direction);
		}
		
		override public void EnterEnd()
		{
			base.EnterEnd();
			m_oAnimator.SetFloat(mk_sFloatDirection, -m_oCharRotation.Direction);
			// An empty name skips the sound; a null name is not equal to Empty and is passed on.
			if(m_sTurnSound != string.Empty)
			{
				AudioManager.Play3DSound(m_sTurnSound, m_oTargetTransform);
			}
		}
		
		override public void ExitBegin()
		{
			m_oCharRotation.RotateTo(GetNextDirection(), 0.0f, true, null);
			base.ExitBegin();
		}
		
		/// <summary>
		/// Any state other than LEFT, RIGHT included, yields LEFT.
		/// </summary>
		private CharRotation.eRotationState GetNextDirection()
		{
			if(m_oCharRotation.CurrentState == CharRotation.eRotationState.LEFT)
			{
				return(CharRotation.eRotationState.RIGHT);
			}
			return(CharRotation.eRotationState.LEFT);
		}
	}
}
