/*
 * Shows login feedback in this object's label through the notification center. The label is
 * cleared when a login is attempted or the login screen is shown. It turns green on success and
 * red on failure, with the failure text picked from the status code carried by LoginFailed.
 */
using UnityEngine;
using PelteTo;
using I2.Loc;

public class HandleLoginFeedback : MonoBehaviour
{
	UILabel myLabel;

	// Use this for initialization
	void Start ()
	{
		myLabel = GetComponent<UILabel>();
		NotificationCenter.DefaultCenter().AddObserver(this, "LoginFailed");
		NotificationCenter.DefaultCenter().AddObserver(this, "LoginIsSeccessful");
		NotificationCenter.DefaultCenter().AddObserver(this, "TryLoginUser");		
		NotificationCenter.DefaultCenter().AddObserver(this, "ShowLogin");
	}

	void OnDestroy()
	{
		NotificationCenter.DefaultCenter().RemoveObserver(this, "LoginFailed");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "LoginIsSeccessful");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "TryLoginUser");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "ShowLogin");
	}

	void TryLoginUser()
	{
		// TryLoginUser is the notification EnableSubmitLogin posts when a login starts.
		myLabel.text = string.Empty;
	}

	void ShowLogin()
	{
		myLabel.text = string.Empty;
	}

	void LoginIsSeccessful()
	{
		myLabel.color = Color.green;
		myLabel.text = "Success!";
	}

	void LoginFailed(Notification n)
	{
		// n.data must be a boxed int; any other type makes this cast throw InvalidCastException.
		int errorCode = (int)n.data;

		myLabel.color = Color.red;
		myLabel.text = ResponseStatusToString(errorCode);
			
	}

	/// <summary>
	/// Each known CyberAWSStatusCode gets its own message; any other code keeps the generic text.
	/// </summary>
	string ResponseStatusToString(int errorCode)
	{
		string message = "Unable to Authenticate user. Please check the log";
		
		if ((int)PelteTo.CyberAWSStatusCode.UNVERIFIED_EMAIL == errorCode)
		{
			message = "This email has not been validated. Please check your email for instructions.";
		}
		else if ((int)PelteTo.CyberAWSStatusCode.INVALID_USER_NAME_OR_PASSWORD == errorCode)
		{
			message = "Invalid user name or password.";
		}
		else if ((int)PelteTo.CyberAWSStatusCode.UNHANDLED_EXCEPTION == errorCode)
		{
			message = "An unhandled exception has occured. Please check the log";
		}
		else if ((int)PelteTo.CyberAWSStatusCode.COULD_NOT_CREATE_ROLE_POLICY == errorCode)
		{
			message = "Unable to create AWS Federated User";
		}
		return message;
	}
}
