/*
 * Saves and loads a byte blob through Google Play Games saved games. Each request stores its save
 * name, direction and callback in static fields, then opens the save by name with automatic
 * conflict resolution. SavedGameOpened then commits or reads depending on m_bSaving, and the work
 * ends in SavedGameSaved or SavedGameLoaded, which call and clear the stored callback. The state
 * is shared, so a new request started before the previous one completes overwrites its name, data
 * and callback.
 */
using UnityEngine;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System.Security.Cryptography;

namespace LantaRa
{
	/// <summary>
	/// This is an interface that needs to be implemented by each platforms. Currently Amazon, Android and iOS.
	/// </summary>
	public class CloudSaveLoadAndroid
	{
		private static bool m_bDebug = false;
		
		/// <summary>
		/// Chooses the branch SavedGameOpened takes; SaveToCloud sets it and LoadFromCloud clears
		/// it.
		/// </summary>
		private static bool m_bSaving = false;
		private static byte[] m_oData = null;
		private static string m_sSaveToken = null;
		private static CloudSaveCallback m_oSaveCallback = null;
		private static CloudLoadCallback m_oLoadCallback = null;	
		
		public static void Init()
		{
			GooglePlayGame.Init();
		}
		
		public static void Authenticate(System.Action<bool> oAuthenticationCallback, bool bSilent)
		{
			GooglePlayGame.Authenticate(oAuthenticationCallback, bSilent);
		}
		
		public static void SaveToCloud(string sSaveToken, byte[] oData, CloudSaveCallback oSaveCallback)
		{
			DebugLog("SaveName: " + sSaveToken);
			m_sSaveToken = sSaveToken;
			m_bSaving = true;
			m_oData = oData;
			m_oSaveCallback = oSaveCallback;
			
			OpenSavedGame();
		}
		
		public static void LoadFromCloud(string sSaveToken, CloudLoadCallback oLoadCallback)
		{
			DebugLog("LoadName: " + sSaveToken);
			m_sSaveToken = sSaveToken;
			m_bSaving = false;
			m_oLoadCallback = oLoadCallback;
			
			OpenSavedGame();
		}
		
		/// <summary>
		/// Shows the Play Games save picker, which lists at most 10 saves with creating turned off
		/// and deleting turned on. SavedGameSelected then loads the chosen file with the callback
		/// stored here.
		/// </summary>
		public static void ShowSavesOnCloud(CloudLoadCallback oCloudLoadCallback)
		{
			m_oLoadCallback = oCloudLoadCallback;
			
			((PlayGamesPlatform)Social.Active).SavedGame.ShowSelectSavedGameUI(LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_SAVEGAMES),
				10,
				false,
				true,
				SavedGameSelected);
		}
		
		public static void Abort()
		{
		}
		
		public static void SavedGameSelected(SelectUIStatus status, ISavedGameMetadata game)
		{
			if (status == SelectUIStatus.SavedGameSelected)
			{
				// open the file with conflict resolution
				LoadFromCloud(game.Filename, m_oLoadCallback);
			}
			else
			{
				// handle cancel or error
				if(m_oLoadCallback != null)
				{
					// A cancel or an error reports failure once and clears the callback.
					m_oLoadCallback(false, null);
					m_oLoadCallback = null;
				}
			}
		}
		 
		private static void SavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata gameMetadata)
		{
			if(status == SavedGameRequestStatus.Success)
			{
				if(m_bSaving)
				{
					DebugLog("Saving to " + gameMetadata);
					
					// A TimeSpan tick is 100 ns, so 10,000,000 ticks make one second: 90 played
					// seconds become 900,000,000 ticks.
					TimeSpan oPlayedTime = new TimeSpan(10000000L * Statistics.GetPlayedTimeInSeconds());
					
					SavedGameMetadataUpdate oUpdatedMetadata = new SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(oPlayedTime).Build();
					
					((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate( gameMetadata, oUpdatedMetadata, m_oData, SavedGameSaved );
				}
				else
				{
					DebugLog("Loading " + gameMetadata);
					((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(gameMetadata, SavedGameLoaded);
				}
			}
			else
			{
				// A failed open goes through the same completion handlers as a failed commit or
				// read, so the caller's callback still runs.
				if(m_bSaving)
				{
					SavedGameSaved(SavedGameRequestStatus.BadInputError, gameMetadata);
				}
				else
				{
					SavedGameLoaded( SavedGameRequestStatus.BadInputError, null );
				}
				DebugLogWarning("Error opening game: " + status);
			}
		}
		
		private static void SavedGameLoaded(SavedGameRequestStatus status, byte[] data)
		{
			DebugLog("Loaded from cloud: " + (status == SavedGameRequestStatus.Success));
			
			if (status == SavedGameRequestStatus.Success)
			{
				// handle processing the byte array data
				
				if(m_oLoadCallback != null)
				{
					// A successful read that returns null data is still reported as a failure.
					m_oLoadCallback((data != null), data);
				}
			}
			else
			{
				// handle error
				if(m_oLoadCallback != null)
				{
					m_oLoadCallback(false, null);
				}
			}
			
			// Cleared after each load so that a callback fires at most once per request.
			m_oLoadCallback = null;
		}
		
		private static void SavedGameSaved(SavedGameRequestStatus status, ISavedGameMetadata game)
		{
			DebugLog("Saved on cloud: " + (status == SavedGameRequestStatus.Success));
			
			if(m_oSaveCallback != null)
			{
				m_oSaveCallback(status == SavedGameRequestStatus.Success);
				m_oSaveCallback = null;
			}
		}
		
		/// <summary>
		/// When the local and cloud copies conflict, the copy with the longest played time is kept.
		/// </summary>
		private static void OpenSavedGame()
		{
			((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(m_sSaveToken,
				DataSource.ReadCacheOrNetwork,
				ConflictResolutionStrategy.UseLongestPlaytime,
				SavedGameOpened);
		}
		
		public static bool IsAuthenticated
		{
			get
			{
				return (GooglePlayGame.IsAuthenticated());
			}
		}
		
		public static string ServiceName
		{
			get
			{
				return ("Google Play");
			}
		}
		
		private static void DebugLog(string msg)
		{
		}
		
		private static void DebugLogError(string msg)
		{
		}
		
		private static void DebugLogWarning(string msg)
		{
		}
	}
}
