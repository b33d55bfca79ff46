/*
 * Turns the machine's stored keys into three flags. UpdateFlags runs on each OnLocalKeyChange from
 * LocalKeyController and checks, for standalone, VR and zSpace, whether any local key is unexpired
 * and has a type in ProductManager's list for that group. It then posts
 * AuthorizationFlagsHaveBeenUpdated; until UpdateFlags first runs, all three flags stay false.
 */
using System.Collections.Generic;
using PelteTo;
using UnityEngine;

namespace ObvoRa
{
	// what the valid keys on this machine authorise
	public class AuthorizeApplication : SpawnedSingleton
	{
		private static AuthorizeApplication _use;

		private LocalKeyController localKeyController;

		public bool isAuthorizedForStandalone { get; private set; }
		public bool isAuthorizedForVR { get; private set; }
		public bool isAuthorizedForZSpace { get; private set; }

		public static AuthorizeApplication use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;
					_use = rootGO.AddComponent<AuthorizeApplication>();
				}
				return _use;
			}
		}

		private void Awake()
		{
			_use = this;
			localKeyController = LocalKeyController.use;
			localKeyController.OnLocalKeyChange += UpdateFlags;
		}

		private void OnDestroy()
		{
			if (localKeyController) localKeyController.OnLocalKeyChange -= UpdateFlags;
		}

		// a key authorises this machine once it is on it: the local keys alone count
		public void UpdateFlags()
		{
			List<CAUserKey> keys = localKeyController.myLicense != null ? localKeyController.myLocalKeys.keys : new List<CAUserKey>();
			isAuthorizedForStandalone = HasValidKey(keys, ProductManager.use.standaloneKeyIDs);
			isAuthorizedForVR = HasValidKey(keys, ProductManager.use.vrKeyIDs);
			isAuthorizedForZSpace = HasValidKey(keys, ProductManager.use.zSpaceKeyIDs);
			Debug.Log("Authorized for standalone: " + isAuthorizedForStandalone + ", VR: " + isAuthorizedForVR + ", zSpace: " + isAuthorizedForZSpace);
			NotificationCenter.DefaultCenter().PostNotification(this, "AuthorizationFlagsHaveBeenUpdated");
		}

		private bool HasValidKey(List<CAUserKey> keys, List<KeyTypeIdLookup.KeyTypeName> types)
		{
			// DaysLeft is -1 for a key without an expiry date, which counts as valid. Only 0,
			// meaning expired or an unparsable date, excludes a key.
			return keys.Exists(k => k.DaysLeft() != 0 && types.Contains(KeyTypeIdLookup.use.GetKeytypeName(k.KeyTypeId)));
		}
	}
}
