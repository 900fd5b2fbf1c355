/*
 * On Awake this sets the Animator's "Dir" float to -1, then a coroutine sets its "Trigger"
 * parameter one second later. FromJumpToLadderAnimationFinished increments a counter on its first
 * call only and has no effect on later calls.
 */
using UnityEngine;
using System.Collections;

public class AnimationEventsError : MonoBehaviour 
{
		#region Structs and enumerations
		#endregion
		
		#region Attributes, properties
		private Animator m_oAnimationEventsErrorAnimator;
		#endregion
		
		private int m_iTestCount;
		
		
		#region Private funcitons

		private void Awake()
		{
				// Requires an Animator on the same GameObject, because the next line uses the
				// result without a null check.
				m_oAnimationEventsErrorAnimator = gameObject.GetComponent<Animator>();
				m_oAnimationEventsErrorAnimator.SetFloat("Dir", -1.0f);
				StartCoroutine(WaitASecond());
		}
		
		
		private IEnumerator WaitASecond()
		{
				yield return new WaitForSeconds(1.0f);
				m_oAnimationEventsErrorAnimator.SetTrigger("Trigger");
		}
		
		
		private void FromJumpToLadderAnimationFinished()
		{
				if(m_iTestCount == 0)
				{
						m_iTestCount++;
						return;
				}
		}

		#endregion
}
