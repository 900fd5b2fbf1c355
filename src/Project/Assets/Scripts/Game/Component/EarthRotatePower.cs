/*
 * Tilts the main camera around Z during god mode and turns gravity to match, using the input
 * variant taken from m_aoEarthRotateBases by the TOUCH index. Each Update while active asks that
 * variant for a new angle, clamps it to plus or minus m_fMaxRotation, writes it to the camera and
 * Physics.gravity and reports it to GPManager. A changed angle starts a camera shake and an
 * earthquake sound, and the first frame without a change stops them. While input is inactive, an
 * available power returns the angle to zero.
 */
using UnityEngine;
using LantaRa;

public class EarthRotatePower : BasePower 
{
	private const float m_kfGravity = -9.8f;
	private const float mk_fSoundFadeTime = 0.5f;

	private const EarthRotationInput m_eEartRotateInput = EarthRotationInput.TOUCH;

	[SerializeField]
	private float m_fMaxRotation;
	private float m_fCurrentZRotation;
	private EarthRotateBase m_oEarthRotate;

	[SerializeField]
	private EarthRotateBase[] m_aoEarthRotateBases;

	[SerializeField]
	private string m_sPowers_earthquake_big_Sound = "sfx_powers_earthquake_big";

	private bool m_bIsShaking;
	[SerializeField]
	private Vector3 m_vCameraShakeForce;

	[SerializeField]
	private Sun m_oSun;
	[SerializeField]
	private Moon m_oMoon;

	private bool m_bCameraShakingAllowed = true;
	private AudioFade m_oAudioFade;

	protected override void Awake()
	{
		base.Awake();
		// The const TOUCH (0) picks element 0, so the array order must follow the
		// EarthRotationInput values.
		m_oEarthRotate = m_aoEarthRotateBases[(int)m_eEartRotateInput];
		m_oEarthRotate.Init(InputSystem, this);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		InputSystem.OnInputDeactivate += Reset;
		m_oEarthRotate.EnableComponent();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		InputSystem.OnInputDeactivate -= Reset;
		m_oEarthRotate.DisableComponent();
	}

	protected override void Start()
	{
		base.Start();
		m_oAudioFade = gameObject.AddComponent<AudioFade> ();
	}

	protected override void Update()
	{
		base.Update();
		if (m_bActive)
		{
			CheckEarthRotationInput();
		}
	}

	private void Reset()
	{
		m_oEarthRotate.Reset();
	}

	public bool CheckSunAndMoon()
	{
		// A null sun or moon counts as not selected, so rotation still works without them.
		return (m_oSun == null || !m_oSun.Selected) && (m_oMoon == null || !m_oMoon.Selected);
	}

	private void CheckEarthRotationInput()
	{
		if(!InputSystem.IsInputActive)
		{
			// The tilt is undone only when there is one and the power is available; stopping
			// iTween on the camera ends any shake.
			if(m_fCurrentZRotation != 0 && m_bAvailable)
			{
				m_fCurrentZRotation = 0;
				Rotate();
				iTween.Stop(Camera.main.gameObject);
			}
			if(m_bIsShaking)
			{
				if (m_bCameraShakingAllowed)
				{
					iTween.Stop(Camera.main.gameObject);
				}
				m_oAudioFade.FadeOutAndStop (mk_fSoundFadeTime);
				m_bIsShaking = false;
			}
			return;
		}

		float fOldRot = m_fCurrentZRotation;

		if(IsEarthRotatePowerWorking())
		{
			float fRot = 0;

			if(m_oEarthRotate.GetCurrentZRotation(m_fCurrentZRotation, out fRot))
			{
				m_fCurrentZRotation = fRot;
				Rotate();
			}
		}

		// m_bIsShaking keeps the shake and the sound to one start per run of changing frames and
		// one stop on the first unchanged frame.
		if(m_fCurrentZRotation != fOldRot )
		{
			if(!m_bIsShaking)
			{
				if (m_bCameraShakingAllowed)
				{
					// The shake runs for 10 seconds unless a frame without rotation stops it
					// earlier.
					iTween.ShakePosition (Camera.main.gameObject, iTween.Hash ("amount", m_vCameraShakeForce, "time", 10f));
				}
				m_oAudioFade.PlayAndFadeIn (m_sPowers_earthquake_big_Sound, Vector3.zero, mk_fSoundFadeTime, 0);
				m_bIsShaking = true;
			}
		}
		else if(m_fCurrentZRotation == fOldRot)
		{
			if(m_bIsShaking)
			{
				if (m_bCameraShakingAllowed)
				{
					iTween.Stop(Camera.main.gameObject);
				}
				m_oAudioFade.FadeOutAndStop (mk_fSoundFadeTime);
				m_bIsShaking = false;
			}
		}
	}

