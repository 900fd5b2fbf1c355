/*
 * Pools cloned particle effects made by the base Pool and caches each clone's ParticleSystem and
 * SFXData, so callers can start, pause, stop and query an effect by the slot index that Play
 * returns. Play takes the slot chosen by ComputeNextElement and applies optional overrides from a
 * Hashtable. It then places the clone either under a parent at the template's local offset or at a
 * world point plus that offset. Slot choice prefers a system that is no longer alive and falls
 * back to the base rule when all are busy. Index-taking methods ignore indices outside 0..Size-1.
 */
using UnityEngine;
using System.Collections;

public class SFXPool : Pool
{
	private ParticleSystem[] m_aSFXSystemPool = null;
	private SFXData[] m_aSFXDataPool = null;
	/// <summary>
	/// Starts as the template's local position; CheckHash only flips the sign of x for each call.
	/// </summary>
	private Vector3 m_vEmitterOffset;
	private Vector3 m_vOrigEmitterOffset;
	Vector3 m_v3EmitterLocalPos;
	Quaternion m_vOriginalRotation;
	private string m_sDebugName;

	public SFXPool(GameObject oToClone, int iSize, bool bSetActive, string sDebugName) : base(oToClone, iSize, bSetActive)
	{
		// With a non-positive size nothing is cached and both arrays stay null.
		if(iSize<=0) return;

		m_sDebugName = sDebugName;
		m_aSFXSystemPool = new ParticleSystem[iSize];
		m_aSFXDataPool = new SFXData[iSize];

		for(int i = 0; i < iSize; ++i)
		{
			// Each clone must carry both a ParticleSystem and an SFXData; stopping with children
			// here means no pooled effect runs before Play.
			m_aSFXSystemPool[i] = Elements[i].GetComponent<ParticleSystem>();
			m_aSFXSystemPool[i].Stop(true);
			m_aSFXDataPool[i] = Elements[i].GetComponent<SFXData>();
		}

		m_vEmitterOffset = m_vOrigEmitterOffset = 
		  new Vector3(oToClone.gameObject.transform.localPosition.x,
		              oToClone.gameObject.transform.localPosition.y,
		              oToClone.gameObject.transform.localPosition.z);

		m_vOriginalRotation = oToClone.gameObject.transform.rotation;
	}

