using System.Collections;
using UnityEngine;

namespace LantaRa
{
	/// <summary>
	/// SFX pool
	/// </summary>
	public class SFXPool : Pool
	{
		/// <summary>
		/// The m_a particle system pool.
		/// </summary>
		private ParticleSystem[] m_aSFXSystemPool;

		/// <summary>
		/// The m_a particle data pool.
		/// </summary>
		private SFXData[] m_aSFXDataPool;


		/// <summary>
		/// The emitter offset. You can use this value to change the local position of the SFX
		/// </summary>
		private Vector3 m_vEmitterOffset;
		/// <summary>
		/// The original emitter offset.
		/// This is the default local position of the SFX
		/// </summary>
		private Vector3 m_vOrigEmitterOffset;

		/// <summary>
		/// The m_v emitter local position.
		/// </summary>
		Vector3 m_v3EmitterLocalPos;


		/// <summary>
		/// Initializes a new instance of the <see cref="LantaRa.SFXPool"/> class.
		/// </summary>
		/// <param name='oToClone'>
		/// O to clone.
		/// </param>
		/// <param name='iSize'>
		/// Size of the pool
		/// </param>
		/// <param name='bSetActive'>
		/// If true, will automatically activate the particles
		/// 
		/// If false, activation will be done manually
		/// </param>
		public SFXPool(GameObject oToClone, int iSize, bool bSetActive): base(oToClone, iSize, bSetActive)
    	{
			// With iSize 0 or less the arrays stay null and no offset is recorded.
			if(iSize > 0)
			{
				m_aSFXSystemPool = new ParticleSystem[iSize];
				
				m_aSFXDataPool = new SFXData[iSize];

				
        		for(int iElem = 0; iElem < iSize; iElem++)
        		{
					// get particle and stop it
					m_aSFXSystemPool[iElem] = Elements[iElem].GetComponent<ParticleSystem>();
					// Stops each clone with its children, so nothing plays until Play is called.
					m_aSFXSystemPool[iElem].Stop(true);

					// get data
					m_aSFXDataPool[iElem] = Elements[iElem].GetComponent<SFXData>();
				}

				// copy the emitter offset.
				//-- this will be useful if we want to change the emitter position at runtime
				m_vEmitterOffset = m_vOrigEmitterOffset = new Vector3(
				                                                       oToClone.gameObject.transform.localPosition.x,
				                                                       oToClone.gameObject.transform.localPosition.y,
				                                                       oToClone.gameObject.transform.localPosition.z);
			}
    	}
    	

		private void CheckHash(int iElem, Hashtable oHash)
		{
			// The flip is reset first, so a flipped offset from an earlier play doesn't carry over
			// when oHash is null.
			m_vEmitterOffset.x = m_vOrigEmitterOffset.x;
			if(oHash != null)
			{
				//--------------
				// Changes for size parameter
				//--------------
				m_aSFXSystemPool[iElem].startSize = oHash["size"] != null? (float) oHash["size"] : m_aSFXSystemPool[iElem].startSize;

				//--------------
				// Changes for duration parameter
				//--------------
				m_aSFXSystemPool[iElem].startLifetime = oHash["duration"] != null? (float) oHash["duration"] : m_aSFXSystemPool[iElem].startLifetime;

				//--------------
				// Changes for rotation parameter
				//--------------
				m_aSFXSystemPool[iElem].startRotation = oHash["rotation"] != null? (float) oHash["rotation"] : m_aSFXSystemPool[iElem].startRotation;

				//--------------
				// Changes for simulation space (can be ParticleSystemSimulationSpace.Local or ParticleSystemSimulationSpace.World)
				//--------------
				m_aSFXSystemPool[iElem].simulationSpace = (ParticleSystemSimulationSpace) (oHash["simulationSpace"] != null? (int) oHash["simulationSpace"] : (int)m_aSFXSystemPool[iElem].simulationSpace);

				//--------------
				// Changes the emitter position. Will flip the X only amount
				//--------------
				if(oHash["flipXLocalPosition"] != null && (bool) oHash["flipXLocalPosition"])
				{
					m_vEmitterOffset.x = -m_vOrigEmitterOffset.x;
				}
				else
				{
					m_vEmitterOffset.x = m_vOrigEmitterOffset.x;
				}

			}
		}