	private void Rotate()
	{
		if(m_fCurrentZRotation > m_fMaxRotation)
		{
			m_fCurrentZRotation = m_fMaxRotation;
		}
		else if(m_fCurrentZRotation < -m_fMaxRotation)
		{
			m_fCurrentZRotation = -m_fMaxRotation;
		}
		Vector3 vEuler = Camera.main.transform.rotation.eulerAngles;
		vEuler.z = m_fCurrentZRotation;
		Quaternion toQuat = Quaternion.Euler(vEuler);
		Camera.main.transform.rotation = toQuat;

		// Turns a 9.8 gravity vector by the tilt: at 0 degrees it is (0, -9.8, 0); at 30 degrees x
		// = -(0.5 * -9.8) = 4.9 and y = 0.866 * -9.8 ≈ -8.49.
		Vector3 v3NewGravity = new Vector3(-(Mathf.Sin(m_fCurrentZRotation * Mathf.Deg2Rad) * m_kfGravity), Mathf.Cos(m_fCurrentZRotation * Mathf.Deg2Rad) * m_kfGravity, 0f);
		Physics.gravity = v3NewGravity;
		GPManager.NewEarthRotation (m_fCurrentZRotation);
	}

	protected override void GodModeStarted ()
	{
		if (m_bAvailable)
		{
			base.GodModeStarted ();
			// Starts from the camera's current Z angle and clears the variant's input state before
			// rotation begins.
			m_fCurrentZRotation = Camera.main.transform.rotation.eulerAngles.z;
			m_oEarthRotate.Reset();
		}
	}

	protected override void GodModeFinished ()
	{
		if (m_bAvailable)
		{
			base.GodModeFinished ();
			m_fCurrentZRotation = 0f;
			Rotate();
			iTween.Stop(Camera.main.gameObject);
			m_oEarthRotate.Reset();
		}
	}

	protected override void GameRestarted ()
	{
		base.GameRestarted ();
		// Switches shaking back on after AllowCameraShake may have turned it off.
		m_bCameraShakingAllowed = true;
	}

	protected override void RestoreLastSpawnPointState ()
	{
		base.RestoreLastSpawnPointState ();
		m_bCameraShakingAllowed = true;
	}

	public void AllowCameraShake(bool bAllow)
	{
		m_bCameraShakingAllowed = bAllow;
	}

	public override void ResetComponent ()
	{
		base.ResetComponent ();
		m_fCurrentZRotation = 0;
		Rotate ();
		iTween.Stop(Camera.main.gameObject);
		m_oEarthRotate.ResetComponent ();
	}

	/// <summary>
	/// True if earthRotation is working
	/// </summary>
	/// <returns><c>true</c>, if earth rotate power is working <c>false</c> otherwise.</returns>
	public bool IsEarthRotatePowerWorking()
	{
		// Needs the variant to report that it is working and neither the sun nor the moon to be
		// selected.
		return m_oEarthRotate.IsEarthRotateWorking() && CheckSunAndMoon();
	}

	/// <summary>
	/// Gets the current earth rotation.
	/// </summary>
	/// <value>The current earth rotation.</value>
	public float CurrentEarthRotation
	{
		get { return m_fCurrentZRotation; }
	}

	public enum EarthRotationInput
	{
		TOUCH = 0,
		KEY = 1,
		STICK = 2
	}
}
