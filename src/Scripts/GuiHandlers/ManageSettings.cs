using UnityEngine;

public class ManageSettings : MonoBehaviour
{
	public UIToggle VRToggle;
	public UISlider VREffect;
	public GameObject DisableVRSettings;

	/// <summary>
	/// Static so the values persist across scene loads and can be read without an instance.
	/// </summary>
	public static class VRSettings
	{
		public static bool VREnable;
		public static float VREffect;
	}

	// Use this for initialization
	void Start()
	{
		NotificationCenter.DefaultCenter().AddObserver(this, "ClickOnVRToggle");
		InitializeVRSettings();
	}

	void OnDestroy()
	{
		NotificationCenter.DefaultCenter().RemoveObserver(this, "ClickOnVRToggle");
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	void InitializeVRSettings()
	{
		//enable VR related parameters only if we are building/playing on a Window machine

		if (Application.platform == RuntimePlatform.WindowsPlayer ||
		    Application.platform == RuntimePlatform.WindowsEditor)
		{
			// A missing key reads as 0, so VR starts disabled until the user enables it.
			if (PlayerPrefs.GetInt("ObvoRa_VREnable") == 1)
			{
				SetVREnable(true);
			} 
			else 
			{
				SetVREnable(false);//otherwise set to false
			}
			
			if(PlayerPrefs.HasKey("ObvoRa_VREffect"))
			{
				SetVREffect(PlayerPrefs.GetFloat("ObvoRa_VREffect"));
			}
			else
			{
				// The effect defaults to 0.5 until a value has been saved.
				SetVREffect(.5f);//set the default VR Effect 
			}
		}
		else //if we are no on a Widows machine disable all VR setting
		{
			SetVREnable(false);//otherwise set to false
			SetVREffect(0f);
			DisableVRSettings.SetActive(true);
		}
	}

	void ClickOnVRToggle(Notification n)
	{
		SetVREnable (VRToggle.value);

	}

	/// <summary>
	/// Saves the choice, then loads the matching TOC scene unless that scene is already loaded. A
	/// call during startup can therefore switch scenes.
	/// </summary>
	void SetVREnable(bool isEnabled)
	{
		VRSettings.VREnable = isEnabled;

		if (isEnabled)
		{
			if (VRToggle != null)
				VRToggle.value = true;

			PlayerPrefs.SetInt("ObvoRa_VREnable", 1);
			if(Application.loadedLevelName != "TOC_zSpace" )
			{
				Application.LoadLevel("TOC_zSpace");
            }
		}

		else
		{
			if (VRToggle != null)
				VRToggle.value = false;
			PlayerPrefs.SetInt("ObvoRa_VREnable", 0);
			
			if(Application.loadedLevelName != "TOC_Desktop" )
			{
				Application.LoadLevel("TOC_Desktop");
			}
		}
	}


	public void VREffectOnValueChange()
	{
		SetVREffect(VREffect.value);
	}

	void SetVREffect(float valueToSet)
	{
		VRSettings.VREffect = valueToSet;

		if (VREffect != null)
		{
			VREffect.value = valueToSet;
		}
		PlayerPrefs.SetFloat("ObvoRa_VREffect", valueToSet);
	}
}
