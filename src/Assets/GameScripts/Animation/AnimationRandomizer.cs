/*
 * Plays randomly chosen BaseAnimation entries one after another, each for a random number of
 * loops. PlayRandomAnim picks an index, PlayAnim starts that entry with PlayLoop and subscribes
 * AnimFinished to its OnAnimStop, and AnimFinished unsubscribes and, with autoplay on, picks the
 * next one. m_bPlaying and m_iCurrentAnim track that single subscription so OnDisable can remove
 * it.
 */
using UnityEngine;

namespace LantaRa {
	public class AnimationRandomizer : MonoBehaviour
	{
		[SerializeField]
		protected bool m_bAutoPlay;

		[SerializeField]
		protected BaseAnimation[] m_aAnims;

		protected bool m_bPlaying;
		protected int m_iCurrentAnim;

		[SerializeField]
		protected int m_iMinLoop = 1;

		[SerializeField]
		protected int m_iMaxLoop = 2;

		protected virtual void Awake()
		{
			if(m_aAnims == null || m_aAnims.Length <= 0)
			{
				Debug.LogError("AnimationRandomizer hasn't animations in Obj: "+gameObject.name);
			}

			// Random.Range with ints excludes the upper bound, so the loop count falls in [min,
			// max-1]; with 1 and 2 every pick is 1, which is why max must be at least 2.
			if(m_iMinLoop < 1 || m_iMaxLoop < 2 || m_iMinLoop > m_iMaxLoop)
			{
				Debug.LogError("AnimationRandomizer MinLoop and MaxLoop values are wrong. Obj: "+gameObject.name);
			}
		}

		protected virtual void Start()
		{
			// OnEnable runs before Start and has already started a clip when autoplay is on; the
			// flag stops a second start here.
			if(m_bAutoPlay && !m_bPlaying)
			{
				PlayRandomAnim();
			}
		}

		public virtual void PlayRandomAnim()
		{
			if(m_aAnims != null)
			{
				m_iCurrentAnim = Random.Range(0, m_aAnims.Length);
				PlayAnim();
			}
		}

		protected virtual void PlayAnim()
		{
			if (m_aAnims[m_iCurrentAnim] != null)
			{
				m_aAnims[m_iCurrentAnim].PlayLoop(Random.Range(m_iMinLoop, m_iMaxLoop));
				m_aAnims[m_iCurrentAnim].OnAnimStop += AnimFinished;

				m_bPlaying = true;
			}
			else
			{
				PlayRandomAnim();
			}
		}

		protected virtual void AnimFinished()
		{
			m_bPlaying = false;
			m_aAnims[m_iCurrentAnim].OnAnimStop -= AnimFinished;

			if(m_bAutoPlay)
			{
				PlayRandomAnim();
			}
		}

		protected virtual void OnEnable()
		{
			if(m_bAutoPlay)
			{
				PlayRandomAnim();
			}
		}

		protected virtual void OnDisable()
		{
			if(m_bPlaying)
			{
				m_aAnims[m_iCurrentAnim].OnAnimStop -= AnimFinished;
				m_bPlaying = false;
			}
		}
	}
}
