using System.Collections.Generic;
using PelteTo;
using UnityEngine;

namespace ObvoRa
{
	// what the valid keys authorise: the local keys and those of the signed-in user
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
			NotificationCenter.DefaultCenter().AddObserver(this, "LoginIsSeccessful");
			NotificationCenter.DefaultCenter().AddObserver(this, "ClickLogout");
			localKeyController = LocalKeyController.use;
			localKeyController.OnLocalKeyChange += UpdateFlags;
			UpdateFlags();
		}

		private void OnDestroy()
		{
			NotificationCenter.DefaultCenter().RemoveObserver(this, "LoginIsSeccessful");
			NotificationCenter.DefaultCenter().RemoveObserver(this, "ClickLogout");
			if (localKeyController) localKeyController.OnLocalKeyChange -= UpdateFlags;
		}

		private void LoginIsSeccessful()
		{
			UpdateFlags();
		}

		private void ClickLogout()
		{
			// after User has dropped the session on the same message
			Invoke("UpdateFlags", 0f);
		}

		public void UpdateFlags()
		{
			List<CAUserKey> keys = new List<CAUserKey>();
			if (localKeyController.myLicense != null)
				keys.AddRange(localKeyController.myLocalKeys.keys);
			if (User.use.userIsAuthenticated && User.use.awsSession != null && User.use.awsSession.UserKeys != null)
				keys.AddRange(User.use.awsSession.UserKeys);

			bool standalone = HasValidKey(keys, ProductManager.use.standaloneKeyIDs);
			bool vr = HasValidKey(keys, ProductManager.use.vrKeyIDs);
			bool zSpace = HasValidKey(keys, ProductManager.use.zSpaceKeyIDs);
			if (standalone == isAuthorizedForStandalone && vr == isAuthorizedForVR && zSpace == isAuthorizedForZSpace)
				return;

			isAuthorizedForStandalone = standalone;
			isAuthorizedForVR = vr;
			isAuthorizedForZSpace = zSpace;
			Debug.Log("Authorized for standalone: " + standalone + ", VR: " + vr + ", zSpace: " + zSpace);
			NotificationCenter.DefaultCenter().PostNotification(this, "AuthorizationFlagsHaveBeenUpdated");
		}

		private bool HasValidKey(List<CAUserKey> keys, List<KeyTypeIdLookup.KeyTypeName> types)
		{
			return keys.Exists(k => k.DaysLeft() != 0 && types.Contains(KeyTypeIdLookup.use.GetKeytypeName(k.KeyTypeId)));
		}
	}
}
