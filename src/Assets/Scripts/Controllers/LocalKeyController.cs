/*
 * Keeps this machine's user license keys and their file on disk. At startup CheckForStoredKeys
 * loads LocalLicense.xml or, if it is absent, converts an older encrypted key file into that
 * format. Later, AddLocalKey, RemoveLocalKey and LoginIsSeccessful notifications edit the key
 * list, and each edit is saved through WriteAuthorization, which posts RefreshKeyList. The
 * handlers dereference myLicense, so CheckForStoredKeys must run before them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace PelteTo
{
	/// <summary>
	/// Format of the older key file, tied to one device id; read only by
	/// CheckForOldStoredKeysAndConvert.
	/// </summary>
	[Serializable]
	public class LocalKeys
	{
		[XmlIgnore]
		public DateTime lastDate = new DateTime();
		
		public string systemID = "";
		
		/// <summary>
		/// Carries lastDate through XML because the DateTime field is excluded; both directions use
		/// the current culture's default date format.
		/// </summary>
		public string lastDateString
		{
			get { return lastDate.ToString();}
			set { lastDate = DateTime.Parse(value);}
		}
		
		public List<CAUserKey> keys = new List<CAUserKey>();
	}
	
	/// <summary>
	/// Key set kept inside LocalLicense; it records the addresses from GetCurrentMacs instead of a
	/// device id.
	/// </summary>
	[Serializable]
	public class LocalKeys_v2
	{
		[XmlIgnore]
		public DateTime lastDate = new DateTime();
		
		public List<string> systemMacs = new List<string>();
		
		public string lastDateString
		{
			get { return lastDate.ToString();}
			set { lastDate = DateTime.Parse(value);}
		}
		
		public List<CAUserKey> keys = new List<CAUserKey>();
	}
	
	
	public class LocalKeyController : SpawnedSingleton
	{
		public event Action OnLocalKeyChange;
		
		public LocalLicense myLicense;
	
		// passthru property for local key file
		public LocalKeys_v2 myLocalKeys { get { return myLicense.localKeys; } }

		
		// Singleton
		private static LocalKeyController _use;
		
		public static LocalKeyController use
		{
			get {
				if (!_use)
				{
					if(rootGO == null) return null;	
					_use = rootGO.AddComponent<LocalKeyController>();
				}
				
				return _use;
			}
		}	
		

	
		void Start()
		{
			// used for creating and loading keys to a file
			NotificationCenter.DefaultCenter().AddObserver(this, "AddLocalKey");
			NotificationCenter.DefaultCenter().AddObserver(this, "RemoveLocalKey");
			
			NotificationCenter.DefaultCenter().AddObserver(this, "LoginIsSeccessful");
		}

		void OnDestroy()
		{
			NotificationCenter.DefaultCenter().RemoveObserver(this, "AddLocalKey");
			NotificationCenter.DefaultCenter().RemoveObserver(this, "RemoveLocalKey");
			NotificationCenter.DefaultCenter().RemoveObserver(this, "LoginIsSeccessful");
		}
		
		/// <summary>
		/// After login on PC or OSX, replaces each stored key that shares a UniqueId with a session
		/// key by the session's object. Changes are collected first because the list cannot be
		/// edited while enumerated, and replacements go to the end: stored [A, B] with session
		/// [B2], B2 having B's id, becomes [A, B2]. The file is written only if something matched.
		/// </summary>
		void LoginIsSeccessful()
		{
			if(!ApplicationVariables.isLocal)
				return;
			
			if(myLicense == null || myLicense.localKeys == null || myLicense.localKeys.keys == null)
				return;

			bool didModify = false;
			List<CAUserKey> keysToRemove = new List<CAUserKey>();
			List<CAUserKey> keysToAdd = new List<CAUserKey>();
			foreach(CAUserKey myKey in myLicense.localKeys.keys)
			{
				foreach(CAUserKey awsKey in User.use.awsSession.UserKeys)
				{
					if(awsKey.UniqueId == myKey.UniqueId)
					{
						keysToRemove.Add(myKey);
						keysToAdd.Add(awsKey);
						didModify = true;
					}
				}
			}
			
			if(didModify)
			{
				foreach(CAUserKey key in keysToRemove)
				{
					myLicense.localKeys.keys.Remove(key);
				}
					
				foreach(CAUserKey key in keysToAdd)
				{
					myLicense.localKeys.keys.Add(key);
				}
				Debug.Log("Writing new authorization - LoginIsSeccessful");
				WriteAuthorization();
				
				if (OnLocalKeyChange != null)OnLocalKeyChange();
			}
		}
			
		/// <summary>
		/// Expects the notification data to be a CAUserKey; a key whose UniqueId is already stored
		/// is refused with a warning, so ids stay unique through this path.
		/// </summary>
		void AddLocalKey(Notification n)
		{
			CAUserKey newKey = (CAUserKey)n.data;

			CAUserKey matchingKey = GetCAUserKeyFromUniqueID(newKey.UniqueId);
			if (matchingKey != null)
			{
				Debug.LogWarning("Attempting to add a key that already exists in the LocalKeyController");
				return;
			}
			
			
			myLicense.localKeys.keys.Add(newKey);			
			if (OnLocalKeyChange != null)OnLocalKeyChange();
			Debug.Log("Writing new authorization - AddLocalKey");
			WriteAuthorization();
		}
		
		/// <summary>
		/// Removes the first key with a matching UniqueId; returning right after Remove keeps the
		/// loop from continuing over the changed list. An unknown id changes nothing and writes no
		/// file.
		/// </summary>
		void RemoveLocalKey(Notification n)
		{
			CAUserKey rmvKey = (CAUserKey)n.data;
			
			foreach (CAUserKey key in myLicense.localKeys.keys)
			{
				if(key.UniqueId == rmvKey.UniqueId)
				{
					
					myLicense.localKeys.keys.Remove(key);
					if (OnLocalKeyChange != null)OnLocalKeyChange();
					Debug.Log("Writing new authorization - RemoveLocalKey");
					WriteAuthorization();
					return;
				}
			}
		}
		
		public virtual void UpdateFlags()
		{
			Debug.Log("Update Flags in the parent class");
		}
		
		/// <summary>
		/// Stamps the current time and this machine's addresses before saving. Save errors are
		/// logged and swallowed, and RefreshKeyList is posted even when the write failed.
		/// </summary>
		protected void WriteAuthorization()
		{
			Debug.Log("LocalKeyController - WriteAuthorization");
			myLicense.localKeys.lastDate = DateTime.Now;
			myLicense.localKeys.systemMacs = myLicense.GetCurrentMacs();
			
			myLicense.UpdateDate();
			
			try
			{
				Utilities.SerializeToFile(myLicense, PathManager.use.commonApplicationData + "/LocalLicense.xml");
			}
			catch(IOException e)
			{
				Debug.LogWarning("Caught IO exception when trying to write LocalLicense.xml: "+ e.Message.ToString());
			}
			catch(System.Exception e)
			{
				Debug.LogWarning("Caught exception when trying to write LocalLicense.xml: "+ e.Message.ToString());
			}

			NotificationCenter.DefaultCenter().PostNotification(this, "RefreshKeyList");
		}
		
		/// <summary>
		/// Starts from a fresh license, which stays empty on Unknown or Web builds. A missing file
		/// hands over to the old-format conversion, while an unreadable or invalid file keeps the
		/// fresh license and posts no LocalKeysReadIn.
		/// </summary>
		public void CheckForStoredKeys()
		{			
			myLicense = InitLocalLicense();
			
			if(ApplicationVariables.use.osPlatform == ApplicationVariables.OSPlatform.Unknown || ApplicationVariables.use.osPlatform == ApplicationVariables.OSPlatform.Web)
			{
				return;
			}
			
			string path = PathManager.use.commonApplicationData + "/LocalLicense.xml";
			
			Debug.Log("Attempting to read license file: " + path);
			
			if(!File.Exists(path))
			{
				Debug.Log("License file not found. Attempting to read previous format now.");
				
				CheckForOldStoredKeysAndConvert();
				return;
			}
			
			LocalLicense v3License = Utilities.DeserializeFromFile<LocalLicense>(path);
			
			
			if (v3License == null || v3License.localKeys == null)
			{
				Debug.LogWarning("Failed to deserailize local keys.");
				return;
			}
			
			if(!v3License.IsLicenseValid())
			{
				Debug.LogWarning("The license that was read in is invalid. Ignoring stored keys");
				return;
			}
			Debug.Log("Successfully read license file");
					
			myLicense = v3License;
			
			if (OnLocalKeyChange != null) OnLocalKeyChange();
			
			NotificationCenter.DefaultCenter().PostNotification(this, "LocalKeysReadIn");
		}
		
		/// <summary>
		/// Tries CALocalKeys.lic, then CSLocalKeys.lic, reading only the first line. Keys are
		/// accepted only if decryption and deserialization succeed and the stored systemID equals
		/// this device's identifier; they are then appended to the license InitLocalLicense created
		/// and saved in the new format. The old file is left in place.
		/// </summary>
		public void CheckForOldStoredKeysAndConvert()
		{
			if(ApplicationVariables.use.osPlatform == ApplicationVariables.OSPlatform.Unknown || ApplicationVariables.use.osPlatform == ApplicationVariables.OSPlatform.Web)
			{
				return;
			}
			
			string path = PathManager.use.commonApplicationData + "/CALocalKeys.lic";
			
			Debug.Log("Attempting to read old license file: " + path);
			
			if(!File.Exists(path))
			{
				Debug.Log("Old license file not found. Trying one more time.");
				
				path = PathManager.use.commonApplicationData + "/CSLocalKeys.lic";
				
				Debug.Log("Attempting to read old license file: " + path);
				
				if(!File.Exists(path))
				{
					Debug.Log("Old license file not found at all.");
					return;
				}
			}
			
			string serializedKeys;
			using (StreamReader reader = new StreamReader(path))
			{
				serializedKeys = reader.ReadLine();
			}
			
			string systemId = SystemInfo.deviceUniqueIdentifier;
			
			Debug.Log("System ID: " + systemId);
				
			string uencodedSerializedKeys = string.Empty;
			
			try
			{
				uencodedSerializedKeys = CryptKeeper.DecryptString(serializedKeys, "LocalKeys", systemId, "LOCAL_KEYS_SECRET_PLACEHOLDER");
			}
			catch(Exception e)
			{
				Debug.LogWarning("Caught exception while decrypting local keys. Would be deleting stored keys: " + e.Message);
				return;
			}
			// now deserialize back into the structure			

			LocalKeys deserializedKeys = Utilities.Deserialize<LocalKeys>(uencodedSerializedKeys);
			
			if (deserializedKeys == null)
			{
				Debug.LogWarning("Failed to deserailize local keys. Would be deleting stored keys.");
				return;
			}

			if (deserializedKeys.systemID != systemId)
			{
				Debug.LogWarning("Machine ID is incorrect. Ignoring stored keys");
				return;
			}
			
			Debug.Log("Successfully read old license file");
			
			
			Debug.Log("Converting to new license file and writing file");
			foreach (CAUserKey k in deserializedKeys.keys)
			{
				myLicense.localKeys.keys.Add(k);
			}
			myLicense.localKeys.systemMacs = myLicense.GetCurrentMacs();
			
			WriteAuthorization();
			
			
			if (OnLocalKeyChange != null) OnLocalKeyChange();
			
			NotificationCenter.DefaultCenter().PostNotification(this, "LocalKeysReadIn");
		}
		
		/// <summary>
		/// Null-safe linear search by UniqueId; an absent license or empty list gives false.
		/// </summary>
		public bool IsUsingKey(string keyID)
		{
			if (myLicense == null || myLicense.localKeys == null || myLicense.localKeys.keys == null || myLicense.localKeys.keys.Count == 0)
				return false;

			foreach (CAUserKey k in myLicense.localKeys.keys)
			{
				if (k.UniqueId == keyID)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// For Unknown or Web builds the license is returned as constructed, without a date or
		/// addresses.
		/// </summary>
		private LocalLicense InitLocalLicense()
		{	
			LocalLicense newLicense = new LocalLicense();
			
			if(ApplicationVariables.use.osPlatform == ApplicationVariables.OSPlatform.Unknown || ApplicationVariables.use.osPlatform == ApplicationVariables.OSPlatform.Web)
			{
				return newLicense;
			}
			
			newLicense.localKeys.lastDate = DateTime.Now;
			newLicense.localKeys.systemMacs = newLicense.GetCurrentMacs();
			
			return newLicense;
		}
		
		/// <summary>
		/// True as soon as any stored key reports a DaysLeft other than zero; an empty list gives
		/// false.
		/// </summary>
		public bool HasValidHardwareKey()
		{
			foreach(CAUserKey key in myLicense.localKeys.keys)
			{
				if(key.DaysLeft() != 0)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Returns the first key with the given UniqueId, or null; AddLocalKey relies on this to
		/// refuse duplicates.
		/// </summary>
		public CAUserKey GetCAUserKeyFromUniqueID(string uniqueID)
		{
			foreach(CAUserKey key in myLicense.localKeys.keys)
			{
				if(key.UniqueId == uniqueID)
					return key;
			}
			
			return null;
		}

	}
}
