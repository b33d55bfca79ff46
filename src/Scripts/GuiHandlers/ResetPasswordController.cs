/*
 * Handles ClickResetPassword by sending the email in its data to the CA reset-password service,
 * polling the request each frame until it completes or throws, and posting
 * ClickResetPassword_Success or ClickResetPassword_Fail.
 */
using UnityEngine;
using System.Collections;

public class ResetPasswordController : MonoBehaviour 
{

	void Start () 
	{
		NotificationCenter.DefaultCenter().AddObserver(this, "ClickResetPassword");
	}

	void OnDestroy()
	{
		NotificationCenter.DefaultCenter().RemoveObserver(this, "ClickResetPassword");
	}
	
	void ClickResetPassword(Notification n)
	{
		string eml = (string) n.data;
		StartCoroutine(DoResetPassword(eml));
	}
	
	IEnumerator DoResetPassword(string email)
	{
        CAService.ResetPassword resetPassword = new CAService.ResetPassword(email);
		StartCoroutine(resetPassword.Post());
		yield return null;
		while(!resetPassword.PostComplete)
		{
            if (resetPassword.ErrorWasThrown)
			{
				NotificationCenter.DefaultCenter().PostNotification(this, "ClickResetPassword_Fail", resetPassword.ErrorMessage);
				Debug.LogWarning("Reset Password fail: " + resetPassword.ErrorMessage);
				yield break;
			}
			yield return null;
		}
		
		CAContentBase resp = resetPassword.GetResponse();
		if(resp != null && resp.Status == CAContentBase.OperationStatus.Success)
		{
			NotificationCenter.DefaultCenter().PostNotification(this, "ClickResetPassword_Success");
			Debug.Log("Reset Password sent to + " + email);
		}
		else if (resp != null)
		{
			// The failure payload's type depends on the path: the error message string when the
			// request throws, otherwise an OperationStatus, which is Undefined when no response
			// could be parsed, so listeners must handle both types.
			NotificationCenter.DefaultCenter().PostNotification(this, "ClickResetPassword_Fail", resp.Status);
			Debug.LogWarning("Reset Password fail: " + resetPassword.ErrorMessage);
		}
		else
		{
			NotificationCenter.DefaultCenter().PostNotification(this, "ClickResetPassword_Fail", CAContentBase.OperationStatus.Undefined);
			Debug.LogWarning("Reset Password fail: Unexpected error parsing response");
		}
	}
	
}
