/*
 * Keeps the zView settings section in step with the hardware platform and the zView manager.
 * UpdateUI is the one place that chooses which controls are visible. On zSpace it checks whether a
 * zView component exists and is initialized, then picks the toggle, mode switch, labels or install
 * warning from the manager's availableGUI, and syncs toggle and switch with the connection and
 * mode. On any other platform it hides the section and disconnects zView. It runs from Start, from
 * both OnChange events, once more 0.1 seconds after Start, and every LateUpdate.
 */
using UnityEngine;
using ObvoRa;

public class Settings_UpdateZViewUI : MonoBehaviour {
	public UI_ToggleEvent toggle;
	public UI_Switch modeSwitch;
	public GameObject standardLabel;
    public GameObject standardNoAugmentedLabel;
	public GameObject discription;
	public GameObject zViewUI;
	public GameObject installWarning;
	
	/// <summary>
	/// Refreshed on every UpdateUI call while on zSpace, so a value set from outside does not last.
	/// </summary>
	public bool zViewInstalled = false;
	
	public void ClickOnToggle(){
		PelteTo.zViewManager.use.ToggleZViewConnection();
		
	}
	
	// Use this for initialization
	void Start () {
        UpdateUI();

		PelteTo.zViewManager.use.OnChange += UpdateUI;
        PelteTo.ApplicationVariables.use.OnChange += UpdateUI;

		// Starting value for the toggle. After Start, UpdateUI keeps it in step through
		// ForceToggle_Quiet.
		toggle.initalState = PelteTo.zViewManager.use.isConnected;

        modeSwitch.OnSwitchChange += HandleOnSwitchChange;

        zSpace.zView.ZView zView = FindObjectOfType(typeof(zSpace.zView.ZView)) as zSpace.zView.ZView;
		zViewInstalled = (zView != null && zView.IsInitialized());

		Invoke("UpdateUI", 0.1f);
	}

    void HandleOnSwitchChange(int mode) {
		Debug.Log("Settings_UpdateZViewUI - HandleOnSwitchChange: " + mode);
        // Option 1 of the switch means standard and anything else means augmented, matching the
        // SelectOption1 and SelectOption2 choice in UpdateUI.
        if (mode == 1) {
			PelteTo.zViewManager.use.SetZViewModeStandard();
		} else {
			PelteTo.zViewManager.use.SetZViewModeAugmented();
		}
	}
	
	
	void OnDestroy(){
        if (PelteTo.zViewManager.use != null) PelteTo.zViewManager.use.OnChange -= UpdateUI;
        if (PelteTo.ApplicationVariables.use != null) PelteTo.ApplicationVariables.use.OnChange -= UpdateUI;
	}
	
	/// <summary>
	/// Repaints every frame, so the section follows changes even when no OnChange event is raised.
	/// </summary>
	void LateUpdate(){
		UpdateUI();
	}
	
	void UpdateUI(){
		if(PelteTo.ApplicationVariables.use.hardwarePlatform == PelteTo.ApplicationVariables.HardwarePlatform.zSpace){			
			discription.SetActive(false);
			zViewUI.SetActive(true);

            zSpace.zView.ZView zView = FindObjectOfType(typeof(zSpace.zView.ZView)) as zSpace.zView.ZView;
			zViewInstalled = (zView != null && zView.IsInitialized());		
			
			if(zViewInstalled == false){
				toggle.gameObject.SetActive(false);
				modeSwitch.gameObject.SetActive(false);
				standardLabel.SetActive(false);
                standardNoAugmentedLabel.SetActive(false);
				installWarning.SetActive(true);
			}else{

				if( PelteTo.zViewManager.use.availableGUI == PelteTo.zViewManager.AvailableGUIMode.standardAndAugmented){
					toggle.gameObject.SetActive(true);
					modeSwitch.gameObject.SetActive(true);
					standardLabel.SetActive(false);
                    standardNoAugmentedLabel.SetActive(false);
					installWarning.SetActive(false);
                } else if (PelteTo.zViewManager.use.availableGUI == PelteTo.zViewManager.AvailableGUIMode.standardNoAugmented) {
                    toggle.gameObject.SetActive(true);
                    modeSwitch.gameObject.SetActive(false);
                    standardLabel.SetActive(false);
                    standardNoAugmentedLabel.SetActive(true);
                    installWarning.SetActive(false);
                } else if (PelteTo.zViewManager.use.availableGUI == PelteTo.zViewManager.AvailableGUIMode.standard) {
					toggle.gameObject.SetActive(true);
					modeSwitch.gameObject.SetActive(false);
					standardLabel.SetActive(true);
                    standardNoAugmentedLabel.SetActive(false);
					installWarning.SetActive(false);
				}else{
					toggle.gameObject.SetActive(true);
					modeSwitch.gameObject.SetActive(false);
					standardLabel.SetActive(false);
                    standardNoAugmentedLabel.SetActive(false);
					installWarning.SetActive(false);
				}
			}
				
			// Only a visible toggle is synced with the connection state. The mode switch below is
			// synced whether or not it is shown.
			if(toggle.gameObject.activeSelf) toggle.ForceToggle_Quiet(PelteTo.zViewManager.use.isConnected);
			if(PelteTo.zViewManager.use.mode == PelteTo.zViewManager.Mode.augmented){
				modeSwitch.SelectOption2();
			}else{
				modeSwitch.SelectOption1 ();
			}
			
		}else{
			discription.SetActive(true);
			zViewUI.SetActive(false);
			modeSwitch.gameObject.SetActive(false);

			standardLabel.SetActive(true);
            // Off zSpace, the manager is told to disconnect on every call, which includes every
            // LateUpdate.
            standardNoAugmentedLabel.SetActive(false);
			//make sure zView is always off
			PelteTo.zViewManager.use.Disconnect();
		}
	}
}
