/*
 * Base for character states that react to water. While the state is active, a layer-filtered
 * trigger reports water objects. The first active GFWaterBase touched becomes Water, sets
 * m_bIsInWater and calls the subclass's WaterEnter. Leaving that same water clears both and calls
 * WaterExit. ExitBegin removes the callbacks, disables the trigger and clears the flag without
 * calling WaterExit.
 */
using UnityEngine;

namespace PRIRALIX
{
	public abstract class CharStateWaterInteraction : FSMCharState
	{
		[Header("Water Interaction")]
		[SerializeField]
		private TriggeredByLayer m_oCharWaterTrigger;
		[SerializeField]
		private LayerMask		m_lmWaterLayer;
		[SerializeField]
		protected CharFloating	m_oCharFloating;
		protected bool			m_bIsInWater = false;

		protected abstract void WaterEnter();
		
		protected abstract void WaterExit();

		protected override void SetupStateType()
		{
			m_oCharWaterTrigger.SetLayer(m_lmWaterLayer);
		}
		
		protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent,
		                                           ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
		{
			m_oCharWaterTrigger.enabled 						 = true;
			m_oCharWaterTrigger.OnTriggerLayerEnter				+= TriggerFloatingEnter;
			m_oCharWaterTrigger.OnTriggerLayerExit				+= TriggerFloatingExit;
			m_oCharWaterTrigger.OnTriggerLayerUpdate			+= TriggerFloatingUpdate;
		}

		/// <summary>
		/// Repeats the enter logic each update, so water that turns active while the character is
		/// already inside is still picked up; only one water is tracked at a time.
		/// </summary>
		private void TriggerFloatingUpdate(GameObject obj)
		{
			if(!m_bIsInWater)
			{
				GFWaterBase oWater								 = obj.GetComponent<GFWaterBase>();
				if(oWater != null && oWater.IsActive)
				{
					Water											= oWater;
					m_bIsInWater									= true;
					WaterEnter();
				}
			}
		}
		
		private void TriggerFloatingEnter(GameObject obj)
		{
			if(!m_bIsInWater)
			{
				GFWaterBase oWater								 = obj.GetComponent<GFWaterBase>();
				if(oWater != null && oWater.IsActive)
				{
					Water											= oWater;
					m_bIsInWater									= true;
					WaterEnter();
				}
			}
		}

		private void TriggerFloatingExit(GameObject obj)
		{
			GFWaterBase oWater								 		 = obj.GetComponent<GFWaterBase>();
			// An exit from any object other than the tracked water is ignored; IsActive is not
			// checked here.
			if(oWater != null && Water == oWater)
			{
				Water												= null;
				m_bIsInWater										= false;
				WaterExit();
			}
		}

		override public void ExitBegin()
		{
			base.ExitBegin();
			m_oCharWaterTrigger.OnTriggerLayerEnter 			-= TriggerFloatingEnter;
			m_oCharWaterTrigger.OnTriggerLayerExit 				-= TriggerFloatingExit;
			m_oCharWaterTrigger.OnTriggerLayerUpdate 			-= TriggerFloatingUpdate;
			m_oCharWaterTrigger.enabled 						 = false;
			m_bIsInWater 										 = false;
		}
	}
}
