/*
 * Builds scene objects by hand and drives them with SendMessage or direct calls. The objects are
 * the table-of-contents panels, the platform toggles, the open-session tabs, the file browser and
 * a web session list item. Helpers create child objects, fill public fields by reflection and give
 * radio buttons their notification names. Assertions read child names in order, toggle states,
 * labels, PlayerPrefs and Engine.guiLabels.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using PelteTo;
using UnityEngine;
using Xunit;
using View = UniFileBrowserNGUIVersionViewController;

public class TocTests : PlayerTest
{
	private static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// each public field (GameObject or widget) gets a child object of its own
	private static void Wire(Component target)
	{
		foreach (FieldInfo f in target.GetType().GetFields())
		{
			GameObject go = Child(target.gameObject, f.Name);
			f.SetValue(target, f.FieldType == typeof(GameObject) ? go : go.AddComponent(f.FieldType));
		}
	}

	/// <summary>
	/// Each panel prefab carries TOCContentAnimations, so the TOC code can animate it in and out.
	/// </summary>
	private static GameObject Panel(string name)
	{
		return Engine.Prefab(name).AddComponent<TOCContentAnimations>().gameObject;
	}

	/// <summary>
	/// The child is named after the notification, and a UIButton is added so the enabled state can
	/// be checked.
	/// </summary>
	private static UI_RadioButton Radio(GameObject group, string notification)
	{
		UI_RadioButton r = Child(group, notification).AddComponent<UI_RadioButton>();
		r.gameObject.AddComponent<UIButton>();
		r.notificationName = notification;
		return r;
	}

	/// <summary>
	/// The manager gets a local and a web browser panel. A Tabs child holds the two radio buttons
	/// that switch between them.
	/// </summary>
	private static void OpenSessionPanel(GameObject panel)
	{
		OpenSessionManager manager = panel.AddComponent<OpenSessionManager>();
		manager.localBrowserPreface = Panel("Local");
		manager.webBrowserPrefab = Panel("Web");
		OpenSessionTabState tabs = Child(panel, "Tabs").AddComponent<OpenSessionTabState>();
		tabs.local = Radio(tabs.gameObject, "LocalDirToggled");
		tabs.web = Radio(tabs.gameObject, "WebDirToggled");
	}

	/// <summary>
	/// Joins the child names in order. For example, a tabs parent showing the local browser gives
	/// "Tabs,Local(Clone)".
	/// </summary>
	private static string Shown(Transform t) { return string.Join(",", t.Cast<Transform>().Select(c => c.name)); }

	[Fact]
	public void RadioButtonsSwitchTheTocPanelsAndTheOpenSessionTabsFollow()
	{
		// A click loads CA_Desktop. A second LaunchScene then answers ClickOnOpenTOC by loading
		// TOC_Desktop.
		Make<LaunchScene>().SendMessage("OnClick");
		Assert.Equal("CA_Desktop", Application.loadedLevelName);
		Make<LaunchScene>();
		Engine.Frame();
		NotificationCenter.DefaultCenter().PostNotification(null, "ClickOnOpenTOC");
		Assert.Equal("TOC_Desktop", Application.loadedLevelName);

		// Static state carries over between tests. Both the last-picked tab and the private
		// previousContent are reset so the TOC starts on the intro panel.
		OpenSessionManager.lastPicked = OpenSessionManager.CurrentContent.none;
		typeof(ManageTOCContent).GetField("previousContent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		ManageTOCContent toc = Make<ManageTOCContent>("Content");
		toc.introPrefab = Panel("Intro");
		toc.settingsPrefab = Panel("Settings");
		OpenSessionPanel(toc.openSessionPrefab = Panel("Open"));
		GameObject menu = new GameObject("Menu");
		UI_RadioButton settings = Radio(menu, "SettingsToggled"), open = Radio(menu, "OpenSessionToggled");
		Engine.Seconds(1);
		Assert.Equal("Intro(Clone)", Shown(toc.transform));

		settings.SendMessage("OnClick");
		Transform panel = toc.transform.GetChild(0);
		// A second click on the tab that is already chosen keeps the same panel object rather than
		// building a new one.
		settings.SendMessage("OnClick");
		Assert.Equal("Settings(Clone)", panel.name);
		Assert.Same(panel, toc.transform.Cast<Transform>().Single());

		open.SendMessage("OnClick");
		Engine.Frame();
		// The open-session panel starts on the local tab. The web tab replaces the local browser
		// with the web one.
		OpenSessionTabState tabs = toc.GetComponentInChildren<OpenSessionTabState>();
		Assert.Equal("Tabs,Local(Clone)", Shown(tabs.transform.parent));
		Assert.True(tabs.local.isToggled);
		tabs.web.SendMessage("OnClick");
		Assert.Equal("Tabs,Web(Clone)", Shown(tabs.transform.parent));
		Assert.False(tabs.local.isToggled);

		GameObject regions = new GameObject("Regions");
		regions.transform.localPosition = new Vector3(-600, 0, 0);
		// Back sits two levels below Regions. It moves Regions from x = -600 back to zero within
		// one second.
		Child(Child(regions, "Page"), "Back").AddComponent<NewSession_BackToRegions>().SendMessage("OnClick");
		Engine.Seconds(1);
		Assert.Equal(Vector3.zero, regions.transform.localPosition);
	}

	[Fact]
	public void AnUnauthorisedSceneChoiceFallsBackToDesktopAndIsSaved()
	{
		// The saved scene and canDoVR both point to VR. Clicking the VR toggle still falls back to
		// CA_Desktop and saves that choice. The finally block resets the static flag for later
		// tests.
		PlayerPrefs.SetString("CA_LastCAScene", "CA_VR");
		VRController.canDoVR = true;
		try
		{
			GameObject group = new GameObject("Platforms");
			PlatformToggles toggles = group.AddComponent<PlatformToggles>();
			toggles.desktop = Radio(group, "DesktopToggled");
			toggles.vr = Radio(group, "VRToggled");
			toggles.zSpace = Radio(group, "zSpaceToggled");
			Engine.Frame();
			Assert.True(toggles.desktop.isToggled);
			// The zSpace toggle is disabled in this setup.
			Assert.False(toggles.zSpace.GetComponent<UIButton>().isEnabled);
			toggles.vr.SendMessage("OnClick");
			Assert.Equal("CA_Desktop", ObvoRa.SceneManager.use.caSceneToUse);
			Assert.Equal("CA_Desktop", PlayerPrefs.GetString("CA_LastCAScene"));
		}
		finally
		{
			VRController.canDoVR = false;
		}
	}

	[Fact]
	public void OnTheWebPlayerOnlyTheWebTabIsOffered()
	{
		// On the web player the local tab is refused. Even with local as the last pick and a click
		// on it, only the web browser shows.
		Application.platform = RuntimePlatform.WindowsWebPlayer;
		OpenSessionManager.lastPicked = OpenSessionManager.CurrentContent.local;
		GameObject panel = new GameObject("Open");
		OpenSessionPanel(panel);
		Engine.Frame();
		OpenSessionTabState tabs = panel.GetComponentInChildren<OpenSessionTabState>();
		tabs.local.SendMessage("OnClick");
		Assert.Equal("Tabs,Web(Clone)", Shown(panel.transform));
		Assert.True(tabs.web.isToggled);
	}

	/// <summary>
	/// The model logic and the View sit on one FileBrowser child. Wire fills the View's public
	/// fields. The popup and name input then get labels, and the item prefab gets its info, label
	/// and icon sprite.
	/// </summary>
	private static View Browser(GameObject parent)
	{
		View ui = Child(parent, "FileBrowser").AddComponent<UniFileBrowserModelLogic>().gameObject.AddComponent<View>();
		Wire(ui);
		ui.FileBrowserDialogPopupList.textLabel = Child(ui.gameObject, "Path").AddComponent<UILabel>();
		ui.FileBrowserDialogTargetFileNameInputLabel.label = Child(ui.gameObject, "Name").AddComponent<UILabel>();
		GameObject item = ui.DirectoryListingItemGO = Engine.Prefab("Item");
		DirectoryDisplayListItemInfo info = item.AddComponent<DirectoryDisplayListItemInfo>();
		info.label = item.AddComponent<UILabel>();
		info.iconSprite = item.AddComponent<UISprite>();
		return ui;
	}

	private static DirectoryDisplayListItemInfo[] Items(View ui)
	{
		return ui.DirectoryListingItemsContainer.GetComponentsInChildren<DirectoryDisplayListItemInfo>();
	}

	/// <summary>
	/// Lists each entry as "sprite label". For the test folder this gives "folder sub,file a.txt".
	/// </summary>
	private static string Listed(View ui) { return string.Join(",", Items(ui).Select(i => i.iconSprite.spriteName + " " + i.label.text)); }

	/// <summary>
	/// Creates try/a.txt and try/sub/b.txt under the test's data folder.
	/// </summary>
	private string TryFolder()
	{
		string root = Path.Combine(dataFolder, "try");
		Directory.CreateDirectory(Path.Combine(root, "sub"));
		File.WriteAllText(Path.Combine(root, "a.txt"), "a");
		File.WriteAllText(Path.Combine(root, "sub", "b.txt"), "b");
		return root;
	}

	[Fact]
	public void TocFileBrowserOpensTheLastSavedFolderAndReportsTheChosenFile()
	{
		string root = TryFolder();
		// The browser opens in the folder saved under lastSavedDirectory.
		PlayerPrefs.SetString("lastSavedDirectory", root);
		TOCFileBrowser page = Make<TOCFileBrowser>();
		page.loadingText = Child(page.gameObject, "Loading");
		View ui = Browser(page.gameObject);
		Engine.Seconds(1);
		Assert.Equal("folder sub,file a.txt", Listed(ui));

		Items(ui)[0].SendMessage("OnDoubleClick");
		Engine.Frame();
		Assert.Equal("file b.txt", Listed(ui));
		// Choosing entry 1 in the path popup lists the try folder again.
		ui.FileBrowserDialogPopupList.Select(1);
		Assert.Equal("folder sub,file a.txt", Listed(ui));

		Items(ui)[1].SendMessage("OnClick");
		ui.onFileBrowserDialog_Button_2_AcceptClick();
		Engine.Frame();
		Assert.Contains("You selected file: a.txt", Engine.guiLabels);
		// Accepting reports the chosen file and hides the browser window.
		Assert.False(ui.windowFileBrowserGO.activeSelf);
		Assert.Empty(errors);
	}

	[Fact]
	public void SaveAsksBeforeOverwritingAndOpenFolderReportsTheFolder()
	{
		string root = TryFolder();
		View ui = Browser(new GameObject("Menu"));
		Engine.Frame();
		UniFileBrowserModelLogic.use.SetPath(root);
		ui.onUIMainMenu_Button_2_SaveClick();
		ui.FileBrowserDialogTargetFileNameInputLabel.value = "a.txt";
		ui.onFileBrowserDialog_Button_2_AcceptClick();
		// Saving under an existing name asks first. Cancel reports an empty label, and accepting
		// the question reports the save.
		Assert.Equal("Replace file?", ui.messageWindowHeaderLabel.text);
		ui.onMessageWindow_Button_1_CancelClick();
		Engine.Frame();
		Assert.Equal("", Engine.guiLabels.Single());
		ui.onFileBrowserDialog_Button_2_AcceptClick();
		ui.onMessageWindow_Button_2_AcceptClick();
		Engine.Frame();
		Assert.Contains("You're saving file: a.txt", Engine.guiLabels);

		ui.onMainMenu_Button_3_OpenFolderClick();
		// In open-folder mode only folders are listed, and accepting one reports its full path.
		Assert.Equal("folder sub", Listed(ui));
		Items(ui)[0].SendMessage("OnClick");
		ui.onFileBrowserDialog_Button_2_AcceptClick();
		Engine.Frame();
		Assert.Contains("You selected folder: " + Path.Combine(root, "sub"), Engine.guiLabels);
	}

	/// <summary>
	/// Receives the messages that DirectoryItem_Web sends to its parent. The method names stay
	/// spelled exactly as the item sends them.
	/// </summary>
	private class SessionList : MonoBehaviour
	{
		public string got = "";
		void SingleClickOnDirectoyItem(CAFile f) { got += "click " + f.S3Name + ";"; }
		void DoubleClickOnDirectoyItem(CAFile f) { got += "double " + f.S3Name + ";"; }
		void DeleteDirectoyItem(CAFile f) { got += "delete " + f.S3Name; }
	}

	[Fact]
	public void WebSessionItemSendsItsFileUpwardsAndCopiesItsLink()
	{
		SessionList list = Make<SessionList>();
		GameObject prefab = Engine.Prefab("Item");
		prefab.AddComponent<UIButton>();
		DirectoryItem_Web item = prefab.AddComponent<DirectoryItem_Web>();
		Wire(item);
		// When the fade on linkFeedback finishes, it calls LinkFeedbackComplete. That call brings
		// the link button back within the three seconds allowed below.
		EventDelegate.Add(item.linkFeedback.AddComponent<TweenAlpha>().onFinished, item.LinkFeedbackComplete);
		GameObject go = NGUITools.AddChild(list.gameObject, prefab);
		UIButton button = go.GetComponent<UIButton>();
		// AddChild instantiates a copy of the prefab under the list, so the item is fetched again
		// from that copy.
		item = go.GetComponent<DirectoryItem_Web>();
		item.myCAFile = new CAFile { Title = "Heart", Description = "Valves", S3Name = "s1" };
		Engine.Frame();
		Assert.Equal("Heart Valves", item.myTitle.text + " " + item.myDisc.text);

		go.SendMessage("OnClick");
		go.SendMessage("OnDoubleClick");
		// The first delete is cancelled, which restores the button and title. Only the second,
		// confirmed delete reaches the list.
		item.ClickOnTranshcan();
		item.ClickOnCancelDeleteBtn();
		Assert.True(button.isEnabled && item.myTitle.gameObject.activeSelf && !item.confirmDeleteBtn.gameObject.activeSelf);
		item.ClickOnTranshcan();
		item.ClickOnConfirmDeleteBtn();
		Assert.Equal("click s1;double s1;delete s1", list.got);

		item.ClickOnLinkBtn();
		Assert.Equal("http://media.example/Web/player.htm?session=http://sessions.example/user-sessions/s1.casession", GUIUtility.systemCopyBuffer);
		Assert.False(item.linkButton.activeSelf);
		Assert.True(Engine.Until(() => item.linkButton.activeSelf, 3));
	}
}