	/// <summary>
	/// Any key missing from the hash keeps the system's current value, so an override set by an
	/// earlier Play stays on that slot. Values must be boxed exactly as cast: float, int or bool.
	/// </summary>
	private void CheckHash(int iElem, Hashtable oHash)
	{
		// Reset first so a flip from a previous call does not carry over when the hash is null.
		m_vEmitterOffset.x = m_vOrigEmitterOffset.x;
		if(oHash != null)
		{
			m_aSFXSystemPool[iElem].startSize = (oHash["size"] != null) ? (float)oHash["size"] : m_aSFXSystemPool[iElem].startSize;
			m_aSFXSystemPool[iElem].startLifetime = (oHash["duration"] != null) ? (float)oHash["duration"] : m_aSFXSystemPool[iElem].startLifetime;
			m_aSFXSystemPool[iElem].startRotation = (oHash["rotation"] != null) ? (float)oHash["rotation"] : m_aSFXSystemPool[iElem].startRotation;
			m_aSFXSystemPool[iElem].simulationSpace = (ParticleSystemSimulationSpace)((oHash["simulationSpace"] != null) ? (int)oHash["simulationSpace"] : (int)m_aSFXSystemPool[iElem].simulationSpace);
		
			if(oHash["flipXLocalPosition"] != null && (bool)oHash["flipXLocalPosition"] == true)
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
	/// With a parent, vPos is ignored and the template's world rotation is used as the local
	/// rotation. Without one, the clone keeps whatever parent and rotation it had.
	/// </summary>
	public int Play(Vector3 vPos, Transform oParent, Hashtable oHash, bool bLoop)
	{
		GameObject oSfx = GetNextElement();
		// Read right after GetNextElement, because it names the slot just chosen.
		int iSfxID = CurrentElementID;

		CheckHash(iSfxID, oHash);

		oSfx.SetActive(true);

		oSfx.SetActive(true);
		
		if(oParent != null)
		{
			oSfx.transform.parent = oParent;
			oSfx.transform.localPosition = m_vEmitterOffset;
			oSfx.transform.localRotation = Quaternion.identity;
			oSfx.transform.localRotation = m_vOriginalRotation;
		}
		else
		{
			// Example: a template local position of (1,0,0) with flipXLocalPosition true and vPos
			// (5,2,0) gives a world position of (4,2,0).
			oSfx.transform.position = vPos + m_vEmitterOffset;
		}
		

		m_aSFXSystemPool[iSfxID].loop = bLoop;
		m_aSFXSystemPool[iSfxID].Play(true);
		return iSfxID;
	}

	public int Play(Vector3 vPos, Transform oParent, bool bLoop)
	{
		return Play(vPos, oParent, null, bLoop);
	}

	public int Play(Vector3 vPos, bool bLoop)
	{
		return Play(vPos, null, bLoop);
	}

	public void Pause(int iElement)
	{
		Pause(iElement, true);
	}

	/// <summary>
	/// Pauses only a slot that is active in the hierarchy and currently playing.
	/// </summary>
	public void Pause(int iElement, bool bWithChildren)
	{
		if(iElement >= 0 && iElement < Size)
		{
			if(m_aSFXSystemPool[iElement].gameObject.activeInHierarchy && m_aSFXSystemPool[iElement].isPlaying)
			{
				m_aSFXSystemPool[iElement].Pause(bWithChildren);
			}
		}
	}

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
				// Resumes through Play, but only for a paused slot, so stopped slots are not
				// restarted.
				m_aSFXSystemPool[iElement].Play(bWithChildren);
			}
		}
	}

	public void PauseAll()
	{
		PauseAll(true);
	}

	public void PauseAll(bool bWithChildren)
	{
		for(int i = 0; i < Size; ++i)
		{
			Pause(i, bWithChildren);
		}
	}

	public void UnpauseAll()
	{
		UnpauseAll(true);
	}

	public void UnpauseAll(bool bWithChildren)
	{
		for(int i = 0; i < Size; ++i)
		{
			Unpause(i, bWithChildren);
		}
	}

	public void StopAll()
	{
		StopAll(false);
	}

	public void StopAll(bool bNow)
	{
		for(int i = 0; i < Size; ++i)
		{
			Stop(i, bNow);
		}
	}

	public bool IsPlaying(int iElement)
	{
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

	public void Stop(int iElement)
	{
		Stop(iElement, false);
	}

	public void Stop(int iElement, bool bNow)
	{
		if(iElement >= 0 && iElement < Size)
		{
			if(m_aSFXSystemPool[iElement].gameObject.activeInHierarchy && m_aSFXSystemPool[iElement].IsAlive())
			{
				// Stopping halts emission, but live particles remain unless bNow also clears them,
				// so IsAlive can stay true for a while.
				m_aSFXSystemPool[iElement].Stop(true);
				if(bNow == true)
				{
					m_aSFXSystemPool[iElement].Clear();
				}
			}
		}
	}

	/// <summary>
	/// Collects each slot's GameObject through its cached SFXData, in slot order.
	/// </summary>
	public GameObject[] GetAllSFX()
	{
		GameObject[] aoGameObjects = new GameObject[Size];
		
		for(int c = 0; c < Size; c++)
		{
			aoGameObjects[c] = m_aSFXDataPool[c].gameObject;
		}
		
		return aoGameObjects;
	}

	public GameObject GetSFX(int iIndex)
	{
		if(iIndex >= 0 && iIndex < Size)
		{
			return m_aSFXDataPool[iIndex].gameObject;
		}
		return null;
	}

	/// <summary>
	/// Scans forward from the slot after the current one, wrapping by modulo. Example with size 4
	/// and current slot 3: the scan starts at 0, and if 0 and 1 are alive but 2 is not, slot 2 is
	/// chosen. If all slots are alive, the timeout reaches m_iSize and the base class picks.
	/// </summary>
	protected override void ComputeNextElement()
	{
		int iPos = m_iCurrentElement + 1;
		iPos %= m_iSize;
		int iTimeOut = 0;
		while(m_aSFXSystemPool[iPos].IsAlive()
		      &&
		      iTimeOut < m_iSize)
		{
			iPos++;
			iPos %= m_iSize;
			iTimeOut++;
		}
		if(iTimeOut == m_iSize)
		{
			base.ComputeNextElement();
		}
		else
		{
			m_iCurrentElement = iPos;
		}
	}
}
