/*
 * Holds process-wide settings for the running build: the OS platform, the chosen display hardware
 * and the UI language. Awake detects the OS and VR capability, then picks the starting hardware
 * and language from config, a saved file and PlayerPrefs, without raising any change events. Later
 * changes go through the property setters, which persist the new value and raise OnChange.
 * Hardware changes can also arrive as notifications, including authorization updates that force a
 * switch. The static properties answer platform questions for other code through the lazily
 * created instance.
 */
using System;
using System.IO;
using UnityEngine;
using CyberAnatomy;
using FocusPanelLogic;
using I2.Loc;
using ObvoRa;

namespace PelteTo
{
	public class ApplicationVariables : SpawnedSingleton
	{
		private static ApplicationVariables _use;
		
		public enum OSPlatform { Web, PC, OSX, Linux, Unknown, IOS };
		private OSPlatform _osPlatform = OSPlatform.Unknown;
		
		/// <summary>
		/// Member names are saved with ToString to PlayerPrefs and to a file, and
		/// GetHardwarePlatform matches the saved text against VR and zSpace, so renaming a member
		/// changes how saved choices map. NA is the starting value chosen for web builds.
		/// </summary>
		public enum HardwarePlatform { Desktop, VR, zSpace, NA};
		private HardwarePlatform _hardwarePlatform;

		/// <summary>
		/// Names are stored under CA_Language via ToString and read back by exact string match in
		/// GetLanguage, so renaming a member makes saved choices fall back to English.
		/// </summary>
		public enum LanguageName
		{
			English,
			Arabic,
			Chinese_Simplified,
			Chinese_Traditional,
			English_Basic,
			English_Intermediate,
			French,
			German,
			Indonesian,
			Italian,
			Japanese,
			Korean,
			Portuguese,
			Spanish,
			Turkish,
			Vietnamese, 
			Russian
		}

		private bool _isEditor;
		
		private bool _init;

		/// <summary>
		/// Static, and cleared by GetPlatform when the OS is not recognised; nothing here sets it
		/// back to true.
		/// </summary>
		public static bool initWasSuccessful = true;
		
		/// <summary>Event triggered when applicationVariables change</summary>
		/// <remarks>
		/// Use to register objects interest in new applicationVariables states. 
		/// <code>
		/// if (ApplicationVariables.use != null)
		/// 	ApplicationVariables.use.OnChange += new Action(Function to handle event);
		/// </code>
		/// </remarks>
		public event Action OnChange;

		private LanguageName _language;

		/// <summary>
		/// Returns the existing instance or adds one to rootGO; when rootGO is null it returns null
		/// instead of creating anything.
		/// </summary>
		public static ApplicationVariables use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;	
					_use = rootGO.AddComponent<ApplicationVariables>();
				}
				
