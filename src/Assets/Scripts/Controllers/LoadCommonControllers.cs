using UnityEngine;
using PelteTo;

namespace PelteTo
{
	public class LoadCommonControllers : MonoBehaviour 
	{
		// Use this for initialization

		virtual public void Start () 
		{
			//We're going to init first because we want the log file to have as few junk lines as possible
			//The most important thing is that it logs stuff, then it should be reorganized as necessary
			Log.Init();
			Version.Init();
			
			// Not 100% sure we need to do this. The user.cs singleton, upon its use, will check itself for a "rememberUser"
			// flag and log that user in. This MAY be needed to be called from before the user cs is used.
			PathManager.Init();

			// PathManager is initialised first because CheckForStoredKeys reads
			// PathManager.use.commonApplicationData. Stored keys are loaded before the
			// authorization flags are updated and before the remembered user is logged in.
			LocalKeyController.use.CheckForStoredKeys();
			ObvoRa.AuthorizeApplication.use.UpdateFlags();
			User.use.CheckForRememberMe();
			CyberDisplay.Init();
			ApplicationQuitController.Init();
		}
	}
}
