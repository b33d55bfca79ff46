/*
 * Exercises the settings screens. Each test creates the components a scene would hold, fills their
 * fields with bare GameObjects and widgets, and runs a frame so they start. It then drives them
 * through their click methods, toggles, sliders or posted notifications. Checks go to the
 * controllers those reach (VRController, Mouse3DController, zViewManager and the ZView component),
 * to PlayerPrefs and translations, and to Engine.browserRequests for pages opened. Restart then
 * shows which choices are saved and read back on the next run in the same data folder.
 */
using System;
using System.IO;
using System.Runtime.Versioning;
using System.Threading;
using CyberAnatomy;
using FocusPanelLogic;
using I2.Loc;
using ObvoRa;
using PelteTo;
using UnityEngine;
using Xunit;
using zSpace.zView;
using AV = PelteTo.ApplicationVariables;

public class SettingsTests : PlayerTest
{
	static GameObject Go() { return new GameObject(); }

	static void Post(string name, object data = null) { NotificationCenter.DefaultCenter().PostNotification(null, name, data); }

	/// <summary>
	/// Windows player with an OpenGL device name in place of the NULL device that PlayerTest sets.
	/// </summary>
	static void Windows() { Application.platform = RuntimePlatform.WindowsPlayer; SystemInfo.graphicsDeviceVersion = "OpenGL 4.5"; }

	/// <summary>
	/// Unlike the LicenceTests helper, this does not set the platform; tests that need Windows call
	/// Windows first.
	/// </summary>
	static void StartPlayer() { Make<LoadCommonControllers>(); Engine.Frames(2); }

	// keys taken to this machine, as CodeController adds them
	static void Authorize(params KeyTypeIdLookup.KeyTypeName[] types)
	{
		// These keys carry only an id and a type, with no expiry fields set.
		foreach (KeyTypeIdLookup.KeyTypeName t in types)
			Post("AddLocalKey", new CAUserKey { UniqueId = t.ToString(), KeyTypeId = KeyTypeIdLookup.use.GetId(t) });
	}

	/// <summary>
	/// Makes the platforms widget with its three items and check sprites, plus
	/// ApplyPlatformHardwareSettings and a camera, then runs one frame so they all start.
	/// </summary>
	static Settings_UpdatePlatformsUI PlatformsUI()
	{
		Settings_UpdatePlatformsUI ui = Make<Settings_UpdatePlatformsUI>();
		ui.desktopItem = Go(); ui.vrItem = Go(); ui.zSpaceItem = Go();
		ui.desktopCheck = Make<UISprite>(); ui.vrCheck = Make<UISprite>(); ui.zSpaceCheck = Make<UISprite>();
		Make<ApplyPlatformHardwareSettings>();
		Make<Camera>();
		Engine.Frame();
		return ui;
	}

	[Fact]
	public void PlatformButtonsShowAuthorisedOnesSwitchAndApply()
	{
		Windows();
		StartPlayer();
		// With no keys, a Windows start is expected on Desktop.
		Assert.Equal(AV.HardwarePlatform.Desktop, AV.use.hardwarePlatform);
		Authorize(KeyTypeIdLookup.KeyTypeName.VREnabled);
		Post("SetPlatformToVR");
		int changes = 0;
		Make<CyberAnatomySimState>().OnNewSimState += () => changes++;
		Make<FocusMenuManager>().OnChange += () => changes++;
		Settings_UpdatePlatformsUI ui = PlatformsUI();
		// Only VR is authorised besides desktop, so the zSpace item stays hidden; the VR platform
		// turns on stereo and the 3D mouse.
		Assert.True(ui.desktopItem.activeSelf && ui.vrItem.activeSelf && !ui.zSpaceItem.activeSelf);
		Assert.True(VRController.use.enableStereoscopic && Mouse3DController.use.enable3DMouse);

		// Going back to desktop swaps the checks and turns both VR features off, and the two
		// change handlers together count 2.
		ui.SetPlatformToDesktop();
		Assert.Equal((Color.white, Color.clear), (ui.desktopCheck.color, ui.vrCheck.color));
		Assert.False(VRController.use.enableStereoscopic || Mouse3DController.use.enable3DMouse);
		Assert.Equal(2, changes);
		Assert.Empty(errors);
	}

