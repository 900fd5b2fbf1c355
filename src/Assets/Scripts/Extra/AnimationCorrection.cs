/*
 * Builds a two-point cinematic path that first moves the character to a start point from which the
 * animation's displacement, m_v3AnimPosOffset, ends on the target. One CinematicContainer is
 * created in Awake and refilled on every call, so every caller receives the same object.
 */
using UnityEngine;

public class AnimationCorrection : MonoBehaviour {
	[SerializeField]private BaseMovement m_oBaseMovement;
	[SerializeField]private AnimationClip m_oAnimation;
	[SerializeField]private Vector3 m_v3AnimPosOffset = new Vector3(1.3891f, 0, 0); //Posicion del char para la animacion de subida de escalera
	[SerializeField]private AnimationCurve m_acLadderUpOnCorrectionCurve;
	

	private CinematicContainer m_oCurrentContainer;

	private void Awake(){
		m_oCurrentContainer = gameObject.AddComponent<CinematicContainer>();
	}

	public CinematicContainer GetCinematicForPositionCorrectionOnAnimation(Vector3 v3TargetPos, bool bIgnoreX = false, bool bIgnoreY = false, bool bIgnoreZ = false){
		if(bIgnoreX) v3TargetPos.x = m_oBaseMovement.CurrentPosition.x;
		if(bIgnoreY) v3TargetPos.y = m_oBaseMovement.CurrentPosition.y;
		if(bIgnoreZ) v3TargetPos.z = m_oBaseMovement.CurrentPosition.z;

		Vector3 v3StartTramp = m_oBaseMovement.CurrentPosition;
		Vector3 v3AnimationTramp = v3StartTramp;
		v3AnimationTramp += m_v3AnimPosOffset;
		// This reduces to target minus offset: with the character at (0,0,0), a target of (5,2,0)
		// and an offset of (1.3891,0,0), the start point is (3.6109,2,0).
		v3StartTramp += v3TargetPos - v3AnimationTramp;
		
		Vector3[] av3CharPath = new Vector3[]{
			m_oBaseMovement.CurrentPosition,
			v3StartTramp
		};

		m_oCurrentContainer.SetCinematicData(m_acLadderUpOnCorrectionCurve, m_oAnimation.length, av3CharPath);
		return m_oCurrentContainer;
	}
}
