/*
 * Keeps settings in a static Hashtable persisted with BinaryFormatter to a local file and mirrored
 * to cloud storage. Getters and setters call Load on first access. Load reads the file and, if the
 * table says a cloud copy exists, asks CloudSaveLoadManager for it. The callback then keeps
 * whichever copy has more played time. Save writes the file and uploads a byte copy; a successful
 * upload only sets a flag in memory. IsLoaded becomes true when a load path finishes.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using LantaRa;
using UnityEngine;

namespace LantaRa
{
	public class SaveLoad
	{
		/* Local */
		public static string sFileName = "SaveData.sav";
		public static string sDirectoryPath = Application.persistentDataPath + "/Saves/";
		/// <summary>
		/// 10,240,000 bytes (10,000 KiB) must be free on Android for CheckSpaceAvailable to return
		/// true.
		/// </summary>
		private static long m_lBytesSpaceNeeded = 10240000;


		/* Cloud */
		public static string sCloudFileName = "CloudSave.sav";
		/// <summary>
		/// Keys stored inside the saved Hashtable itself: the cloud identifier and a 0/1 flag
		/// marking a successful upload.
		/// </summary>
		private static string m_sCloudSaveIDToken = "CloudSaveID";
		private static string m_sSavedOnCloudToken = "SaveOnCloud";


		/* Etc */
		private static bool m_bLoaded = false;
		private static bool m_bInit = false;
		private static Hashtable m_hData;
		private static BinaryFormatter m_oBinaryFormatter;
		private static Hashtable m_hCloudData;
		private static byte[] m_oSaveStrem;
		private static string m_sCloudSave;

		public static Action ResetSettingsCallback = null;


		/*******************************************************************************
		///
		///
		///  INITIALIZATION
		///
		/// 
		*******************************************************************************/

		/// <summary>
		/// usual init
		/// </summary>
		public static void Init()
		{
			// Creates the formatter once; its binder resolves each serialized type name against
			// the executing assembly.
			if(!m_bInit)
			{
				m_oBinaryFormatter = new BinaryFormatter();
				m_oBinaryFormatter.Binder = new VersionDeserializationBinder();

				m_bInit = true;
			}
		}


		/*******************************************************************************
		///
		///
		///  GETTER AND SETTER
		///
		/// 
		*******************************************************************************/

		public static void SetString(string sKey, string sValue)
		{
			Set(sKey, sValue);
		}

		public static void SetInt(string sKey, int iValue)
		{
			Set(sKey, iValue);
		}

		public static void SetFloat(string sKey, float fValue)
		{
			Set(sKey, fValue);
		}

		/// <summary>
		/// The first read or write triggers Load, so the file (and maybe a cloud request) is loaded
		/// lazily. Values live only in memory until Save.
		/// </summary>
		private static void Set(string sKey, object oValue)
		{
			if(m_hData == null)
			{
				Load();
			}

			m_hData[sKey] = oValue;
		}

		public static string GetString(string sKey, string sDefaultValue = null)
		{
			return (string)Get(sKey, sDefaultValue);
		}

		public static int GetInt(string sKey, int iDefaultValue = -1)
		{
			// The stored value is unboxed by cast, so a key saved with another type (a float read
			// through GetInt) throws InvalidCastException.
			return (int)Get(sKey, iDefaultValue);
		}

		public static float GetFloat(string sKey, float fDefaultValue = -1)
		{
			return (float)Get(sKey, fDefaultValue);
		}

		private static object Get(string sKey, object oDefaultValue)
		{
			if(m_hData == null)
			{
				Load();
			}

			if(m_hData.ContainsKey(sKey))
			{
				return m_hData[sKey];
			}

			return oDefaultValue;
		}

		public static void DeleteSave()
		{
			// Clears every key, including the cloud ID and cloud flag, then calls
			// LocalizationManager.SaveLanguage before the table is written and uploaded.
			m_hData.Clear();

			// Save language
			LocalizationManager.SaveLanguage();

			Save(true);
		}

        public static bool CheckSpaceAvailable()
        {
            // Android asks StatFs about the save file path; other platforms use SaveLoadPCAccess,
            // which returns true.
            return Application.platform == RuntimePlatform.Android ? SaveLoadAndroidAccess.IsSpaceAvailable(sDirectoryPath + sFileName, m_lBytesSpaceNeeded) : SaveLoadPCAccess.IsSpaceAvailable(sDirectoryPath + sFileName, m_lBytesSpaceNeeded);
        }

        /*******************************************************************************
        ///
        ///
        ///  PROPERTIES
        ///
        /// 
        *******************************************************************************/

        public static bool IsLoaded
        {
            get { return m_bLoaded; }
        }

        /*******************************************************************************
		///
		///
		///  SAVE AND LOAD
		///
		/// 
		*******************************************************************************/

        /// <summary>
        /// Encodes the current game state to a file and saves it.
        /// Will be automatically saved on cloud
        /// </summary>
        public static void Save(bool bSaveOnCloud = true)
        {
            if (!Directory.Exists(sDirectoryPath))
            {
                Directory.CreateDirectory(sDirectoryPath);
            }

            Save(sDirectoryPath + sFileName, bSaveOnCloud);
        }

        /// <summary>
        /// Encodes the current game state to a file and saves it.
        /// </summary>
        private static void Save(string filePath, bool bSaveOnCloud)
        {
			if(m_hData == null)
			{
				m_hData = new Hashtable();
			}

            Stream stream = File.Open(filePath, FileMode.Create);

            // Relies on Init having run, directly or through Load, because the formatter is
            // created only there.
            m_oBinaryFormatter.Serialize(stream, m_hData);

			if(bSaveOnCloud)
			{
				// The stream length after serializing sizes the upload buffer. A successful upload
				// sets the cloud flag in memory only, so the flag reaches the file on the next
				// Save.
				SaveOnCloud((int)stream.Length);
			}

            if (!CheckSpaceAvailable())
            {
                stream.Dispose();
            }
            
            stream.Close();
        }

        /// <summary>
        /// Loads from file.
        /// Will be automatically load from cloud
        /// </summary>
        public static void Load()
        {
			if(!m_bInit)
			{
				Init();
			}
				
            if (!Directory.Exists(sDirectoryPath))
            {
                Directory.CreateDirectory(sDirectoryPath);
            }
			
            LoadLocalFile(sDirectoryPath + sFileName);

			// check if save was ever saved in the cloud
			if(GetInt(m_sSavedOnCloudToken, 0) != 0)
			{
				if (!CloudSaveLoadManager.LoadFromCloud(CloudSaveID, CloudLoadCallback))
				{
					CloudLoadCallback(false, null);
				}
			}
			else
			{
				// With no cloud copy, loading is complete now; otherwise m_bLoaded waits for
				// CloudLoadCallback.
				m_bLoaded = true;
			}
        }

        /// <summary>
        /// Recovers local save
        /// </summary>
        private static void LoadLocalFile(string filePath)
        {
			if(m_hData == null)
			{
				m_hData = new Hashtable();
			}

            if (File.Exists(filePath))
            {
                Stream stream = File.Open(filePath, FileMode.Open);
                if (stream.Length > 0)
                {
                    m_hData = (Hashtable)m_oBinaryFormatter.Deserialize(stream);
                }
                stream.Close();
            }
			else
			{
				// will save on cloud on next save
				SetInt(m_sSavedOnCloudToken, 0);
			}
        }


		public static void ForceLoadFromCloud()
		{
			if (!CloudSaveLoadManager.ShowSavesOnCloud(ForcedCloudLoadCallback))
			{
				ForcedCloudLoadCallback(false, null);
			}
		}

		/*******************************************************************************
		///
		///
		///  CLOUD SAVE AND CLOUD LOAD
		///
		/// May or may not be used depending on reference
		/*******************************************************************************/


		/// <summary>
		/// Saves the current data in the cloud
		/// </summary>
		private static void SaveOnCloud(int iDataSize)
		{
			m_oSaveStrem = ByteFromHashtable(m_hData, iDataSize);
			if (!CloudSaveLoadManager.SaveToCloud(CloudSaveID, m_oSaveStrem, CloudSaveCallback))
			{
				CloudSaveCallback(false);
			}
		}


		private static void CloudSaveCallback(bool bSuccess)
		{
			if(bSuccess)
			{
				SetInt(m_sSavedOnCloudToken, 1);
			}
		}

		/// <summary>
		/// Function is called when cloud load is completed (in case of sucess or failure)
		/// </summary>
		/// <param name="bSuccess">If its load successfuly</param>
		/// <param name="oData">Cloud save data</param>
		private static void CloudLoadCallback(bool bSuccess, byte[] oData)
		{
			// On success, cloud data replaces local data only when it has more played time, and
			// the result is saved locally without re-uploading. Otherwise the local table is saved
			// and uploaded. m_bLoaded turns true whatever the outcome.
			if (bSuccess && HashtableFromByte(oData))
			{
				// merge save data
				if (IsCloudAdvance())
				{
					m_hData.Clear();
					// A new table is built so that later edits don't change m_hCloudData.
					m_hData = new Hashtable(m_hCloudData);
					Save(false);
				}

				else
				{
					Save(true);
				}
			}

			// set language if there is one saved, update other settings
			oData = null;
			LocalizationManager.SetSavedLanguage();

			if (ResetSettingsCallback != null)
			{
				ResetSettingsCallback();
			}

			m_bLoaded = true;
		}

		/// <summary>
		/// This function is for forced cloud load
		/// </summary>
		/// <param name="bSuccess">If its load successfuly</param>
		/// <param name="oData">Cloud save data</param>
		private static void ForcedCloudLoadCallback(bool bSuccess, byte[] oData)
		{
			if (bSuccess && HashtableFromByte(oData))
			{
				m_hData.Clear();
				m_hData = new Hashtable(m_hCloudData);
				Save(false);

				// update other settings
				oData = null;

				if (ResetSettingsCallback != null)
				{
					ResetSettingsCallback();
				}

				m_bLoaded = true;
			}
		}


		/*******************************************************************************
		///
		///
		///  HELPERS
		///
		/*******************************************************************************/

		private static string CloudSaveID
		{
			get
			{
				// Generated once and kept in the table, so the ID persists with the next Save. On
				// first use it also triggers Load through GetString.
				string sCloudID = GetString(m_sCloudSaveIDToken, string.Empty);
				if (sCloudID == string.Empty)
				{
					sCloudID = Guid.NewGuid().ToString();
					SetString(m_sCloudSaveIDToken, sCloudID);
				}

				return sCloudID;
			}
		}

		private static byte[] ByteFromHashtable(Hashtable hData, int length)
		{
			byte[] streamOut = new byte[length];
			MemoryStream stream = new MemoryStream(streamOut);
			stream.Position = 0;
			m_oBinaryFormatter.Serialize(stream, m_hData);
			
			return streamOut;
		}

		private static bool HashtableFromByte(byte[] savedByte)
		{
			// An empty array returns false so callers skip the merge. Callers reach here only when
			// bSuccess is true, so the null passed on failure paths never arrives.
			if(savedByte.Length > 0)
			{
				if (m_hCloudData == null)
				{
					m_hCloudData = new Hashtable();
				}

				MemoryStream stream = new MemoryStream();
				stream.Write(savedByte, 0, savedByte.Length);
				stream.Position = 0;

				m_hCloudData = (Hashtable) m_oBinaryFormatter.Deserialize(stream);

				return true;
			}
			else
			{
				return false;
			}
		}

		private static bool IsCloudAdvance()
		{
			// Cloud wins only when it holds a played-time entry strictly greater than the local
			// one. For example, cloud 120 against local 100 picks cloud, while equal values keep
			// local.
			return (
				m_hCloudData.Contains(Statistics.PlayedTimeToken) &&
				(int)m_hCloudData[Statistics.PlayedTimeToken] > GetInt(Statistics.PlayedTimeToken, 0)
			);
		}
	}
}
