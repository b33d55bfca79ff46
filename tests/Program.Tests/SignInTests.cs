/*
 * Drives the login, register and activate panels end to end against a local SignInService started
 * in each test instance. The constructor builds a fresh scene, and the tests fill in the inputs
 * and send OnClick to the buttons. Click then waits until the spinner shared by all three buttons
 * is inactive again. The tests then check the feedback text and colour, whether the user is
 * authenticated, and the mails in the service's Outbox. Dispose stops the service before the base
 * class cleans up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelteTo;
using ServiceStandIn;
using UnityEngine;
using Xunit;

// The login, register and activate panels and the menu scene's controllers, against the service stand-in.
public class SignInTests : PlayerTest, IDisposable
{
	/// <summary>
	/// Collects the reset-password replies in the order they arrive. Each method's name matches the
	/// notification it is registered for. A success adds the string "Success" and a failure adds
	/// the notification's data.
	/// </summary>
	private class Replies : MonoBehaviour
	{
		public readonly List<object> got = new List<object>();
		void ClickResetPassword_Success() { got.Add("Success"); }
		void ClickResetPassword_Fail(Notification n) { got.Add(n.data); }
	}

	/// <summary>
	/// Each test instance gets its own service, and NewStart copies its BaseUrl into the player
	/// config.
	/// </summary>
	private readonly SignInService service = SignInService.Start(0, null);
	private UIInput loginEmail, loginPassword, regEmail, regPassword, regConfirm, actEmail, code;
	private UILabel loginFeedback, regFeedback, actFeedback;
	private EnableSubmitLogin login;
	private EnableRegisterButton register;
	private EnableActivateButton activate;
	/// <summary>
	/// The three buttons share this spinner, and it starts inactive. Click treats its return to
	/// inactive as the end of a request.
	/// </summary>
	private GameObject spinner;

	/// <summary>
	/// xUnit creates a new instance for each test, so every test starts from a newly built scene.
	/// </summary>
	public SignInTests() { NewStart(); }

	// the first scene and the menu scene, as a start of the player loads them
	private void NewStart()
	{
		AdditionalPlayerConfig.use.currentConfig.ServiceURL = service.BaseUrl;
		Make<LoadCommonControllers>();
		GameObject menu = new GameObject("Menu");
		menu.AddComponent<RegistrationController>();
		menu.AddComponent<ResetPasswordController>();
		spinner = new GameObject("Spinner");
		spinner.SetActive(false);
		regEmail = Make<UIInput>(); regPassword = Make<UIInput>(); regConfirm = Make<UIInput>(); actEmail = Make<UIInput>(); code = Make<UIInput>();
		loginEmail = Make<UIInput>(); loginEmail.gameObject.AddComponent<LoginEmail>();
		// The login password holds a reference to the registration password field. The activation
		// test expects "pw" to reach the login field after activation.
		loginPassword = Make<UIInput>(); loginPassword.gameObject.AddComponent<LoginPassword>().registrationPassword = regPassword;
		loginFeedback = Make<UILabel>(); loginFeedback.gameObject.AddComponent<HandleLoginFeedback>();
		login = Button<EnableSubmitLogin>();
		login.emailInput = loginEmail; login.passwordInput = loginPassword; login.spinner = spinner;
		register = Button<EnableRegisterButton>();
		register.emailInput = regEmail; register.passwordInput = regPassword; register.confirmPasswordInput = regConfirm;
		register.feedback = regFeedback = Make<UILabel>(); register.spinner = spinner;
		activate = Button<EnableActivateButton>();
		activate.emailInput = actEmail; activate.registrationEmailInput = regEmail; activate.codeInput = code;
		activate.feedback = actFeedback = Make<UILabel>(); activate.spinner = spinner;
		// One frame lets the new components run their start-up before a test touches them.
		Engine.Frame();
	}

	/// <summary>
	/// Creates a GameObject named after T, adds a UIButton and then T, and returns T. Tests read
	/// the enabled state through GetComponent&lt;UIButton&gt;().
	/// </summary>
	private static T Button<T>() where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.AddComponent<UIButton>();
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Posts with a null sender through the default center, as the menu's own buttons would.
	/// </summary>
	private static void Post(string name, object data = null) { NotificationCenter.DefaultCenter().PostNotification(null, name, data); }

	/// <summary>
	/// If a panel's input check fails, the spinner is presumably never turned on, so the wait ends
	/// straight away and the feedback can be read at once.
	/// </summary>
	private void Click(Component button)
	{
		button.SendMessage("OnClick");
		Engine.Until(() => !spinner.activeSelf);
	}

	private void Register(string email, string password, string confirm = null)
	{
		// With no confirm value, the password is used twice so the match check passes. Passing
		// "pw2" makes it fail.
		regEmail.value = email; regPassword.value = password; regConfirm.value = confirm ?? password;
		Click(register);
	}

	private void SignIn(string email, string password)
	{
		loginEmail.value = email; loginPassword.value = password;
		Click(login);
	}

	[Fact]
	public void SignInRememberMeAndSignOut()
	{
		Register("ann@example.com", "pw1");
		// The last mail in the Outbox is the code sent by the Register call just above.
		code.value = service.Outbox.Last().Code;
		Click(activate);
		Assert.True(Engine.Until(() => User.use.userIsAuthenticated));
		Post("ClickLogout");
		Post("ShowLogin");
		Assert.Equal(string.Empty, loginEmail.value);
		Assert.False(User.use.userIsAuthenticated);

		loginEmail.value = "ann@example.com";
		// The login button stays disabled until both the email and the password hold text.
		Assert.False(login.GetComponent<UIButton>().isEnabled);
		loginPassword.value = "pw1";
		Assert.True(login.GetComponent<UIButton>().isEnabled);
		login.OnSubmit();
		Assert.True(Engine.Until(() => loginFeedback.text == "Success!"));
		Assert.Equal("ann@example.com", User.use.currentUser.Email);
		// Remember-me is set after the sign-in succeeds, so the next start has stored credentials
		// to use.
		User.use.SetRememberMe();

		// Restart followed by NewStart acts like a new launch. Authentication here comes only from
		// the stored credentials.
		Restart(); NewStart();
		Assert.True(Engine.Until(() => User.use.userIsAuthenticated));
		Assert.Equal("pw1", User.use.currentUser.Password);
		Post("ClickLogout");
		Assert.Null(User.use.currentUser.Email);

		// the plain-text remember-me keys of an older version move to the encrypted store
		PlayerPrefs.SetString("CA_RememberUser", "ann@example.com"); PlayerPrefs.SetString("CA_RememberPass", "pw1");
		Post("TryAutoLoginUser");
		Assert.True(Engine.Until(() => User.use.userIsAuthenticated));
		// Once the auto-login has read the legacy password key, that key is gone.
		Assert.False(PlayerPrefs.HasKey("CA_RememberPass"));
		Restart(); NewStart();
		Assert.True(Engine.Until(() => User.use.userIsAuthenticated));
		Post("ClickLogout");

		// After a logout, a new launch must not sign in. One second gives any auto-login attempt
		// time to show.
		Restart(); NewStart();
		Engine.Seconds(1);
		Assert.False(User.use.userIsAuthenticated);
		Assert.Empty(errors);
	}

	[Fact]
	public void RegisterMailsACodeAndRestoresTheButtons()
	{
		Register("bob@example.com", "pw");
		Assert.Equal(Color.green, regFeedback.color);
		Assert.StartsWith("Success! Check your Email", regFeedback.text);
		// A successful registration copies the email into the activation panel.
		Assert.Equal("bob@example.com", actEmail.value);
		Assert.Equal("bob@example.com", service.Outbox.Single().To);
		Assert.True(register.GetComponent<UIButton>().isEnabled);

		// Registering the same email again fails in red and sends no second mail. The button is
		// usable again afterwards.
		Register("bob@example.com", "other");
		Assert.Equal(Color.red, regFeedback.color);
		Assert.Equal("An account with this email already exists.", regFeedback.text);
		Assert.True(register.GetComponent<UIButton>().isEnabled);
		Assert.Single(service.Outbox);
	}

	[Fact]
	public void ActivateWithTheMailedCodeFillsTheLoginAndSignsIn()
	{
		Register("cy@example.com", "pw");
		// A wrong code is tried first. It must leave the user signed out and show a red message.
		code.value = "wrong";
		Click(activate);
		Assert.Equal(Color.red, actFeedback.color);
		Assert.Equal("The activation code is not valid.", actFeedback.text);
		Assert.False(User.use.userIsAuthenticated);

		code.value = service.Outbox[0].Code;
		// Calling OnSubmit skips Click's wait. Success is detected on the login label instead,
		// because activation goes on to sign in with the login fields filled in from registration.
		activate.OnSubmit();
		Assert.True(Engine.Until(() => loginFeedback.text == "Success!"));
		Assert.Equal("Success!", actFeedback.text);
		Assert.Equal("cy@example.com", loginEmail.value);
		Assert.Equal("pw", loginPassword.value);
		Assert.True(User.use.userIsAuthenticated);
		Assert.True(activate.GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void ResetPasswordForAKnownAndAnUnknownEmail()
	{
		Register("dee@example.com", "pw");
		Replies replies = Make<Replies>();
		// The center calls the Replies method whose name matches each notification.
		NotificationCenter.DefaultCenter().AddObserver(replies, "ClickResetPassword_Success");
		NotificationCenter.DefaultCenter().AddObserver(replies, "ClickResetPassword_Fail");

		Post("ClickResetPassword", "dee@example.com");
		Assert.True(Engine.Until(() => replies.got.Count == 1));
		Post("ClickResetPassword", "nobody@example.com");
		Assert.True(Engine.Until(() => replies.got.Count == 2));

		// The known email produces "Success". The unknown email produces a failure whose data is
		// OperationStatus.Undefined. The last mail sent is the reset mail.
		Assert.Equal(new object[] { "Success", CAContentBase.OperationStatus.Undefined }, replies.got);
		Assert.Equal("Password reset", service.Outbox.Last().Subject);
	}

	[Fact]
	public void LoginStatusesShowTheirMessages()
	{
		Register("eve@example.com", "pw");
		// The account was registered but never activated, so the login is refused with the
		// validation message.
		SignIn("eve@example.com", "pw");
		Assert.Equal("This email has not been validated. Please check your email for instructions.", loginFeedback.text);
		SignIn("eve@example.com", "wrong");
		Assert.Equal("Invalid user name or password.", loginFeedback.text);
		Assert.Equal(Color.red, loginFeedback.color);
		Assert.True(login.GetComponent<UIButton>().isEnabled);
		// LoginFailed is posted directly with integer status codes. This checks how each code maps
		// to text without involving the service.
		Post("LoginFailed", (int)CyberAWSStatusCode.UNHANDLED_EXCEPTION);
		Assert.Equal("An unhandled exception has occured. Please check the log", loginFeedback.text);
		Post("LoginFailed", (int)CyberAWSStatusCode.COULD_NOT_CREATE_ROLE_POLICY);
		Assert.Equal("Unable to create AWS Federated User", loginFeedback.text);

		// With the service stopped, both sign-in and registration fail. The register button is
		// enabled again after the failure.
		service.Stop();
		SignIn("eve@example.com", "pw");
		Assert.Equal("Unable to Authenticate user. Please check the log", loginFeedback.text);
		Register("fay@example.com", "pw");
		Assert.Equal(Color.red, regFeedback.color);
		Assert.True(register.GetComponent<UIButton>().isEnabled);
		Assert.False(User.use.userIsAuthenticated);
	}

	[Fact]
	public void InputChecksStopBeforeTheService()
	{
		// Every case here fails a local check before any request is made, which is why the Outbox
		// stays empty at the end.
		Register("no-at-sign", "pw");
		Assert.Equal("Enter a valid email", regFeedback.text);
		Register("a@example.com", "");
		Assert.Equal("Enter a password", regFeedback.text);
		Register("a@example.com", "pw", "pw2");
		Assert.Equal("Passwords do not match", regFeedback.text);
		actEmail.value = "no-at-sign";
		Click(activate);
		Assert.Equal("Enter a valid email", actFeedback.text);
		actEmail.value = "a@example.com";
		Click(activate);
		Assert.Equal("Enter an Activation Code", actFeedback.text);
		Assert.Equal(Color.red, actFeedback.color);
		Assert.Empty(service.Outbox);
	}

	/// <summary>
	/// This hides the base Dispose so that the service is stopped before the base cleanup runs.
	/// </summary>
	public new void Dispose()
	{
		service.Stop();
		base.Dispose();
	}
}
