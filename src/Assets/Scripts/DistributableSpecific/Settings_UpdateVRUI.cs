/*
 * Shows the VR stereo-effect slider only when the hardware platform is VR, and otherwise shows a
 * description. Slider changes are posted to the NotificationCenter as they happen.
 */
using UnityEngine;
using ObvoRa;

public class Settings_UpdateVRUI : MonoBehaviour {
	public GameObject discription;
	public GameObject VRUI;
	public UISlider slider;
	public UILabel sliderLabel;
	
		
	public void OnFlipEyes(){
		NotificationCenter.DefaultCenter().PostNotification(this, "VR_FlipEyes");
	}
	

	
	
	private bool _isShown;
	private float _prevSliderVal;
	// Update is called once per frame
	void Update () {
		// The label shows the value as a truncated whole percent, so 0.456 gives 45%.
		var roundedNumber = (int) (slider.value * 100);
		sliderLabel.text = string.Format(I2.Loc.ScriptLocalization_CS.Get("Effect:") + " {0}%", roundedNumber);
		
		// Nothing is posted while the slider is hidden or when the value is unchanged since the
		// last post, so dragging sends at most one notification per frame.
		if (!_isShown || _prevSliderVal == slider.value)
			return;
		
		_prevSliderVal = slider.value;
		
		NotificationCenter.DefaultCenter().PostNotification(this, "VR_SetStereoEffect", slider.value);
	}
	
	void Start () {
		
		
		// Seeding the previous value from the controller keeps the first frame from posting the
		// same effect straight back.
		_prevSliderVal = PelteTo.VRController.use.stereoEffect;
		UpdateUI();
		PelteTo.ApplicationVariables.use.OnChange += UpdateUI;
	}
	
	void OnDestroy(){
		if(PelteTo.ApplicationVariables.use != null){
			PelteTo.ApplicationVariables.use.OnChange -= UpdateUI;
		}
	}
	
	void UpdateUI(){
		if(PelteTo.ApplicationVariables.use.hardwarePlatform == PelteTo.ApplicationVariables.HardwarePlatform.VR){
			_isShown = true;	
			slider.value = PelteTo.VRController.use.stereoEffect;
			discription.SetActive(false);
			VRUI.SetActive(true);
		}else{
			_isShown = false;
			discription.SetActive(true);
			VRUI.SetActive(false);
		}
		

	}
}