	[Fact]
	public void SavedPlatformReadBackUnauthorisedFallsBackHiddenOffWindows()
	{
		Windows();
		StartPlayer();
		Authorize(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled);
		PlatformsUI();
		Post("SetPlatformToZSpace");
		Assert.True(zSpaceController.isUsingZSpace && VRController.use.enableStereoscopic && !Mouse3DController.use.enable3DMouse);
		// After Restart the saved zSpace platform is read back before any controller starts. With
		// the licence file deleted, the start finds no zSpace key and falls back to Desktop,
		// hiding the platform buttons.
		Restart();
		Windows();
		Assert.Equal(AV.HardwarePlatform.zSpace, AV.use.hardwarePlatform);
		File.Delete(PathManager.use.commonApplicationData + "/LocalLicense.xml");
		StartPlayer();
		Assert.Equal(AV.HardwarePlatform.Desktop, AV.use.hardwarePlatform);
		Assert.False(PlatformsUI().gameObject.activeSelf);

		// This run does not call Windows, and the test expects the platform buttons hidden even
		// with both keys added.
		Restart();
		StartPlayer();
		Authorize(KeyTypeIdLookup.KeyTypeName.VREnabled, KeyTypeIdLookup.KeyTypeName.zSpaceEnabled);
		Assert.False(PlatformsUI().gameObject.activeSelf);
	}

	[Fact]
	public void GermanMovesCheckTranslatesAndSurvivesRestart()
	{
		Settings_UpdateLanguageUI ui = Make<Settings_UpdateLanguageUI>();
		ui.englishCheck = Make<UISprite>();
		ui.germanCheck = Make<UISprite>();
		Engine.Frame();
		// Choosing German swaps the check sprites, saves German under CA_Language and switches the
		// translations; after Restart the language is read back from that pref.
		ui.SetLanguageToGerman();
		Assert.Equal((Color.white, Color.clear), (ui.germanCheck.color, ui.englishCheck.color));
		Assert.Equal("German", PlayerPrefs.GetString("CA_Language"));
		Assert.Equal("Verbleibende Tage", ScriptLocalization_CS.Get("Days Left"));
		Restart();
		Assert.Equal(AV.LanguageName.German, AV.use.language);
		Assert.Equal("Verbleibende Tage", ScriptLocalization_CS.Get("Days Left"));
	}

	[Fact]
	public void ResetAppliesSavedLanguageAllLanguagesHaveAllTerms()
	{
		// The saved pref is read through AV.use.language; ResetCurrentLanguage is what applies it
		// to the translations.
		PlayerPrefs.SetString("CA_Language", "Korean");
		Assert.Equal(AV.LanguageName.Korean, AV.use.language);
		Post("ResetCurrentLanguage");
		Assert.Equal("남은 일수", ScriptLocalization_CS.Get("Days Left"));

		string previous = null;
		foreach (AV.LanguageName name in Enum.GetValues(typeof(AV.LanguageName)))
		{
			AV.use.language = name;
			// The first argument is read before the assignment, so each pass compares the previous
			// language with the new one and fails if setting the name leaves CurrentLanguage
			// unchanged; previous starts at null.
			Assert.NotEqual(previous, previous = LocalizationManager.CurrentLanguage);
			// Every language has to translate each of these terms.
			foreach (string term in "Return,Activate,days,for Desktop,for zSpace,for Stereoscopic 3D,Demo User,Enable,Days Left,Effect:,Full screen,Exit full screen,No Expiration,Expired,Seats".Split(','))
				Assert.NotNull(LocalizationManager.GetTermTranslation(term));
		}
		AV.use.language = AV.LanguageName.French;
		Assert.Equal("Sans expiration,Expiré,Postes", string.Join(",", ScriptLocalization_CS.Get("No Expiration"), ScriptLocalization_CS.Get("Expired"), ScriptLocalization_CS.Get("Seats")));
		Assert.Empty(errors);
	}

	// the VR settings of the settings scene, wired as it wires them
	static ManageSettings VRSettingsScene()
	{
		Windows();
		// Starts on TOC_Desktop so that a later level change can be seen.
		Application.LoadLevel("TOC_Desktop");
		Settings_UpdateVRUI vr = Make<Settings_UpdateVRUI>();
		vr.discription = Go(); vr.VRUI = Go(); vr.slider = Make<UISlider>(); vr.sliderLabel = Make<UILabel>();
		ManageSettings settings = vr.gameObject.AddComponent<ManageSettings>();
		settings.VRToggle = Make<UIToggle>(); settings.VREffect = vr.slider;
		// The slider's change event is wired to ManageSettings as the scene wires it, so moving
		// the slider reaches VRController.
		EventDelegate.Add(vr.slider.onChange, settings.VREffectOnValueChange);
		Engine.Frame();
		return settings;
	}