				return _use;
			}
		}

		/// <summary>
		/// True only for PC and OSX; Linux, Web, Unknown and IOS count as not local, which
		/// LocalKeyController uses to skip key syncing after login.
		/// </summary>
		public static bool isLocal
		{	// Passthru for accessing Application Variables.
			get {
				if (use.osPlatform == OSPlatform.PC || use.osPlatform == OSPlatform.OSX)
					return true;
				else {return false;}
			}
		}

		/// <summary>
		/// These three read the instance through use, so they track the current hardwarePlatform;
		/// with NA all three are false.
		/// </summary>
		public static bool isVR
		{	// Passthru for accessing Application Variables.
			get {
				if (use.hardwarePlatform == HardwarePlatform.VR)
					return true;
				else {return false;}
			}
		}

		public static bool isZSpace
		{	// Passthru for accessing Application Variables.
			get {
				if (use.hardwarePlatform == HardwarePlatform.zSpace)
					return true;
				else {return false;}
			}
		}

		public static bool isDesktop
		{	// Passthru for accessing Application Variables.
			get {
				if (use.hardwarePlatform == HardwarePlatform.Desktop)
					return true;
				else {return false;}
			}
		}

		/// <summary>
		/// OnChange fires only on a real change; Awake writes the field directly, so startup
		/// detection raises no event.
		/// </summary>
		public OSPlatform osPlatform
		{
			get {return _osPlatform;}
			set {
				if (value == _osPlatform) return;
				_osPlatform = value;
				if (OnChange != null) OnChange();
			}
		}

		public HardwarePlatform hardwarePlatform
		{
			get {return _hardwarePlatform;}
			// On a real change the value is stored, saved to PlayerPrefs, broadcast through
			// OnChange, the sim state and focus menu, then written to the ProgramData file that
			// GetHardwarePlatform reads on the next start. File errors are only logged, so the new
			// value still applies for this run.
			set {
				if (_hardwarePlatform == value) return;
				_hardwarePlatform = value;
				PlayerPrefs.SetString("CA_HardwarePlatform", value.ToString()); 
				if (OnChange != null) OnChange();

				if (CyberAnatomySimState.use != null)
					CyberAnatomySimState.use.TriggerNewSimState();

				if (FocusMenuManager.use != null)
					FocusMenuManager.use.BroadcastChange();
				
				try {
					Utilities.SerializeToFile(value.ToString(), "C:\\ProgramData\\QuareRa\\CA_HardwarePlatform.txt");
				}
				catch(IOException e) {
					Debug.LogWarning("Caught IO exception when trying to write CA_HardwarePlatform.txt: "+ e.Message);
				}
				catch(System.Exception e) {
					Debug.LogWarning("Caught exception when trying to write CA_HardwarePlatform.txt: "+ e.Message);
				}
			}
		}

		public bool isEditor
		{	// Make the variable publicly visible (get), but not editable (except through this class).
			get {return _isEditor;}
		}
		
		/// <summary>
		/// Assigning _use first makes a scene-placed component the instance before other code calls
		/// use.
		/// </summary>
		private void Awake()
		{
			_use = this;

			NotificationCenter.DefaultCenter().AddObserver(this, "AuthorizationFlagsHaveBeenUpdated");

			NotificationCenter.DefaultCenter().AddObserver(this, "SetPlatformToZSpace");
			NotificationCenter.DefaultCenter().AddObserver(this, "SetPlatformToVR");
			NotificationCenter.DefaultCenter().AddObserver(this, "SetPlatformToDesktop");

			NotificationCenter.DefaultCenter().AddObserver(this, "ResetCurrentLanguage");


			// Get Platform & hardware capability
			CheckForCanDoVR();
			// CheckForCanDoVR has already run, which matters because GetHardwarePlatform below
			// reads VRController.canDoVR.
			_osPlatform = GetPlatform();
			if (_osPlatform == OSPlatform.Unknown)
				Debug.LogError("Platform is undefined");
			Debug.Log("Platform is " + _osPlatform.ToString());
			Debug.Log("Can Do VR is " + VRController.canDoVR);

			// get editor value
			_isEditor = UnityEngine.Application.isEditor;

			// Apply defaults
			_hardwarePlatform = GetHardwarePlatform();
			// Fields are set directly rather than through the setters, so nothing is saved or
			// broadcast at startup, and the language is only read here, not applied to
			// LocalizationManager.
			_language = GetLanguage();

			Debug.Log("Local Platform is " + _hardwarePlatform.ToString());
			
			_init = true;
		}

		private void SetPlatformToZSpace()
		{
			hardwarePlatform = HardwarePlatform.zSpace;
		}

		private void SetPlatformToVR()
		{
			hardwarePlatform = HardwarePlatform.VR;
		}

		private void SetPlatformToDesktop()
		{
			hardwarePlatform = HardwarePlatform.Desktop;
		}

		/// <summary>
		/// The web check comes first; Linux is recognised only as a built player, not the editor.
		/// Any other runtime clears initWasSuccessful and yields Unknown, which Awake logs as an
		/// error.
		/// </summary>
		private OSPlatform GetPlatform()
		{
			bool web = UnityEngine.Application.isWebPlayer;
			if (web)
				return OSPlatform.Web;
			else if (UnityEngine.Application.platform == RuntimePlatform.WindowsEditor ||
					   UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer)
				return OSPlatform.PC;
			else if (UnityEngine.Application.platform == RuntimePlatform.OSXEditor ||
					   UnityEngine.Application.platform == RuntimePlatform.OSXPlayer)
				return OSPlatform.OSX;
			else if (UnityEngine.Application.platform == RuntimePlatform.LinuxPlayer)
			{
				return OSPlatform.Linux;
			}

			initWasSuccessful = false;
			return OSPlatform.Unknown;
		}

		/// <summary>
		/// Priority: web builds get NA; a zSpaceDefault config gives zSpace only when VR is
		/// possible and zSpace is authorized, else Desktop, and ignores the saved file; otherwise
		/// the file decides, where only the exact text VR or zSpace counts and anything else, such
		/// as Desktop or empty, means Desktop; with no file, VR capability gives VR. PlayerPrefs is
		/// not read here.
		/// </summary>
		private HardwarePlatform GetHardwarePlatform()
		{
			HardwarePlatform defaultValue = HardwarePlatform.Desktop;

			if(UnityEngine.Application.isWebPlayer) // For Web, always run
				defaultValue = HardwarePlatform.NA;
			else if (AdditionalPlayerConfig.use.currentConfig.zSpaceDefault)
			{
				if (VRController.canDoVR && AuthorizeApplication.use != null && AuthorizeApplication.use.isAuthorizedForZSpace)
				{
					defaultValue = HardwarePlatform.zSpace;
				}
				else
				{
					defaultValue = HardwarePlatform.Desktop;
				}
			}
			else if(File.Exists(@"C:\ProgramData\QuareRa\CA_HardwarePlatform.txt")) //Check to see if there is a desired platform saved in a file (mac and PC)
			{
				string platformName = Utilities.DeserializeFromFile<string>(@"C:\ProgramData\QuareRa\CA_HardwarePlatform.txt");
				if(platformName == "VR")
					defaultValue = HardwarePlatform.VR;
				else if (platformName == "zSpace")
					defaultValue = HardwarePlatform.zSpace;
				else 
					defaultValue = HardwarePlatform.Desktop;
			}
			else if (VRController.canDoVR) // for anything where there is no saved default platform (PC only), check if we CAN do vr and default to vr
			{
				defaultValue = HardwarePlatform.VR;
			}
			else {
				defaultValue = HardwarePlatform.Desktop;
			}
			
			return defaultValue;
		}

		/// <summary>
		/// Only a Windows player or editor whose graphics device version contains OpenGL marks VR
		/// as possible; this method never sets canDoVR to false.
		/// </summary>
		private void CheckForCanDoVR()
		{
			string deviceStr = SystemInfo.graphicsDeviceVersion;
			Debug.Log("Graphics Device: " + deviceStr);
			if (UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer ||
					   UnityEngine.Application.platform == RuntimePlatform.WindowsEditor)
			{
				if (deviceStr.Contains("OpenGL"))
				{
					VRController.canDoVR = true;
				}
			}
		}


		/// <summary>
		/// At most one change is made: a zSpaceDefault config with zSpace authorization switches to
		/// zSpace, otherwise a platform that lost its authorization falls back to Desktop. Each
		/// switch goes through the setter, so it is saved and broadcast.
		/// </summary>
		private void AuthorizationFlagsHaveBeenUpdated(Notification n)
		{
			if (AdditionalPlayerConfig.use.currentConfig.zSpaceDefault && AuthorizeApplication.use.isAuthorizedForZSpace && (hardwarePlatform != HardwarePlatform.zSpace))
			{
				hardwarePlatform = HardwarePlatform.zSpace;
			}
			else if (!AuthorizeApplication.use.isAuthorizedForVR && hardwarePlatform == HardwarePlatform.VR)
			{	// default to desktop
				hardwarePlatform = HardwarePlatform.Desktop;
			}
			else if (!AuthorizeApplication.use.isAuthorizedForZSpace && hardwarePlatform == HardwarePlatform.zSpace)
			{	// default to desktop
				hardwarePlatform = HardwarePlatform.Desktop;
			}
		}

		// called when user logs in so they options are ready
		public void ResetCurrentLanguage(Notification n)
		{
			// this is a fix for a problem with setting the language on mac and pc.
			SetLanguage(LanguageName.English);
			SetLanguage(_language);
			
			
			language = _language;

			// Assigning an unchanged value to the language property returns early, so the save,
			// OnChange and notification are done explicitly here.
			PlayerPrefs.SetString("CA_Language", _language.ToString());
			if (OnChange != null) OnChange();
			NotificationCenter.DefaultCenter().PostNotification(this, "NewLanguageSelected");
		}

		public LanguageName language
		{	
			get {return _language;}
			// LocalizationManager is switched before the field changes and NewLanguageSelected is
			// posted last, so listeners see the new language already applied.
			set {
				if (_language == value) return;
				SetLanguage(value);
				_language = value;
				PlayerPrefs.SetString("CA_Language", value.ToString()); 
				if (OnChange != null) OnChange();
				NotificationCenter.DefaultCenter().PostNotification(this, "NewLanguageSelected");
			}
		}

		/// <summary>
		/// Match is exact and case-sensitive; a missing key or unknown text, for example english in
		/// lower case, yields English.
		/// </summary>
		private LanguageName GetLanguage()
		{
			LanguageName defaultValue = LanguageName.English;
			
			if(PlayerPrefs.HasKey("CA_Language"))
			{
				string currentValue = PlayerPrefs.GetString("CA_Language");
				if(currentValue == LanguageName.English.ToString())
					return LanguageName.English;
				else if (currentValue == LanguageName.Arabic.ToString())
					return LanguageName.Arabic;
				else if (currentValue == LanguageName.Chinese_Simplified.ToString())
					return LanguageName.Chinese_Simplified;
				else if (currentValue == LanguageName.Chinese_Traditional.ToString())
					return LanguageName.Chinese_Traditional;
				else if (currentValue == LanguageName.English_Basic.ToString())
					return LanguageName.English_Basic;
				else if (currentValue == LanguageName.English_Intermediate.ToString())
					return LanguageName.English_Intermediate;
				else if (currentValue == LanguageName.French.ToString())
					return LanguageName.French;
				else if (currentValue == LanguageName.German.ToString())
					return LanguageName.German;
				else if (currentValue == LanguageName.Indonesian.ToString())
					return LanguageName.Indonesian;
				else if (currentValue == LanguageName.Italian.ToString())
					return LanguageName.Italian;
				else if (currentValue == LanguageName.Japanese.ToString())
					return LanguageName.Japanese;
				else if (currentValue == LanguageName.Korean.ToString())
					return LanguageName.Korean;
				else if (currentValue == LanguageName.Portuguese.ToString())
					return LanguageName.Portuguese;
				else if (currentValue == LanguageName.Spanish.ToString())
					return LanguageName.Spanish;
				else if (currentValue == LanguageName.Turkish.ToString())
					return LanguageName.Turkish;
				else if (currentValue == LanguageName.Vietnamese.ToString())
					return LanguageName.Vietnamese;
				else if (currentValue == LanguageName.Russian.ToString())
					return LanguageName.Russian;
			}
			

			return defaultValue;
		}

		/// <summary>
		/// A value with no branch only logs a warning and leaves LocalizationManager's current
		/// language unchanged.
		/// </summary>
		private void SetLanguage(LanguageName languageToSet)
		{
			if(languageToSet == LanguageName.English)
			{
				LocalizationManager.CurrentLanguage = "English (United States)";
			}
			else if(languageToSet == LanguageName.Arabic)
			{
				LocalizationManager.CurrentLanguage = "Arabic (Arabic)";
			}
			else if(languageToSet == LanguageName.Chinese_Simplified)
			{
				LocalizationManager.CurrentLanguage = "Chinese (Simplified)";
			}
			else if(languageToSet == LanguageName.Chinese_Traditional)
			{
				LocalizationManager.CurrentLanguage = "Chinese (Traditional)";
			}
			else if(languageToSet == LanguageName.English_Basic)
			{
				LocalizationManager.CurrentLanguage = "English (Basic) [en-BZ]";
			}
			else if(languageToSet == LanguageName.English_Intermediate)
			{
				LocalizationManager.CurrentLanguage = "English (Intermediate) [en-IE]";
			}
			else if(languageToSet == LanguageName.French)
			{
				LocalizationManager.CurrentLanguage = "French (France)";
			}
			else if(languageToSet == LanguageName.German)
			{
				LocalizationManager.CurrentLanguage = "German (Germany)";
			}
			else if(languageToSet == LanguageName.Indonesian)
			{
				LocalizationManager.CurrentLanguage = "Indonesian";
			}
			else if(languageToSet == LanguageName.Italian)
			{
				LocalizationManager.CurrentLanguage = "Italian (Italy)";
			}
			else if(languageToSet == LanguageName.Japanese)
			{
				LocalizationManager.CurrentLanguage = "Japanese";
			}
			else if(languageToSet == LanguageName.Korean)
			{
				LocalizationManager.CurrentLanguage = "Korean";
			}
			else if(languageToSet == LanguageName.Portuguese)
			{
				LocalizationManager.CurrentLanguage = "Portuguese (Brazil)";
			}
			else if(languageToSet == LanguageName.Spanish)
			{
				LocalizationManager.CurrentLanguage = "Spanish (Mexico)";
			}
			else if(languageToSet == LanguageName.Turkish)
			{
				LocalizationManager.CurrentLanguage = "Turkish";
			}
			else if(languageToSet == LanguageName.Vietnamese)
			{
				LocalizationManager.CurrentLanguage = "Vietnamese";
			}
			else if(languageToSet == LanguageName.Russian)
			{
				LocalizationManager.CurrentLanguage = "Russian";
			}
			else
			{
				Debug.LogWarning("SetLanguage for language name is not currently supported: " + languageToSet.ToString());
				return;
			}
		}

		private bool _showSlideUrl;
		private bool _checkedForShowSlideUrl = false;
		/// <summary>
		/// Checks once for a file named SlideURL_on in StreamingAssets and caches the answer, so
		/// adding or removing it later in the session has no effect; its contents are not read.
		/// </summary>
		public bool ShowSlideUrl
		{
			get 
			{
				if (!_checkedForShowSlideUrl)
				{
					string path = Path.Combine(UnityEngine.Application.streamingAssetsPath, "SlideURL_on");
					if (File.Exists(path))
						_showSlideUrl = true;

					_checkedForShowSlideUrl = true;
				}

				return _showSlideUrl;
			}
		}
	}
}