    	/// <summary>
    	/// Plays the next SFX of the pool
    	/// </summary>
    	/// <param name='vPos'>
    	/// V position.
    	/// </param>
		/// <param name='oParent'>
		/// Gameobject parent. Null if none.
		/// </param>
		/// <param name='oHash'>
		/// Additional values. The hashtable can contain:
		/// <code>
		/// Hash("size", 			iNewSize,				// value for the startSize property
		/// 	"duration",			fNewDuration,			// value for the startLifetime property
		/// 	"rotation",			fNewRotation,			// value for the startRotation property
		/// 	"simulationSpace",	enum_vec,				// enum_vec: ParticleSystemSimulationSpace.Local or ParticleSystemSimulationSpace.World
		/// 	"flipXLocalPosition", true/false (bool)		// inverts the localPosition.x, or uses of the original local x,y,z
		///	)
		/// </code>
		/// </param>
		/// <param name='bLoop'>
		/// If true, the particle is played in a loop
		/// </param>
		public int Play(Vector3 vPos, Transform oParent, Hashtable oHash, bool bLoop)
    	{

			int iElem = NextElementID;
        	GameObject m_oSFXSystemObject = GetNextElement();

			// Overrides and the offset are applied before the object is activated and placed.
			CheckHash(iElem, oHash);

			m_oSFXSystemObject.SetActive(true);

			// set position
			m_oSFXSystemObject.transform.position = vPos + m_vEmitterOffset;

			// set parent if needed
			if(oParent != null)
			{
				// The parent is never cleared here, so a reused slot keeps its last parent when
				// oParent is null.
				m_oSFXSystemObject.transform.parent = oParent;
			}

			// set loop
			m_aSFXSystemPool[iElem].loop = bLoop;

			// play
			m_aSFXSystemPool[iElem].Play(true);

			return iElem;
    	}

    	public int Play(Vector3 vPos, Transform oParent, bool bLoop)
    	{
			return Play(vPos, oParent, null, bLoop);
    	}

    	public int Play(Vector3 vPos, bool bLoop)
    	{
			return Play(vPos, null, bLoop);
    	}



    	/// <summary>
    	/// Pause the SFX of the specified iElement
    	/// </summary>
    	/// <param name='iElement'>
    	/// I element.
    	/// </param>
		public void Pause(int iElement)
    	{
			Pause(iElement, true);
    	}

    	public void Pause(int iElement, bool bWithChildren)
    	{

        	// Out-of-range indexes only log. Inactive or non-playing systems are left alone.
        	if(iElement >= 0 && iElement < Size)
			{
				if(m_aSFXSystemPool[iElement].gameObject.activeInHierarchy && m_aSFXSystemPool[iElement].isPlaying)
				{
					m_aSFXSystemPool[iElement].Pause(bWithChildren);
				}
			}
			else
			{
				Debug.LogWarning ("SFXManager - SFXPool.Pause() - iElement OUT OF RANGE");
			}
    	}


    	/// <summary>
    	/// Unpause the SFX of the specified iElement
    	/// </summary>
    	/// <param name='iElement'>
    	/// I element.
    	/// </param>
		public void Unpause(int iElement)
    	{
			Unpause(iElement, true);
    	}
    	
    	public void Unpause(int iElement, bool bWithChildren)
    	{

        	if(iElement >= 0 && iElement < Size)
			{
				if(m_aSFXSystemPool[iElement].gameObject.activeInHierarchy && m_aSFXSystemPool[iElement].isPaused)
				{
					// Resuming a paused system is done by calling Play on it.
					m_aSFXSystemPool[iElement].Play(bWithChildren);
				}
			}
			else
			{
				Debug.LogWarning ("SFXManager - SFXPool.Stop() - iElement OUT OF RANGE");
			}
    	}
    	
