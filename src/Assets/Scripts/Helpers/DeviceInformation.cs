/*
 * Holds a static low-graphics flag that Init sets from the running platform; the flag stays false
 * until Init runs.
 */
using UnityEngine;

public class DeviceInformation 
{
	static bool m_bUseLowGraphic = false;
	public static bool UseLowGraphic
	{ 
		get
		{
			return m_bUseLowGraphic;
		} 
	}

	public static void Init()
	{
		ComputeGraphicCapabilities();
	}

	static void ComputeGraphicCapabilities()
	{
		// iOS and Android each go to their own routine; any other platform is switched to low
		// graphics.
		switch(Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
				ComputeGraphicCapabilitiesIOS();
				break;

			case RuntimePlatform.Android:
				ComputeGraphicCapabilitiesAndroid();
				break;

			default:
				m_bUseLowGraphic = true;
				break;
		}
	}

	static void ComputeGraphicCapabilitiesIOS()
	{
	}

	static void ComputeGraphicCapabilitiesAndroid()
	{
	}
}