	[Fact]
	public void VRSliderAndFlipReachVRControllerSettingsSavedAndKept()
	{
		Settings_UpdateVRUI vr = VRSettingsScene().GetComponent<Settings_UpdateVRUI>();
		// 0.85 is expected to appear as the label Effect: 85%, in VRController and under
		// ObvoRa_VREffect.
		vr.slider.value = 0.85f;
		Engine.Frame();
		Assert.Equal("Effect: 85%", vr.sliderLabel.text);
		Assert.Equal((0.85f, 0.85f), (VRController.use.stereoEffect, PlayerPrefs.GetFloat("ObvoRa_VREffect")));
		vr.OnFlipEyes();
		Assert.True(VRController.use.eyesFlipped);

		Restart();
		// After Restart the slider and VRController start from the saved 0.85; turning VR on saves
		// ObvoRa_VREnable as 1 and loads TOC_zSpace.
		ManageSettings settings = VRSettingsScene();
		Assert.Equal((0.85f, 0.85f, 0.85f), (VRController.use.stereoEffect, settings.VREffect.value, PlayerPrefs.GetFloat("ObvoRa_VREffect")));
		settings.VRToggle.value = true;
		Post("ClickOnVRToggle");
		Assert.Equal((1, "TOC_zSpace"), (PlayerPrefs.GetInt("ObvoRa_VREnable"), Application.loadedLevelName));
	}

	Settings_UpdateZViewUI ZViewUI()
	{
		// The zView options are set up as on the zSpace platform, with the toggle's change event
		// wired to ClickOnToggle.
		AV.use.hardwarePlatform = AV.HardwarePlatform.zSpace;
		Settings_UpdateZViewUI ui = Make<Settings_UpdateZViewUI>();
		ui.toggle = Make<UI_ToggleEvent>(); ui.modeSwitch = Make<UI_Switch>();
		ui.standardLabel = Go(); ui.standardNoAugmentedLabel = Go(); ui.discription = Go(); ui.zViewUI = Go(); ui.installWarning = Go();
		EventDelegate.Add(ui.toggle.onChange, ui.ClickOnToggle);
		Engine.Frame();
		return ui;
	}

	[Fact]
	public void ZViewToggleConnectsSwitchSetsModeOffZSpaceDisconnects()
	{
		// ZView exists before the UI starts, so the UI finds it. The first click connects, option
		// 2 picks augmented mode, and the next click disconnects.
		ZView zView = Make<ZView>();
		Settings_UpdateZViewUI ui = ZViewUI();
		ui.toggle.SendMessage("OnClick");
		ui.modeSwitch.ClickOption2();
		Engine.Frame();
		Assert.True(zView.IsConnected() && ui.toggle.isOn && !ui.installWarning.activeSelf);
		Assert.Equal(ZView.ModeType.Augmented, zView.GetMode());
		ui.toggle.SendMessage("OnClick");
		Assert.False(zView.IsConnected());

		// Connected again, then leaving the zSpace platform is expected to disconnect and show the
		// description without a frame running.
		ui.toggle.SendMessage("OnClick");
		AV.use.hardwarePlatform = AV.HardwarePlatform.Desktop;
		Assert.True(!zView.IsConnected() && ui.discription.activeSelf);
	}

	[Fact]
	public void NoZViewWarnsNoAugmentedModeOffersStandard()
	{
		// Without a ZView the install warning shows and the toggle hides. Once a frame has run
		// with a ZView that offers no augmented mode, the standard-only label shows and the switch
		// hides. Asking for augmented then leaves standard, since this ZView refuses modes it does
		// not offer.
		Settings_UpdateZViewUI ui = ZViewUI();
		Assert.True(ui.installWarning.activeSelf && !ui.toggle.gameObject.activeSelf);
		Make<ZView>().augmentedModeAvailable = false;
		Engine.Frame();
		Assert.True(ui.standardNoAugmentedLabel.activeSelf && !ui.modeSwitch.gameObject.activeSelf);
		zViewManager.use.SetZViewModeAugmented();
		Assert.Equal(zViewManager.Mode.standard, zViewManager.use.mode);
	}

