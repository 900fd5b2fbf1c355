/*
 * Swaps the sky between sun and moon after a flick or a direct request. One body slides out
 * sideways while the other slides in from the opposite side. Both moves are iTween value tweens
 * that call the Update*Move and *Finished methods by name. Flags set by the Sun and Moon selection
 * events decide whether a change is allowed. m_bIsInTransition stops Update from overwriting the
 * sky shader's _CrossFade while a move is running. Going to the moon enables linear fog and ramps
 * it along animation curves, and the moon's exit ramps the fog back and turns it off.
 */
using UnityEngine;

public class SunMoonManager : GameComponent {

		[SerializeField] private Sun m_oSun;
		[SerializeField] private Moon m_oMoon;
		[SerializeField] private Vector3 m_vOutPositionLeft;
		[SerializeField] private Vector3 m_vOutPositionRight;
		/// <summary>
		/// World units per second; each tween lasts offset length divided by this, so an offset of
		/// length 20 takes 2 seconds at the default 10.
		/// </summary>
		[SerializeField] private float m_fAnimationSpeed = 10.0f;
		[SerializeField] private PiramidTop m_oApex;
		
		[SerializeField] private AnimationCurve m_acFogActivation;
		[SerializeField] private AnimationCurve m_acFogDeactivation;
		[SerializeField] private Color m_cFogColor;
		[SerializeField] private float m_fDisableFogStart;
		[SerializeField] private float m_fDisableFogEnd;
		[SerializeField] private float m_fEnableFogStart;
		[SerializeField] private float m_fEnabledFogEnd;
		[SerializeField] private Renderer m_oSkyRenderer;
		[SerializeField] private ParticleSystem m_oStars;
		
		private Timer m_oTimer;
		
		/// <summary>
		/// The sun's local position at Awake; whichever body enters is reset here first, and its
		/// world position there is the end of its move.
		/// </summary>
		private Vector3 m_vCenterPosition;
		private Vector3 m_vStartMoonPosition;
		private Vector3 m_vEndMoonPosition;
		private Vector3 m_vStartSunPosition;
		private Vector3 m_vEndSunPosition;
		                              
		private bool m_bMoonSelected;
		private bool m_bSunSelected;
		private bool m_bShowingMoon;
		private bool m_bIsInTransition;
		
		/// <summary>
		/// Pointer ID that made the current selection; only a flick with the same ID acts on it.
		/// </summary>
		private int m_iSelectionID = -1;
		
		private const string mk_sChangeToSun_Sound = "sfx_powers_celestial_change";
		private const string mk_sChangeToMoon_Sound = "sfx_powers_celestial_moon_change";
		
