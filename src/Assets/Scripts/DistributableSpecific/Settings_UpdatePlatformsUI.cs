/*
 * Shows the desktop, VR and zSpace platform choices, with a check mark on the current one. The
 * buttons only write ApplicationVariables.use.hardwarePlatform. UpdateUI runs in Start and on each
 * OnChange event, and decides which items are visible from the OS, VR support and the two
 * authorization flags. It hides the whole panel when neither extra platform is authorized.
 */
using UnityEngine;

public class Settings_UpdatePlatformsUI : MonoBehaviour {
	public GameObject desktopItem;
	public GameObject vrItem;
	public GameObject zSpaceItem;

	public UISprite desktopCheck;
	public UISprite vrCheck;
	public UISprite zSpaceCheck;
	
	public void SetPlatformToZSpace(){
		PelteTo.ApplicationVariables.use.hardwarePlatform = PelteTo.ApplicationVariables.HardwarePlatform.zSpace;
	}
	
	public void SetPlatformToVR(){
		PelteTo.ApplicationVariables.use.hardwarePlatform = PelteTo.ApplicationVariables.HardwarePlatform.VR;
	}

	public void SetPlatformToDesktop(){
		PelteTo.ApplicationVariables.use.hardwarePlatform = PelteTo.ApplicationVariables.HardwarePlatform.Desktop;
	}
	
	void UpdateUI (){

		//only allows vr on windows
		if(PelteTo.ApplicationVariables.use.osPlatform != PelteTo.ApplicationVariables.OSPlatform.PC || PelteTo.VRController.canDoVR == false) {
            // Outside PC, or when VR is not possible, the panel is switched off before any item is
            // touched.
            gameObject.SetActive(false);
			return;
		}

		bool atLeastOnePlatformIsAvailable = false;
		
		// Both optional items start hidden on each call, so a revoked authorization removes its
		// item. The desktop item is only ever switched on here, never off.
		vrItem.SetActive(false);
		zSpaceItem.SetActive(false);
		
		//only activtes accoring to what's available
		if(ObvoRa.AuthorizeApplication.use.isAuthorizedForVR == true){
			desktopItem.SetActive(true);
			vrItem.SetActive(true);
			atLeastOnePlatformIsAvailable = true;		
		}
		if(ObvoRa.AuthorizeApplication.use.isAuthorizedForZSpace == true){
			desktopItem.SetActive(true);
			zSpaceItem.SetActive(true);
			atLeastOnePlatformIsAvailable = true;
		}
		
		//if no extra platform is available, turn everything off
		if(atLeastOnePlatformIsAvailable == false){
			gameObject.SetActive(false);
			return;
		}else{//soemthing is available
			gameObject.SetActive(true);
			
			// When the platform is one of the three values, exactly one check mark is white. For
			// any other value, all three are clear.
			if(PelteTo.ApplicationVariables.use.hardwarePlatform == PelteTo.ApplicationVariables.HardwarePlatform.Desktop){
				desktopCheck.color = Color.white;
			}else{
				desktopCheck.color = Color.clear;
			}
			
			if(PelteTo.ApplicationVariables.use.hardwarePlatform == PelteTo.ApplicationVariables.HardwarePlatform.VR){
				vrCheck.color = Color.white;
			}else{
				vrCheck.color = Color.clear;
			}
			
			if(PelteTo.ApplicationVariables.use.hardwarePlatform== PelteTo.ApplicationVariables.HardwarePlatform.zSpace){
				zSpaceCheck.color = Color.white;
			}else{
				zSpaceCheck.color = Color.clear;
			}
		}

	}

	// Use this for initialization
	void Start () {
        PelteTo.ApplicationVariables.use.OnChange += UpdateUI;
		UpdateUI();
	}

    void OnDestroy() {
        if (PelteTo.ApplicationVariables.use != null) {
            PelteTo.ApplicationVariables.use.OnChange -= UpdateUI;
        }
    }
}
