/*
 * Exercises the player's licence handling end to end. Each test starts the common controllers and
 * feeds keys in through notifications posted on the default NotificationCenter: a sign-in with a
 * key list, AddLocalKey, RemoveLocalKey or SubmitKeyCode. It then checks the authorisation flags,
 * the key list and expiry widgets, and the licence file that a Restart reads back from the same
 * data folder. Catcher components record which notifications arrive, and a handler on
 * Application.logMessageReceived keeps every logged line so refusal reasons can be matched. A
 * SignInService is started only for the tests that reach the licence server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvoRa;
using PelteTo;
using ServiceStandIn;
using UnityEngine;
using Xunit;
using K = KeyTypeIdLookup.KeyTypeName;

public class LicenceTests : PlayerTest, IDisposable
{
	/// <summary>
	/// Each handler is named after a notification that Catch registers it for. SubmitKeyCodeFailed
	/// keeps the message carried in the notification's data; the others keep only the
	/// notification's name. A test can thus check both what arrived and in what order.
	/// </summary>
	private class Catcher : MonoBehaviour
	{
		public List<string> got = new List<string>();
		void SubmitKeyCodeFailed(Notification n) { got.Add((string)n.data); }
		void AuthorizationFlagsHaveBeenUpdated(Notification n) { got.Add(n.name); }
		void RefreshKeyList(Notification n) { got.Add(n.name); }
		void LocalKeysReadIn(Notification n) { got.Add(n.name); }
	}

	private readonly List<string> logs = new List<string>();
	private SignInService service;

	/// <summary>
	/// Runs after the PlayerTest constructor has reset the engine, so the handler collects only
	/// lines logged during this test.
	/// </summary>
	public LicenceTests() { Application.logMessageReceived += Log; }

	private void Log(string text, string stackTrace, LogType type) { logs.Add(text); }

	/// <summary>
	/// LicenceTests names IDisposable again, so this explicit implementation is the one called at
	/// teardown. The plain Dispose() call on its last line reaches the base class method, which
	/// resets the engine and deletes the data folder. That step comes last, after the log handler
	/// is removed and the service stopped.
	/// </summary>
	void IDisposable.Dispose()
	{
		Application.logMessageReceived -= Log;
		if (service != null) service.Stop();
		Dispose();
	}

	/// <summary>
	/// Builds a key whose UniqueId and default name are the enum name. With days null it has no
	/// expiry: HasExpirationDate is 0 and the stamp is simply now. Otherwise it expires that many
	/// days from now, written in the round-trip "o" format. For example, Key(K.CAStandalone, 3)
	/// expires three days ahead, and days -1 gives a key that expired a day ago.
	/// </summary>
	private static CAUserKey Key(K type, double? days = null, string name = null)
	{
		return new CAUserKey { UniqueId = type.ToString(), KeyTypeId = KeyTypeIdLookup.use.GetId(type), KeyTypeName = name ?? type.ToString(),
			HasExpirationDate = days == null ? 0 : 1, ExpirationDateTime = DateTime.Now.AddDays(days ?? 0).ToString("o") };
	}

	private static void Post(string name, object data = null) { NotificationCenter.DefaultCenter().PostNotification(null, name, data); }

	private static Catcher Catch(params string[] names)
	{
		Catcher c = Make<Catcher>();
		foreach (string name in names) NotificationCenter.DefaultCenter().AddObserver(c, name);
		return c;
	}

	/// <summary>
	/// Every test here runs as the Windows player. With withService, a SignInService is started and
	/// the config's ServiceURL is pointed at its BaseUrl before CodeController is made, so the
	/// controller is created already aimed at that service. Two engine frames then run before the
	/// test continues.
	/// </summary>
	private void StartPlayer(bool withService = false)
	{
		Application.platform = RuntimePlatform.WindowsPlayer;
		Make<LoadCommonControllers>();
		if (withService)
		{
			service = SignInService.Start(0, null);
			AdditionalPlayerConfig.use.currentConfig.ServiceURL = service.BaseUrl;
			Make<CodeController>();
		}
		Engine.Frames(2);
	}

	/// <summary>
	/// Imitates a finished login. The session holds exactly the given keys (none gives an empty
	/// list), and the user is marked authenticated before LoginIsSeccessful is posted, so receivers
	/// see that state when they handle it.
	/// </summary>
	private static void SignIn(params CAUserKey[] keys)
	{
		User.use.awsSession = new AWSSession { UserKeys = keys.ToList() };
		User.use.userIsAuthenticated = true;
		Post("LoginIsSeccessful");
	}

	/// <summary>
	/// Puts the component on a new child of parent, where the tests' GetComponentInChildren calls
	/// find it.
	/// </summary>
	private static T Child<T>(GameObject parent) where T : Component
	{
		GameObject go = new GameObject();
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	[Fact]
	public void KeyCodesAreRefused()
	{
		// Sign-in with no keys comes before the code is posted; the refusal is awaited with
		// Engine.Until (limit 10) before its message is checked.
		StartPlayer(true);
		Catcher c = Catch("SubmitKeyCodeFailed");
		SignIn();
		Post("SubmitKeyCode", "ABCD-1234");
		Assert.True(Engine.Until(() => c.got.Count == 1, 10));
		Assert.Equal("The licence server refuses key ABCD-1234.", c.got[0]);
	}

	[Fact]
	public void KeyListAndItsButtons()
	{
		// The prefab mirrors a key row: a GeneralUserKey with title, days and seats labels, and a
		// button whose child label holds the button text read below.
		GameObject prefab = Engine.Prefab("Key");
		GeneralUserKey g = prefab.AddComponent<GeneralUserKey>();
		g.title = Child<UILabel>(prefab); g.days = Child<UILabel>(prefab); g.seats = Child<UILabel>(prefab); g.button = Child<UIButton>(prefab);
		Child<UILabel>(g.button.gameObject);
		ManageKeyList list = Make<UIScrollView>().gameObject.AddComponent<ManageKeyList>();
		list.generalKeyPrefab = prefab;
		list.noKeysWarning = new GameObject();
		list.applicableKeysList = Make<ExpandoList_Container>();
		StartPlayer(true);
		Catcher c = Catch("SubmitKeyCodeFailed");
		CAUserKey seated = Key(K.zSpaceEnabled_Floating, 100);
		seated.HasLimitedSeats = 1; seated.MaxSeats = 5;
		// Six keys come from sign-in, and the seated zSpace key is also added locally, which the
		// test expects to turn its button into Return.
		SignIn(Key(K.CAStandalone), seated, Key(K.VREnabled_Floating, 10), Key(K.Zenvilin_Trial, 2),
			Key(K.CSStandalone), Key(K.Zenvilin_Subscription, -1));
		Post("AddLocalKey", seated);
		Engine.Frame();
		GeneralUserKey[] keys = list.applicableKeysList.GetComponentsInChildren<GeneralUserKey>();

		// Five rows are expected for six signed-in keys, with no row for CSStandalone; titles are
		// display names, not KeyTypeName values.
		Assert.Equal("Standalone,Enable zSpace,Enable Stereoscopic 3D,Demo User (Zenvilin),Monthly User", string.Join(",", keys.Select(k => k.title.text)));
		// An empty entry stands for a row whose button is hidden, here the first, Standalone row.
		Assert.Equal(",Return,Activate,Buy Now,Update", string.Join(",", keys.Select(k => k.button.gameObject.activeSelf ? k.button.GetComponentInChildren<UILabel>().text : "")));
		// Worked values: no expiry gives No Expiration; 100 days gives 100 Days Left, with Seats:
		// 5 taken from MaxSeats; the subscription dated a day ago gives Expired.
		Assert.Equal("No Expiration,100 Days Left,Seats: 5,Expired", string.Join(",", keys[0].days.text, keys[1].days.text, keys[1].seats.text, keys[4].days.text));

		// Activate (VR) and Return (zSpace) both reach the licence server and are refused; Buy Now
		// on the trial row opens the account page instead.
		keys[2].OnButtonClick();
		keys[1].OnButtonClick();
		keys[3].OnButtonClick();
		Assert.True(Engine.Until(() => c.got.Count == 2, 10));
		// The two refusals may arrive in either order, so they are sorted before comparing.
		Assert.Equal(new[] { "The licence server refuses key VREnabled_Floating.", "The licence server refuses key zSpaceEnabled_Floating." }, c.got.OrderBy(m => m));
		Assert.Contains("OpenURL http://play.example/account", Engine.browserRequests);

		// Toggling hides the rows; a later sign-in with no keys is expected to show the no-keys
		// warning.
		list.ToggleApplicableKeyList();
		Assert.False(keys[0].gameObject.activeSelf);
		SignIn();
		Assert.True(list.noKeysWarning.activeSelf);
	}

	[Fact]
	public void ExpiryLabels()
	{
		StartPlayer();
		Zenvilin zen = Make<Zenvilin>();
		zen.expirationDate = Make<UILabel>();
		// Registered 40 days ago with 30 limited days, this Zenvilin key is 10 days past its end,
		// so its label should read as expired, in red.
		zen.myKey = new CAUserKey { RegisterDateTime = DateTime.Now.AddDays(-40).ToString("o"), LimitedDays = 30 };
		// Posted before LocalKeys_GUI exists; the test expects that widget to list keys already
		// held when it starts.
		Post("AddLocalKey", Key(K.CAStandalone, 3.5));
		GameObject prefab = Engine.Prefab("Feedback");
		prefab.AddComponent<UIWidget>();
		LocalKeyFeedback fb = prefab.AddComponent<LocalKeyFeedback>();
		fb.title = Child<UILabel>(prefab); fb.keyID = Child<UILabel>(prefab); fb.expiration = Child<UILabel>(prefab);
		LocalKeys_GUI gui = Make<UIWidget>().gameObject.AddComponent<LocalKeys_GUI>();
		gui.LocalKeyFeedbackPrefab = prefab;
		gui.feedback = new GameObject();
		Engine.Frames(2);

		Assert.Equal("This key has expired", zen.expirationDate.text);
		Assert.Equal(Color.red, zen.expirationDate.color);
		fb = gui.GetComponentInChildren<LocalKeyFeedback>();
		// CAStandalone has 12 characters; the expected key ID shows the first 7 and masks the
		// other 5.
		Assert.Equal("Authorized for Standalone CAStand*****", fb.title.text + " " + fb.keyID.text);
		Assert.StartsWith("Expires in 3 days", fb.expiration.text);
		Assert.Equal(Color.yellow, fb.expiration.color);
	}

	[Fact]
	public void LocalKeysReadBackAtTheNextStart()
	{
		StartPlayer();
		Catcher c = Catch("AuthorizationFlagsHaveBeenUpdated", "RefreshKeyList");
		Assert.False(AuthorizeApplication.use.isAuthorizedForZSpace);
		Post("AddLocalKey", Key(K.CAStandalone, 3));
		Post("AddLocalKey", Key(K.zSpaceEnabled));
		// Each AddLocalKey is expected to give one flags update followed by one list refresh, so
		// two keys give four entries in that order.
		Assert.Equal("AuthorizationFlagsHaveBeenUpdated,RefreshKeyList,AuthorizationFlagsHaveBeenUpdated,RefreshKeyList", string.Join(",", c.got));

		// Restart keeps the data folder, so the next start reads the saved licence back and posts
		// LocalKeysReadIn once.
		Restart();
		c = Catch("LocalKeysReadIn");
		StartPlayer();
		Assert.Single(c.got);
		// DaysLeft gives 3 for the key saved three days ahead and -1 for the key with no expiry;
		// that no-expiry key still authorises zSpace.
		Assert.Equal(new[] { 3, -1 }, LocalKeyController.use.myLocalKeys.keys.Select(k => k.DaysLeft()));
		AuthorizeApplication auth = AuthorizeApplication.use;
		Assert.True(auth.isAuthorizedForStandalone && auth.isAuthorizedForZSpace && !auth.isAuthorizedForVR);

		// A new key object of the same type is removed rather than the one added, so removal is
		// expected to match on the key's fields.
		Post("RemoveLocalKey", Key(K.CAStandalone));
		Assert.False(auth.isAuthorizedForStandalone);
		Assert.Empty(errors);
	}

	[Fact]
	public void LocalLicenceSummary()
	{
		StartPlayer();
		Post("AddLocalKey", Key(K.CAStandalone, 3, "ObvoRa 3D for Desktop"));
		Post("AddLocalKey", Key(K.zSpaceEnabled, null, "Enable zSpace"));
		Restart();
		StartPlayer();
		BrandController.use.BrandName = "Anatomy 3D";
		Settings_UpdateLocalLicUI ui = Make<Settings_UpdateLocalLicUI>();
		ui.keyFeedback = Make<NestedExpando>().gameObject.AddComponent<UILabel>();
		ui.localKeysListItem = new GameObject();
		Engine.Frame();
		// In the summary the brand name is expected in place of ObvoRa in key names, and the
		// no-expiry key prints -1 Days Left; 32 is the height expected for the label's two lines.
		Assert.Equal("Anatomy 3D for Desktop - 3 Days Left\nEnable zSpace - -1 Days Left", ui.keyFeedback.text);
		Assert.Equal(32, ui.keyFeedback.height);

		LocalKeyController.use.myLocalKeys.keys.Clear();
		// No frame runs after these assignments, so the label and the list item are expected to
		// update as soon as the platform is set.
		ApplicationVariables.use.osPlatform = ApplicationVariables.OSPlatform.OSX;
		Assert.Equal("No Local Keys", ui.keyFeedback.text);
		ApplicationVariables.use.osPlatform = ApplicationVariables.OSPlatform.Linux;
		Assert.False(ui.localKeysListItem.activeSelf);
	}

	[Fact]
	public void DaysLeftAtTheEdges()
	{
		CAUserKey unreadable = Key(K.CAStandalone, 1);
		unreadable.ExpirationDateTime = "never";
		// Traced cases: no expiry gives -1; five hours left counts as 1 day; three days give 3; a
		// minute past the end gives 0 and expired; an expiry stamp that cannot be read as a date
		// also gives 0 and counts as expired.
		CAUserKey[] keys = { Key(K.CAStandalone), Key(K.CAStandalone, 5 / 24.0), Key(K.CAStandalone, 3), Key(K.CAStandalone, -1 / 1440.0), unreadable };
		Assert.Equal(new[] { -1, 1, 3, 0, 0 }, keys.Select(k => k.DaysLeft()));
		Assert.Equal(new[] { false, false, false, true, true }, keys.Select(k => k.IsExpired()));
	}

	[Fact]
	public void LicenceFromAnotherMachineOrChangedIsRefused()
	{
		StartPlayer();
		Post("AddLocalKey", Key(K.CAStandalone, 3));
		// AddLocalKey writes the licence file into commonApplicationData; its first text is kept
		// so that each edit starts from it.
		string path = PathManager.use.commonApplicationData + "/LocalLicense.xml", written = File.ReadAllText(path);
		var edits = new (Action<LocalKeys_v2> edit, string refusal)[] {
			(k => k.systemMacs = new List<string> { "0A1B2C3D4E5F" }, "it was written on another machine"),
			(k => k.lastDate = DateTime.Now.AddDays(2), "it is dated in the future"),
			(k => k.lastDate = k.lastDate.AddDays(-1), "it was changed after it was written") };
		// Each round changes one field of a fresh copy of the original, rewrites the file and
		// restarts. It expects no keys loaded and the matching reason as the last logged refusal
		// line.
		foreach (var e in edits)
		{
			LocalLicense license = Utilities.Deserialize<LocalLicense>(written);
			e.edit(license.localKeys);
			Utilities.SerializeToFile(license, path);
			Restart();
			StartPlayer();
			Assert.Empty(LocalKeyController.use.myLocalKeys.keys);
			Assert.Equal("Local license refused: " + e.refusal, logs.Last(l => l.Contains("refused:")));
		}
		// A file that is not a licence at all is expected to give no authorisation and no logged
		// error.
		File.WriteAllText(path, "not a licence");
		Restart();
		StartPlayer();
		Assert.False(AuthorizeApplication.use.isAuthorizedForStandalone);
		Assert.Empty(errors);
	}

	[Fact]
	public void AuthorisationFlagsFollowTheValidKeysOnThisMachineAlone()
	{
		StartPlayer();
		Catcher c = Catch("AuthorizationFlagsHaveBeenUpdated");
		AuthorizeApplication auth = AuthorizeApplication.use;
		// Keys from sign-in alone are expected to leave every flag off; only keys added to this
		// machine count.
		SignIn(Key(K.VREnabled_Floating, 10), Key(K.zSpaceEnabled), Key(K.CAStandalone));
		Assert.False(auth.isAuthorizedForVR || auth.isAuthorizedForZSpace || auth.isAuthorizedForStandalone);

		// VR with a day left authorises VR, zSpace expired a day ago does not, and CSStandalone
		// gives no standalone for this product. Each post updates the flags once, three in all.
		Post("AddLocalKey", Key(K.VREnabled, 1));
		Post("AddLocalKey", Key(K.zSpaceEnabled, -1));
		Post("AddLocalKey", Key(K.CSStandalone));
		Assert.True(auth.isAuthorizedForVR && !auth.isAuthorizedForZSpace && !auth.isAuthorizedForStandalone);
		Assert.Equal(3, c.got.Count);

		// Under the QuareRa product the same keys are judged again: CSStandalone now gives
		// standalone and VREnabled no longer gives VR. Adding zSpaceEnabled_CS then gives zSpace.
		ProductManager.use.product = ProductManager.Product.QuareRa;
		auth.UpdateFlags();
		Assert.True(auth.isAuthorizedForStandalone && !auth.isAuthorizedForVR);
		Post("AddLocalKey", Key(K.zSpaceEnabled_CS));
		Assert.True(auth.isAuthorizedForZSpace);
	}
}