	[Fact, SupportedOSPlatform("linux")]
	public void OpenLogWritesOpensCopyFillsClipboardFor5s()
	{
		// the shell opens files with xdg-open: this one records what it opens
		string opener = dataFolder + "/xdg-open", path = Environment.GetEnvironmentVariable("PATH");
		// The script writes its first argument to a file named after itself plus .txt.
		File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" >$0.txt");
		// 0x1C0 is UserRead | UserWrite | UserExecute, so the owner can run the script.
		File.SetUnixFileMode(opener, (UnixFileMode)0x1C0);
		Make<LoadCommonControllers>();
		Engine.Frame();
		Settings_UpdateLogUI ui = Make<Settings_UpdateLogUI>();
		ui.copyButtonGO = Make<SetAllButtonsEnabledState>().gameObject; ui.copyFeedbackLabel = Go();
		ui.copyButtonGO.AddComponent<UIButton>();
		UIButton other = Make<UIButton>();
		other.transform.parent = ui.copyButtonGO.transform;
		// The data folder goes first on PATH so this script is found as xdg-open; PATH is put back
		// even if the click throws.
		Environment.SetEnvironmentVariable("PATH", dataFolder + ":" + path);
		try { ui.ClickOnOpenLog(); } finally { Environment.SetEnvironmentVariable("PATH", path); }
		Assert.Contains("Log started", File.ReadAllText(Log.use.GetLogOutputPath()));
		// The opener runs as its own process, so its record is awaited for up to 5000 ms; it must
		// hold the log file's path followed by the newline echo adds.
		Assert.True(SpinWait.SpinUntil(() => File.Exists(opener + ".txt") && File.ReadAllText(opener + ".txt") == Log.use.GetLogOutputPath() + "\n", 5000));

		// Copying fills the system clipboard with the log, hides the copy button and disables the
		// other buttons under it; 5.1 seconds later they are back and the feedback label is
		// hidden.
		ui.ClickOnCopyLog();
		Assert.Contains("Log started", GUIUtility.systemCopyBuffer);
		Assert.False(ui.copyButtonGO.activeSelf || other.isEnabled);
		Engine.Seconds(5.1f);
		Assert.True(ui.copyButtonGO.activeSelf && other.isEnabled && !ui.copyFeedbackLabel.activeSelf);
	}

	Settings_UpdateTermsAndConditions ClickTermsAndWebPage()
	{
		// The terms component sits on a UIButton so its enabled state can be read afterwards.
		Settings_UpdateTermsAndConditions terms = Make<UIButton>().gameObject.AddComponent<Settings_UpdateTermsAndConditions>();
		terms.mainLabel = Go(); terms.feedbackLabel = Go();
		ShowWebpageOnClick page = Make<ShowWebpageOnClick>();
		page.URL = "http://play.example/help";
		Engine.Frame();
		terms.SendMessage("OnClick");
		page.SendMessage("OnClick");
		return terms;
	}

	[Fact]
	public void TermsWebPageOpenFullscreenFlipsOnClickAndEscape()
	{
		UIButton button = Make<UIButton>();
		FullscreenToggle full = button.gameObject.AddComponent<FullscreenToggle>();
		full.fullscreenSprite = "full"; full.windowedSprite = "windowed"; full.myTooltip = Make<UILabel>();
		UIButton terms = ClickTermsAndWebPage().GetComponent<UIButton>();
		// On the desktop player both pages go through OpenURL, and the terms button stays disabled
		// until about 5 seconds have passed.
		Assert.Equal(new[] { "OpenURL http://play.example/EULA.pdf", "OpenURL http://play.example/help" }, Engine.browserRequests);
		Assert.False(terms.isEnabled);
		Engine.Seconds(5.1f);
		Assert.True(terms.isEnabled);

		// A click goes full screen and shows the windowed sprite and the exit tooltip; Escape
		// followed by a frame switches back.
		full.SendMessage("OnClick");
		Assert.Equal((true, "windowed", "Exit full screen"), (Screen.fullScreen, button.normalSprite, full.myTooltip.text));
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.Equal((false, "full", "Full screen"), (Screen.fullScreen, button.normalSprite, full.myTooltip.text));

		Restart();
		// As a web player the same clicks become browser calls: ExternalEval with a quoted
		// window.open for the terms, and ExternalCall with its arguments for the page.
		Application.platform = RuntimePlatform.WindowsWebPlayer;
		ClickTermsAndWebPage();
		Assert.Equal(new[] { "ExternalEval window.open('http://play.example/EULA.pdf','_blank')", "ExternalCall window.open(http://play.example/help, _blank)" }, Engine.browserRequests);
	}
}
