/*
 * Spins this transform on each physics step at per-axis speeds in degrees per second, and stops
 * while the component is paused. Optionally it rotates only outside god mode. In that case, when a
 * mask input is linked, it waits after god mode ends until that input reports its transition
 * before resuming.
 */
using UnityEngine;

public class RotationObject : GameComponent
{	
	[SerializeField]
	private float m_fXRotationSpeed;
	
	[SerializeField]
	private float m_fYRotationSpeed;
	
	[SerializeField]
	private float m_fZRotationSpeed;
	
	[SerializeField]
	private bool m_bPlayOnlyInNormalMode = false;

	[SerializeField]
	private NewMaskInput m_oNewMaskInput;

	/// <summary>
	/// Set when god mode finishes and a mask input is linked, and cleared in LateUpdate once
	/// TransitionToFromGodEnabled is true. While it is set, normal-only rotation stays stopped.
	/// </summary>
	private bool m_bWaitRealExitGodState = false;
	
	private Transform m_oTransform;

	protected override void Awake()
	{
		base.Awake();

		m_oTransform = transform;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		
		m_oTransform = transform;
	}
	
	protected override void GodModeFinished()
	{
		base.GodModeFinished();

		// Without a mask input no wait is armed, so rotation resumes as soon as MaskManager leaves
		// god state.
		if (m_oNewMaskInput != null)
		{
			m_bWaitRealExitGodState = true;
		}
	}

	private void LateUpdate()
	{
		if (m_oNewMaskInput != null && m_bWaitRealExitGodState == true && m_oNewMaskInput.TransitionToFromGodEnabled == true)
		{
			m_bWaitRealExitGodState = false;
		}
	}

	protected void FixedUpdate()
	{
		if (!Paused)
		{
			if (!m_bPlayOnlyInNormalMode || (!MaskManager.IsInGodState && !m_bWaitRealExitGodState))
			{
				float dt = Time.fixedDeltaTime;
	
				// Scaled by the fixed step; a Y speed of 90 with a fixedDeltaTime of 0.02 turns
				// 1.8 degrees per step.
				m_oTransform.Rotate(m_fXRotationSpeed * dt, m_fYRotationSpeed * dt, m_fZRotationSpeed * dt);
			}
		}
	}
}
