/*
 * Holds a path and its timing for a cinematic move. The positions come either from the Transforms
 * set in the inspector, copied in Start through UpdatePathPosition, or from SetCinematicData.
 * GetPosOnPath maps a progress value through the optional curve and returns iTween's point on the
 * path at that ratio. The rotation settings are only exposed for other code to read.
 */
using UnityEngine;

public class CinematicContainer : MonoBehaviour {
	[SerializeField]private Transform[] m_aoPathToFollow;
	[SerializeField]private float m_fPathExecutionTime;
	[SerializeField]private AnimationCurve m_acExecutionRatio;
	[SerializeField]private bool m_bRatate;
	[SerializeField]private BaseRotation.eRotationState m_eRotateTo = BaseRotation.eRotationState.CAMERA;
	[SerializeField]private float m_fStartRotationDelay;
	[SerializeField]private float m_fRotationTime;
	private Vector3[] m_avPathPosition;
	
	// Use this for initialization
	void Start () {
		UpdatePathPosition();
	}
	void OnDrawGizmosSelected() {
		if (m_aoPathToFollow != null && m_aoPathToFollow.Length > 0){
			iTween.DrawPath(m_aoPathToFollow);
		}
	}
	
	public void SetCinematicData(Vector3[] avPositoins){
		m_avPathPosition = avPositoins;
	}
	/// <summary>
	/// Unlike the one-argument overload, this one also replaces the curve and the duration.
	/// </summary>
	public void SetCinematicData(AnimationCurve acExecutionRatio, float fExecutionTime, Vector3[] avPositoins){
		m_acExecutionRatio = acExecutionRatio;
		m_fPathExecutionTime = fExecutionTime;
		m_avPathPosition = avPositoins;
	}
	
	/// <summary>
	/// Rebuilds the positions from the Transforms' current world positions, which replaces any data
	/// set by SetCinematicData.
	/// </summary>
	public void UpdatePathPosition(){
		if (m_aoPathToFollow != null){
			m_avPathPosition = new Vector3[m_aoPathToFollow.Length];
			
			for(int i = 0; i < m_avPathPosition.Length; ++i){
				m_avPathPosition[i] = m_aoPathToFollow[i].transform.position;
			}
		}
	}
	
	public Vector3 GetPosOnPath(float fRatio){
		if(m_acExecutionRatio != null){
			fRatio = m_acExecutionRatio.Evaluate(fRatio);
		}
		
		return iTween.PointOnPath(m_avPathPosition, fRatio);
	}

	public Transform[] Path{get{ return m_aoPathToFollow; }}
	public float PathExectutionTime{get{ return m_fPathExecutionTime; }}
	
	public bool UseRotation{get{ return m_bRatate; }}
	public BaseRotation.eRotationState Rotation{get{ return m_eRotateTo; }}
	public float RotationDelay{get{ return m_fStartRotationDelay; }}
	public float RotationTime{get{ return m_fRotationTime; }}

}
