/*
 * Tweens several objects with iTween and finishes once every tween has reported completion. Awake
 * picks one mode for all objects from whichever array matches m_aoObjectsToMove in length: offsets
 * from the current position, target points, or paths. Object i then uses entry i of that array and
 * entry i of m_afExecutionTime.
 */
using UnityEngine;

public class MoveObjectsCinematicAction : BaseCinematicAction {
	
	private enum MoveObjectsType
	{
		INVALID = -1,

		POSITIONOFFSET,
		POINT,
		PATH,

		COUNT
	}

	[SerializeField]private Transform[] m_aoObjectsToMove;
	[SerializeField]private Vector3[] m_avPositionOffset;
	[SerializeField]private Transform[] m_atrMoveToPoint;
	[SerializeField]private Path[] m_aoPaths;
	[SerializeField]private float[] m_afExecutionTime;

	private int m_iTotalMoveFinished;
	private MoveObjectsType m_eMoveObjectsType = MoveObjectsType.INVALID;

	#region UnityMethods
	protected override void Awake(){
		base.Awake();

		if(m_aoObjectsToMove.Length != m_avPositionOffset.Length && m_aoObjectsToMove.Length != m_atrMoveToPoint.Length && m_aoObjectsToMove.Length != m_aoPaths.Length){
			Debug.LogError(gameObject.name + " - ObjectsToMove array have not same length of PositionOffset or MoveToPoint or Paths array");
			return;
		}

		// The order of these checks sets the priority: with three objects, three offsets and three
		// points, the offsets win.
		if(m_aoObjectsToMove.Length == m_avPositionOffset.Length){
			m_eMoveObjectsType = MoveObjectsType.POSITIONOFFSET;
		}else if(m_aoObjectsToMove.Length == m_atrMoveToPoint.Length){
			m_eMoveObjectsType = MoveObjectsType.POINT;
		}else if(m_aoObjectsToMove.Length == m_aoPaths.Length){
			m_eMoveObjectsType = MoveObjectsType.PATH;
		}else{
			Debug.LogError(gameObject.name + " - Not recognized MoveObjectsType!");
		}
	}
	#endregion


	protected override void CinematicActionStarted(){
		bool bUsePath = false;
		Vector3 v3MoveTo = Vector3.zero;
		Transform[] atrPath = new Transform[0];

		for (int i = 0; i < m_aoObjectsToMove.Length; ++i) {
			switch(m_eMoveObjectsType)
			{
				case MoveObjectsType.POSITIONOFFSET :
					v3MoveTo = m_aoObjectsToMove[i].position + m_avPositionOffset[i];
				break;
				
				case MoveObjectsType.POINT :
					v3MoveTo = m_atrMoveToPoint[i].position;
				break;

				case MoveObjectsType.PATH :
					bUsePath = true;
					atrPath = m_aoPaths[i].m_aoPathPoints;
				break;
			}

			if (bUsePath == true) {
				// iTween calls MoveFinished by name on this object when a tween completes, so
				// renaming that method breaks the count.
				iTween.MoveTo(m_aoObjectsToMove[i].gameObject, iTween.Hash("path", atrPath, "time", m_afExecutionTime[i], "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "MoveFinished", "oncompletetarget", gameObject));
			} else {			
				iTween.MoveTo(m_aoObjectsToMove[i].gameObject, iTween.Hash("position", v3MoveTo, "time", m_afExecutionTime[i], "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "MoveFinished", "oncompletetarget", gameObject));
			}
		}
		
		m_iTotalMoveFinished = 0;
	}
	
	/// <summary>
	/// Counts completions, and the action finishes when the count equals the number of objects, for
	/// example on the third callback for three objects.
	/// </summary>
	private void MoveFinished(){
		++m_iTotalMoveFinished;
		if(m_iTotalMoveFinished == m_aoObjectsToMove.Length){
			CinematicActionFinished();
		}
	}

	/// <summary>
	/// Serializable so that each path's points can be set in the inspector.
	/// </summary>
	[System.Serializable]
	private class Path
	{
		public Transform[] m_aoPathPoints = new Transform[0];
	}
}
