using UnityEngine;

/// <summary>
/// Position an array of object to an array of point based on their order.
/// </summary>
public class PositionObjectsCinematicAction : BaseCinematicAction 
{
	[SerializeField]
	private GameObject[] m_aoObjToPosition;
	[SerializeField]
	private GameObject[] m_aoPositionPoint;
	
	protected override void CinematicActionStarted()
	{
		// A safety check
		if(m_aoObjToPosition.Length != m_aoPositionPoint.Length)
		{
			Debug.LogError(gameObject.name + " - ObjToPosition and PositionPoint have different lengths");
			// On a length mismatch nothing is moved and the finish coroutine is never started.
			return;
		}
		
		// Objects and points are paired by index; a null entry stops the loop, leaving the earlier
		// objects already moved.
		for(int iIndex = 0;iIndex < m_aoObjToPosition.Length;++iIndex)
		{
			// A safety check
			if(m_aoObjToPosition[iIndex] == null)
			{
				Debug.LogError(gameObject.name + " - ObjToPosition of index " + iIndex + " is null");
				return;
			}
			
			// A safety check
			if(m_aoPositionPoint[iIndex] == null)
			{
				Debug.LogError(gameObject.name + " - PositionPoint of index " + iIndex + " is null");
				return;
			}
			
			m_aoObjToPosition[iIndex].transform.position = m_aoPositionPoint[iIndex].transform.position;
		}
		
		// This is reached only when every object was placed.
		StartCoroutine(CinematicActionFinishedNextFrame());
	}
}