    	/// <summary>
    	/// Pause all SFX playing
    	/// </summary>
		public void PauseAll()
    	{
			PauseAll (true);
    	}

    	/// <summary>
    	/// Pause all SFX playing
    	/// </summary>
		public void PauseAll(bool bWithChildren)
    	{
			// Runs over every slot, so idle slots are skipped by the checks inside Pause.
			for(int i = 0; i < Size; i++)
			{
				Pause(i, bWithChildren);
			}
    	}

    	/// <summary>
    	/// Unpause all particles.
    	/// </summary>
		public void UnpauseAll()
    	{
			UnpauseAll (true);
    	}

    	/// <summary>
    	/// Unpause all particles.
    	/// </summary>
		public void UnpauseAll(bool bWithChildren)
    	{
			for(int i = 0; i < Size; i++)
			{
				Unpause(i, bWithChildren);
			}
    	}
    	

    	/// <summary>
    	/// Stops all sfx playing
    	/// </summary>
		public void StopAll()
		{
			StopAll (false);
		}

    	/// <summary>
    	/// Stops all sfx playing
    	/// </summary>
    	/// <param name='bNow'>
    	/// Passed on to Stop for each element
    	/// </param>
    	public void StopAll(bool bNow)
    	{
			for(int i = 0; i < Size; i++)
			{
				Stop(i, bNow);
			}
    	}
    	
    	/// <summary>
    	/// Determines whether the particle of iElement index is playing
    	/// </summary>
    	/// <param name='iElement'>
    	/// If of the SFX in the array of pool slot
    	/// </param>
    	/// <returns>
    	/// <c>true</c> if is playing; otherwise, <c>false</c>.
    	/// </returns>
    	public bool IsPlaying(int iElement)
    	{
        	// An out-of-range index returns false without a warning.
        	if(iElement >= 0 && iElement < Size)
			{
				return m_aSFXSystemPool[iElement].isPlaying;
			}
			return false;
    	}
    	

		public bool IsAlive(int iElement)
    	{
			if(iElement >= 0 && iElement < Size)
			{
				return m_aSFXSystemPool[iElement].IsAlive();
			}
			return false;
    	}
    	
    	/// <summary>
    	/// Stop the SFX of the specified iElement
    	/// </summary>
    	/// <param name='iElement'>
    	/// I element.
    	/// </param>
		public void Stop(int iElement)
		{
			Stop (iElement, false);
		}
    	
    	/// <summary>
    	/// Stop the SFX of the specified iElement
    	/// </summary>
    	/// <param name='iElement'>
    	/// I element.
    	/// </param>
    	/// <param name='bNow'>
    	/// Not used: the emission is stopped and the particles die naturally
    	/// </param>
    	public void Stop(int iElement, bool bNow)
    	{
        	// bNow is not read. Stop(true) ends emission on the system and its children, and live
        	// particles finish on their own.
        	if(iElement >= 0 && iElement < Size)
			{
				if(m_aSFXSystemPool[iElement].gameObject.activeInHierarchy && m_aSFXSystemPool[iElement].IsAlive())
				{
					m_aSFXSystemPool[iElement].Stop(true);
				}
			}
			else
			{
				Debug.LogWarning ("SFXManager - SFXPool.Stop() - iElement OUT OF RANGE");
			}
    	}

    	
		public GameObject[] GetAllSFX()
		{
			// A new array on each call, filled in slot order.
			GameObject[] aRetval = new GameObject[Size];
			
			for(int i = 0; i < Size; i++)
			{
				aRetval[i] = m_aSFXDataPool[i].gameObject;
			}
			
			return aRetval;
		}
		
		
    	public GameObject GetSFX(int iIndex)
    	{
        	// An out-of-range index returns null without a warning.
        	if(iIndex >= 0 && iIndex < Size)
			{
				return m_aSFXDataPool[iIndex].gameObject;
			}
			
			return null;
    	}
	}
}
