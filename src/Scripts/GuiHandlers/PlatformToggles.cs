/*
 * Sets up the desktop, VR and zSpace radio buttons and records the chosen scene in
 * SceneManager.caSceneToUse and PlayerPrefs. On VR-capable setups it enables VR and zSpace by
 * authorization, toggles the button for the current scene, and falls back to desktop when that
 * scene is not authorized. Otherwise it hides the VR and zSpace buttons, shrinks the widget, and
 * picks the web or desktop scene by OS platform.
 */
using UnityEngine;

public class PlatformToggles : MonoBehaviour {
	
	public UI_RadioButton desktop;
	
	public UI_RadioButton vr;

	public UI_RadioButton zSpace;

	private UI_RadioButton myRadio;
	
	// Use this for initialization
	void Start () {
		
		myRadio = GetComponent<UI_RadioButton>();
		
		//if vr capable
		
		if(PelteTo.VRController.canDoVR)
		{
			// These buttons stay visible but are enabled only when the app holds the matching
			// authorization.
			vr.SetEnabledState(ObvoRa.AuthorizeApplication.use.isAuthorizedForVR);
            zSpace.SetEnabledState(ObvoRa.AuthorizeApplication.use.isAuthorizedForZSpace);
			
			if(ObvoRa.SceneManager.use.caSceneToUse == ObvoRa.SceneManager.use.caDesktop)
			{
				desktop.SetToggle(true);
			}
			
			else if(ObvoRa.SceneManager.use.caSceneToUse == ObvoRa.SceneManager.use.caVR)
			{
				if(ObvoRa.AuthorizeApplication.use.isAuthorizedForVR)
				{
					vr.SetToggle(true);
				}
				else
				{
					// The stored VR scene is not authorized, so both the toggle and the scene drop
					// back to desktop.
					desktop.SetToggle(true);
					SetScene(ObvoRa.SceneManager.use.caDesktop);
				}
			}
			
			else if(ObvoRa.SceneManager.use.caSceneToUse == ObvoRa.SceneManager.use.caZSpace)
			{
				if(ObvoRa.AuthorizeApplication.use.isAuthorizedForZSpace)
				{
					zSpace.SetToggle(true);
				}
				else
				{
					desktop.SetToggle(true);
					SetScene(ObvoRa.SceneManager.use.caDesktop);
				}
			}
			
			// Toggle observers are added only in this branch; on other setups the lone desktop
			// button has nothing to switch to.
			NotificationCenter.DefaultCenter().AddObserver(this, "DesktopToggled");
			NotificationCenter.DefaultCenter().AddObserver(this, "VRToggled");
            NotificationCenter.DefaultCenter().AddObserver(this, "zSpaceToggled");
			
		}
		else
		{
			vr.gameObject.SetActive(false);
            zSpace.gameObject.SetActive(false);
			
			//get widget and resize 
			UIWidget w = GetComponent<UIWidget>();
			// Height for the desktop button alone once the other two rows are hidden.
			w.height = 65;
			
			//set toggle values
			desktop.SetToggle(true);

			if(PelteTo.ApplicationVariables.use.osPlatform == PelteTo.ApplicationVariables.OSPlatform.Web)
			{
				SetScene(ObvoRa.SceneManager.use.caWeb);
			}
			else
			{
				SetScene(ObvoRa.SceneManager.use.caDesktop);
			}
			
		}
	}
	
	void OnDestroy()
	{
		NotificationCenter.DefaultCenter().RemoveObserver(this, "DesktopToggled");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "VRToggled");
        NotificationCenter.DefaultCenter().RemoveObserver(this, "zSpaceToggled");
	}
	
	void DesktopToggled(Notification n)
	{
		bool toggle = (bool) n.data;
		if(toggle == false)
		{
			return;
		}

		SetScene(ObvoRa.SceneManager.use.caDesktop);
	}
	
	void VRToggled(Notification n)
	{
		bool toggle = (bool) n.data;

		if(toggle == false)
		{
			return;
		}
		
		SetScene(ObvoRa.SceneManager.use.caVR);
	}
	
	void zSpaceToggled(Notification n)
	{
		bool toggle = (bool)n.data;

		if (toggle == false)
		{
			return;
		}
		
		SetScene(ObvoRa.SceneManager.use.caZSpace);
	}
	
	/// <summary>
	/// Writes only on a change, storing the scene under CA_LastCAScene in PlayerPrefs as well as in
	/// SceneManager.
	/// </summary>
	void SetScene(string sceneName)
	{
		if(ObvoRa.SceneManager.use.caSceneToUse == sceneName)
		{
			return;
		}		
		
		ObvoRa.SceneManager.use.caSceneToUse = sceneName;
		
		PlayerPrefs.SetString("CA_LastCAScene", sceneName);
	}
}
