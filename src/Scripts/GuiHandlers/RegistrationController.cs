/*
 * Listens on the NotificationCenter for two GUI notifications and builds a CAService request from
 * each notification's data. It runs that request through the DoPost coroutine. DoPost polls the
 * request until it completes or reports an error, then posts the success name it was given, or the
 * failure name with an error or response message.
 */
using UnityEngine;
using System.Collections;
using PelteTo;

// registers a new user and activates the account with the code the service mailed
public class RegistrationController : MonoBehaviour
{

	void Start ()
	{
		NotificationCenter.DefaultCenter().AddObserver(this, "ClickRegisterUser");
		NotificationCenter.DefaultCenter().AddObserver(this, "ClickActivateAccount");
	}

	void OnDestroy()
	{
		NotificationCenter.DefaultCenter().RemoveObserver(this, "ClickRegisterUser");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "ClickActivateAccount");
	}

	void ClickRegisterUser(Notification n)
	{
		CAService.RegisterUser registerUser = new CAService.RegisterUser((CAUser) n.data);
		StartCoroutine(DoPost(registerUser, registerUser.GetResponse, "RegistrationIsSeccessful", "RegistrationFailed"));
	}

	void ClickActivateAccount(Notification n)
	{
		// Needs User.use.currentUser to be set, because its email goes into the request together
		// with the code that arrives as the notification's string data.
		CAService.ActivateAccount activateAccount = new CAService.ActivateAccount(User.use.currentUser.Email, (string) n.data);
		StartCoroutine(DoPost(activateAccount, activateAccount.GetResponse, "ActivationIsSeccessful", "ActivationFailed"));
	}

	IEnumerator DoPost(CAService.Request request, System.Func<CAContentBase> getResponse, string success, string fail)
	{
		StartCoroutine(request.Post());
		yield return null;
		while(!request.PostComplete)
		{
			// The error flag is checked only while PostComplete is false, so a request that
			// completes and also errors goes on to the response check below.
			if (request.ErrorWasThrown)
			{
				NotificationCenter.DefaultCenter().PostNotification(this, fail, request.ErrorMessage);
				Debug.LogWarning(fail + ": " + request.ErrorMessage);
				yield break;
			}
			yield return null;
		}

		CAContentBase resp = getResponse();
		if (resp != null && resp.Status == CAContentBase.OperationStatus.Success)
		{
			NotificationCenter.DefaultCenter().PostNotification(this, success);
			Debug.Log(success + ": " + resp.Message);
		}
		else
		{
			// A null parsed response still fails, with this fixed message in place of
			// resp.Message.
			string message = resp != null ? resp.Message : "Unexpected error parsing response";
			NotificationCenter.DefaultCenter().PostNotification(this, fail, message);
			Debug.LogWarning(fail + ": " + message);
		}
	}

}
