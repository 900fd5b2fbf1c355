using UnityEngine;
using System.Security.Cryptography;

namespace LantaRa
{
	/// <summary>
	/// This is an interface that needs to be implemented by each platforms. Currently Amazon, Android and iOS.
	/// </summary>
	public class CloudSaveLoadAmazon
	{
		/// <summary>
		/// Every member is empty, so no callback is ever invoked. IsAuthenticated is always false,
		/// and only ServiceName returns a value.
		/// </summary>
		public static void Init()
		{
		}
		
		public static void Authenticate(System.Action<bool> oAuthenticationCallback, bool bSilent)
		{
		}
		
		public static void ShowSavesOnCloud(CloudLoadCallback oCloudLoadCallback)
		{
		}
		
		public static void SaveToCloud(string sSaveToken, byte[] oData, CloudSaveCallback oSaveCallback)
		{
		}
		
		public static void LoadFromCloud(string sSaveToken, CloudLoadCallback oLoadCallback)
		{
		}
		
		public static void Abort() 
		{
		}
		
		public static bool IsAuthenticated
		{
			get
			{
				return false;
			}
		}
		
		public static string ServiceName
		{
			get
			{
				return ("GameCircle");
			}
		}
	}
}
