using LantaRa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LantaRa
{
	/// <summary>
	/// SFX manager
	/// </summary>
	public class SFXManager : MonoBehaviour
	{

		/// <summary>
		/// The m_d pools.
		/// </summary>
		private Dictionary<SFXEnum, SFXPool> m_dPools;


		// Use this for initialization
		void Start ()
		{

			// Rebuilds the pools from scratch: one pool per SFXEnum, taken from the SFX-tagged
			// objects under this manager.
			if(m_dPools != null)
			{
				m_dPools.Clear();
			}
			
			m_dPools = new Dictionary<SFXEnum, SFXPool>();
			
			// The tag search covers the whole scene and returns only active objects, so the check
			// below keeps those under this transform.
			GameObject[] aParticle = GameObject.FindGameObjectsWithTag("SFX");
			foreach(GameObject oParticle in aParticle)
			{

				//--------------------
				// Only get the particle prefab of this 
				//--------------------
				if(!oParticle.transform.IsChildOf(transform))
				{
					continue;
				}

				//---------------------
				// Get SFXData
				//---------------------
				SFXData data = oParticle.GetComponent<SFXData>();
				// Objects without SFXData are skipped with a warning. A duplicate type keeps the
				// first pool, in CreateSFXPool.
				if(data != null)
				{
					SFXEnum eType = data.EmitterType;

            		int iCounter = data.EmitterCount;

					CreateSFXPool(oParticle, eType, iCounter);
				}
				else
				{
					Debug.LogWarning ("SFXManager - Start(). Cannot find SFXData inside: " + oParticle.name);		
				}
			}

		}
		

    	
    	/// <summary>
    	/// Play the specified particle in the pool of the specified index.
    	/// </summary>
    	/// <param name='eType'>
    	/// E type.
    	/// </param>
    	/// <param name='vPos'>
    	/// V position.
    	/// </param>
		/// <param name='oParent'>
		/// parent of the particle.
		/// </param>
		/// <param name='oHash'>
		/// Additional values. The hashtable can contain:
		/// <code>
		/// Hash("size", 			iNewSize,				// value for the startSize property
		/// 	"duration",			fNewDuration,			// value for the startLifetime property
		/// 	"rotation",			fNewRotation,			// value for the startRotation property
		/// 	"simulationSpace",	enum_vec				// enum_vec: ParticleSystemSimulationSpace.Local or ParticleSystemSimulationSpace.World
		/// 	"flipXLocalPosition", true/false (bool)		// inverts the localPosition.x, or uses of the original local x,y,z
		///	)
		/// </code>
		/// </param>
		/// <param name='bLoop'>
		/// If true, the particle is played in a loop
		/// </param>
    	public int Play(SFXEnum eType, Vector3 vPos, Transform oParent, Hashtable oHash, bool bLoop)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				// Returns the pool slot index used later by Stop, Pause and IsPlaying, or -1 for
				// an unknown type.
				return m_dPools[eType].Play(vPos, oParent, oHash, bLoop);
			}
			else
			{
				Debug.LogWarning ("SFXManager - Play(). No pool available for " + eType);
				return -1;
			}
    	}

    	public int Play(SFXEnum eType, Vector3 vPos, Hashtable oHash, bool bLoop)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				return m_dPools[eType].Play(vPos, null, oHash, bLoop);
			}
			else
			{
				Debug.LogWarning ("SFXManager - Play(). No pool available for " + eType);
				return -1;
			}
    	}


		/// <summary>
		/// Play the specified eType and oParent.
		/// </summary>
		/// <param name='eType'>
		/// E type.
		/// </param>
		/// <param name='oParent'>
		/// O parent.
		/// </param>
		/// <param name='bLoop'>
		/// If true, the particle is played in a loop
		/// </param>
		public int Play(SFXEnum eType, Transform oParent, bool bLoop)
    	{
			// oParent must be non-null, since its position is read here.
			return Play(eType, oParent.position, oParent, bLoop);
    	}
    	public int Play(SFXEnum eType, Vector3 vPos, Transform oParent, bool bLoop)
    	{

			if(m_dPools.ContainsKey(eType) == true)
			{
				return m_dPools[eType].Play(vPos, oParent, bLoop);
			}
			else
			{
				Debug.LogWarning ("SFXManager - Play(). No pool available for " + eType);
				return -1;
			}
    	}
    	public int Play(SFXEnum eType, Vector3 vPos, bool bLoop)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				return m_dPools[eType].Play(vPos, bLoop);
			}
			else
			{
				Debug.LogWarning ("SFXManager - Play(). No pool available for " + eType);
				return -1;
			}
    	}

    	/// <summary>
    	/// Plays the SFX at the position of the manager
    	/// </summary>
    	public int Play(SFXEnum eType, bool bLoop)
    	{
			// Plays at the manager's position with no parent.
			return Play (eType, gameObject.transform.position, bLoop);
    	}
    	
    	/// <summary>
    	/// Helper function to build a Hash from params. 
    	/// </summary>
    	/// 
    	/// <returns>The hash itself.</returns>
    	/// <param name="args">parameters.</param>
    	/// 
    	/// <example>
    	/// "Hash("param1", pram1Value, "param2", param2Value)"
    	/// </example>
    	/// 
    	public static Hashtable Hash(params object[] args)
		{
		    Hashtable hashTable = new Hashtable(args.Length/2);
		    // Keys and values alternate. An odd count returns null, which the pool treats as no
		    // overrides. Example: Hash("size", 2f, "rotation", 0f) gives 2 entries.
		    if (args.Length % 2 != 0) {
				Debug.LogError("SFXManager Error: Hash requires an even number of arguments!");
		        return null;
		    } else {
		        for (int i = 0; i < args.Length-1; i+=2)
		            hashTable.Add(args[i], args[i+1]);
		        return hashTable;
		    }
		}
    	
    	
    	/// <summary>
    	/// Determines whether the particle at the specified index is playing
    	/// </summary>
    	/// 
    	/// <returns>
    	/// <c>true</c> if the SFX is playing in iElement slot
    	/// </returns>
    	/// 
    	/// <param name='eType'>
    	/// Element type.
    	/// </param>
    	/// <param name='iElement'>
    	/// Element index in the pool.
    	/// </param>
    	/// 
		public bool IsPlaying (SFXEnum eType, int iElement)
    	{
			// An unknown type returns false without a warning, unlike the other calls.
			if(m_dPools.ContainsKey(eType) == true)
			{
				return m_dPools[eType].IsPlaying(iElement);
			}
			return false;
    	}
		
		
		public bool IsAlive (SFXEnum eType, int iElement)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				return m_dPools[eType].IsAlive(iElement);
			}
			return false;
    	}
    	
    	public void Stop (SFXEnum eType, int iElement, bool bNow)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				m_dPools[eType].Stop(iElement, bNow);
			}
			else
			{
				Debug.LogWarning ("SFXManager - Stop(). No pool available for " + eType);
			}
    	}

    	public void Pause (SFXEnum eType, int iElement)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				m_dPools[eType].Pause(iElement);
			}
			else
			{
				Debug.LogWarning ("SFXManager - Stop(). No pool available for " + eType);
			}
    	}

    	public void Unpause (SFXEnum eType, int iElement)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				m_dPools[eType].Unpause(iElement);
			}
			else
			{
				Debug.LogWarning ("SFXManager - Unpause(). No pool available for " + eType);
			}
    	}
    	
		public void PauseAll(SFXEnum eType)
		{
			// PauseAll and UnpauseAll include children by default.
			PauseAll (eType, true);
		}
    	public void PauseAll(SFXEnum eType, bool bWithChildren)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				m_dPools[eType].PauseAll(bWithChildren);
			}
			else
			{
				Debug.LogWarning ("SFXManager - Pause(). No pool available for " + eType);
			}
    	}

		public void UnpauseAll(SFXEnum eType)
		{
			UnpauseAll (eType, true);
		}
		public void UnpauseAll(SFXEnum eType, bool bWithChildren)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				m_dPools[eType].UnpauseAll(bWithChildren);
			}
			else
			{
				Debug.LogWarning ("SFXManager - Unpause(). No pool available for " + eType);
			}
    	}

		public void StopAll(SFXEnum eType)
		{
			// StopAll passes bNow false by default.
			StopAll (eType, false);
		}

    	public void StopAll(SFXEnum eType, bool bNow)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				m_dPools[eType].StopAll(bNow);
			}
			else
			{
				Debug.LogWarning ("SFXManager - Stop(). No pool available for " + eType);
			}
    	}
    	
    	public GameObject[] GetAllSFX(SFXEnum eType)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				return m_dPools[eType].GetAllSFX();
			}
			else
			{
				Debug.LogWarning ("SFXManager - GetAllSFX(). No pool available for " + eType);
			}
			return null;
    	}

    	public GameObject GetSFX(SFXEnum eType, int iIndex)
    	{
			if(m_dPools.ContainsKey(eType) == true)
			{
				return m_dPools[eType].GetSFX(iIndex);
			}
			else
			{
				Debug.LogWarning ("SFXManager - GetSFX(). No pool available for " + eType);
			}
			return null;
    	}
    	
    	/// <summary>
    	/// Internal SFX Create
    	/// </summary>
    	private void CreateSFXPool(GameObject oReference, SFXEnum eType, int iPoolSize)
    	{
			if(m_dPools.ContainsKey(eType) == false)
			{
				// Passes false for bSetActive, so each element is activated by SFXPool.Play.
				m_dPools.Add(eType, new SFXPool(oReference, iPoolSize, false));
			}
			else
			{
				Debug.LogWarning ("SFXManager - CreateSFXPool(). Trying to create again a pool for " + eType);
			}
    	}

	}
}