		protected override void Awake()
		{
			base.Awake();
			
			m_vCenterPosition = m_oSun.transform.localPosition;
		}
		protected override void Start()
		{
			base.Start();
			
			m_oTimer = gameObject.AddComponent<Timer>();
			
			m_oSun.gameObject.SetActive(true);
			m_oSun.Show();
			m_oMoon.gameObject.SetActive(true);
			// The moon starts on the sun's position, hidden and not rendered, and ShowMoon turns
			// its renderer back on.
			m_oMoon.transform.position = m_oSun.transform.position;
			m_oMoon.Hide(false);
			m_oMoon.GetComponent<Renderer>().enabled = false;
			
			// _CrossFade 0 is the sun sky and 1 is the moon sky.
			m_oSkyRenderer.sharedMaterial.SetFloat("_CrossFade", 0.0f);
		}
		protected override void OnEnable()
		{
			MaskManager.OnGodModeStarted += GodModeStarted;
			MaskManager.OnGodModeFinished += GodModeFinished;
			m_oSun.OnSunSelected += SunSelected;
			m_oSun.OnSunDeselected += SunDeselected;
			m_oMoon.OnMoonSelected += MoonSelected;
			m_oMoon.OnMoonDeselected += MoonDeselected;
		}
		protected override void OnDisable()
		{
			MaskManager.OnGodModeStarted -= GodModeStarted;
			MaskManager.OnGodModeFinished -= GodModeFinished;
			m_oSun.OnSunSelected -= SunSelected;
			m_oSun.OnSunDeselected -= SunDeselected;
			m_oMoon.OnMoonSelected -= MoonSelected;
			m_oMoon.OnMoonDeselected -= MoonDeselected;
		}
		protected override void Update()
		{
			base.Update();
			
			// Outside transitions the cross-fade is pinned to the resting value for the current
			// body; during one, UpdateMoonMove drives it.
			if(!m_bIsInTransition)
			{
				m_oSkyRenderer.sharedMaterial.SetFloat("_CrossFade", m_bShowingMoon?1.0f:0.0f);
			}
		}
		public void SunMoonFlick(Vector3 v3Dir, int iID)
		{
			// Needs a selected body, a matching pointer ID and, when an apex is set, a hit apex.
			// Example: the sun was selected by ID 2, so a flick from ID 3 does nothing.
			if((m_bSunSelected || m_bMoonSelected) && 
				(!m_bSunSelected || m_iSelectionID == iID) && 
				(!m_bMoonSelected || m_iSelectionID == iID) && 
				(m_oApex == null || m_oApex.IsHit))
			{
				// Flicks within 45 degrees of straight up or down make no change, and other flicks
				// go right when x is positive. The selection is cleared in both cases.
				if(!(VectorUtils.IsAngleWithinThreshold(v3Dir, Vector3.up, 45) || VectorUtils.IsAngleWithinThreshold(v3Dir, -Vector3.up, 45)))
				{
					SunMoonChange(v3Dir.x>0, false);
				}
				ForceSunMoonDeselection(iID);
			}
		}
		public void SunMoonChange(bool bGoToRight)
		{
			// Refused while a body is selected or the sun is mouse-rotated; the body to replace is
			// chosen by visibility instead of selection.
			if(!m_bSunSelected && !m_bMoonSelected && !m_oSun.MouseRotate && (m_oApex == null || m_oApex.IsHit))
			{
				SunMoonChange(bGoToRight, true);
				ForceSunMoonDeselection();
				
				if(m_oSun.SunCanRotate)
				{
					m_oSun.SunRotate();
				}
			}
		}
		private void ForceSunMoonDeselection()
		{
			m_oSun.ForceDeselection();
			m_oMoon.ForceDeselection();
				
			m_bSunSelected = false;
			m_bMoonSelected = false;
		}		
		private void ForceSunMoonDeselection(int iID)
		{
			m_oSun.ForceDeselection(iID);
			m_oMoon.ForceDeselection(iID);
				
			m_bSunSelected = false;
			m_bMoonSelected = false;
		}
		private void SunMoonChange(bool bGoToRight, bool bCheckCurrentSunOrMoon)
		{
			AudioManager.Play3DSound(m_bSunSelected?mk_sChangeToMoon_Sound:mk_sChangeToSun_Sound);
				
			// A flick replaces the selected body, and the public path replaces the visible one. If
			// neither applies, nothing moves.
			if(m_bSunSelected || (bCheckCurrentSunOrMoon && m_oSun.IsVisible))
			{
				ShowMoon(bGoToRight);
			}
			else if(m_bMoonSelected || (bCheckCurrentSunOrMoon && m_oMoon.IsVisible))
			{
				ShowSun(bGoToRight);
			}
		}	
		private void SunSelected()
		{
			m_bSunSelected = true;
			m_iSelectionID = m_oSun.MySelectionID;
		}
		private void SunDeselected()
		{
			// Clearing waits 0.2 seconds, so a flick arriving just after release still sees the
			// selection.
			m_oTimer.Start(0.2f, ResetSelection);
		}
		private void MoonSelected()
		{
			m_bMoonSelected = true;
			m_iSelectionID = m_oMoon.MySelectionID;
		}
		private void MoonDeselected()
		{
			m_oTimer.Start(0.2f, ResetSelection);
		}
		private void ShowSun(bool bGoToRight)
		{
			m_bSunSelected = false;
			m_bMoonSelected = false;
			m_oMoon.Hide(true);
			
			// Set before the tweens start because UpdateMoonMove reads it to pick the
			// fog-deactivation curve for this exit.
			m_bShowingMoon = false;	
			
			m_bIsInTransition = true;	
			// The stars stop emitting and the remaining particles play five times faster;
			// ShowMoonFinished resets the speed to 1.
			m_oStars.playbackSpeed = 5.0f;
			m_oStars.Stop();
				
			// Stops earlier tweens on this object, so their update and completion callbacks no
			// longer fire.
			iTween.Stop(gameObject);
			
			m_vStartMoonPosition = m_oMoon.transform.position;
			m_vEndMoonPosition = m_vStartMoonPosition + (bGoToRight?m_vOutPositionRight:m_vOutPositionLeft);
			// Example: an offset of length 15 at speed 10 gives a 1.5 second exit.
			float fTimeMoon = Vector3.Distance(m_vStartMoonPosition, m_vEndMoonPosition)/m_fAnimationSpeed;
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", fTimeMoon, "easetype", iTween.EaseType.easeOutSine, 
				"onupdate", "UpdateMoonMove", "onupdatetarget", gameObject, 
				"oncomplete", "HideMoonFinished", "oncompletetarget", gameObject));

			m_oSun.transform.localPosition = m_vCenterPosition;
			m_vEndSunPosition = m_oSun.transform.position;
			// Both bodies move the same way: going right, the moon exits by the right offset while
			// the sun starts at center plus the left offset and slides right to center.
			m_vStartSunPosition = m_oSun.transform.position + (bGoToRight?m_vOutPositionLeft:m_vOutPositionRight);
			m_oSun.ShowGodFX();
			m_oSun.transform.position = m_vStartSunPosition;
			float fTimeSun = Vector3.Distance(m_vStartSunPosition, m_vEndSunPosition)/m_fAnimationSpeed;
			// The sun's entry waits 1 second after the moon starts leaving.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", fTimeSun, "delay", 1.0f, "easetype", iTween.EaseType.easeOutSine, 
				"onupdate", "UpdateSunMove", "onupdatetarget", gameObject, 
				"oncomplete", "ShowSunFinished", "oncompletetarget", gameObject));
		}
		private void ShowMoon(bool bGoToRight)
		{
			m_bSunSelected = false;
			m_bMoonSelected = false;
			m_oSun.Hide();
			m_oMoon.GetComponent<Renderer>().enabled = true;
			
			iTween.Stop(gameObject);
			
			m_bShowingMoon = true;
			
			m_bIsInTransition = true;
			
			// Fog
			RenderSettings.fog = true;
			// Fog starts at the disabled distances, and UpdateMoonMove ramps it toward the enabled
			// ones as the moon arrives.
			RenderSettings.fogColor = m_cFogColor;
			RenderSettings.fogMode = FogMode.Linear;
			RenderSettings.fogStartDistance = m_fDisableFogStart;
			RenderSettings.fogEndDistance = m_fDisableFogEnd;
			
			// Moon movement
			m_oMoon.transform.localPosition = m_vCenterPosition;
			// The moon is put at center to read its world end position, then moved out to its
			// start.
			m_vEndMoonPosition = m_oMoon.transform.position;
			m_vStartMoonPosition = m_oMoon.transform.position + (bGoToRight?m_vOutPositionLeft:m_vOutPositionRight);
			m_oMoon.transform.position = m_vStartMoonPosition;
			m_oMoon.gameObject.SetActive(true);
			m_oMoon.StartMoonGodFX();
			float fTimeMoon = Vector3.Distance(m_vStartMoonPosition, m_vEndMoonPosition)/m_fAnimationSpeed;
			// The moon's entry is delayed 1 second, while the sun's exit below starts at once.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", fTimeMoon, "delay", 1.0f, "easetype", iTween.EaseType.easeOutSine, 
				"onupdate", "UpdateMoonMove", "onupdatetarget", gameObject, 
				"oncomplete", "ShowMoonFinished", "oncompletetarget", gameObject));	
			
			// Sun movement
			m_vStartSunPosition = m_oSun.transform.position;
			m_vEndSunPosition = m_vStartSunPosition + (bGoToRight?m_vOutPositionRight:m_vOutPositionLeft);
			float fTimeSun = Vector3.Distance(m_vStartSunPosition, m_vEndSunPosition)/m_fAnimationSpeed;
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", fTimeSun, "easetype", iTween.EaseType.easeOutSine, 
				"onupdate", "UpdateSunMove", "onupdatetarget", gameObject, 
				"oncomplete", "HideSunFinished", "oncompletetarget", gameObject));
		}
		private void UpdateSunMove(float fRatio)
		{
			// fRatio runs from 0 to 1 with iTween's sine ease-out.
			m_oSun.transform.position = Vector3.Lerp(m_vStartSunPosition, m_vEndSunPosition, fRatio);
		}
		private void UpdateMoonMove(float fRatio)
		{
			m_oMoon.transform.position = Vector3.Lerp(m_vStartMoonPosition, m_vEndMoonPosition, fRatio);
			
			// Showing, fT blends fog from the disabled to the enabled distances. Hiding, it blends
			// back with the deactivation curve. Example: showing at fT 0.5 puts the start distance
			// midway between m_fDisableFogStart and m_fEnableFogStart.
			float fT = (m_bShowingMoon?m_acFogActivation.Evaluate(fRatio):m_acFogDeactivation.Evaluate(fRatio));
			RenderSettings.fogStartDistance = (m_bShowingMoon?Mathf.Lerp(m_fDisableFogStart, m_fEnableFogStart, fT):Mathf.Lerp(m_fEnableFogStart, m_fDisableFogStart, fT));
			RenderSettings.fogEndDistance = (m_bShowingMoon?Mathf.Lerp(m_fDisableFogEnd, m_fEnabledFogEnd, fT):Mathf.Lerp(m_fEnabledFogEnd, m_fDisableFogEnd, fT));
			// The sky follows fT while showing and 1 minus fT while hiding.
			m_oSkyRenderer.sharedMaterial.SetFloat("_CrossFade", m_bShowingMoon?fT:(1.0f-fT));
		}
		private void ShowMoonFinished()
		{
			m_oMoon.Show();
			m_oStars.Play();
			m_oStars.playbackSpeed = 1.0f;
			m_bIsInTransition = false;
		}
		private void HideMoonFinished()
		{
			// The moon only stops rendering here, and fog goes off with it.
			m_oMoon.GetComponent<Renderer>().enabled = false;
			RenderSettings.fog = false;
			m_bIsInTransition = false;
		}
		private void ShowSunFinished()
		{
			m_oSun.Show();
			m_bIsInTransition = false;
		}
		private void HideSunFinished()
		{
			m_bIsInTransition = false;
		}
		/// <summary>
		/// Timer callback started by either deselection event.
		/// </summary>
		private void ResetSelection()
		{
			m_bSunSelected = false;
			m_bMoonSelected = false;
		}
		protected override void GodModeStarted ()
		{
			base.GodModeStarted ();
			// Reapplies the resting cross-fade for the current body.
			m_oSkyRenderer.sharedMaterial.SetFloat("_CrossFade", m_bShowingMoon?1.0f:0.0f);
		}
		protected override void GodModeFinished ()
		{
			base.GodModeFinished ();
			m_oSkyRenderer.sharedMaterial.SetFloat("_CrossFade", m_bShowingMoon?1.0f:0.0f);
		}
		
		/// <summary>
		/// True from the start of a change until the first tween completion callback clears it.
		/// </summary>
		public bool IsInTransition
		{
			get { return m_bIsInTransition; }
		} 
}
