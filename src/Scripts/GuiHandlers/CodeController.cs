/*
 * Handles license key codes over the notification bus: submitting or activating a code registers
 * it with the CA service, and reclaiming a key unregisters it and then registers it again with a
 * consume value of -1. Each request's Post coroutine is started on its own and polled once per
 * frame until PostComplete, with ErrorWasThrown checked inside the loop so a failure ends the wait
 * early. Outcomes go back out as notifications such as SubmitKeyCodeSuccess, SubmitKeyCodeFailed,
 * AddLocalKey, RemoveLocalKey and the ReturnKeyCode pair. The observers added in Start are removed
 * in OnDestroy.
 */
using UnityEngine;
using System.Collections;


public class CodeController : MonoBehaviour 
{
	// Use this for initialization
	void Start () {
        NotificationCenter.DefaultCenter().AddObserver(this, "SubmitKeyCode");
        NotificationCenter.DefaultCenter().AddObserver(this, "ReclaimKey");
        NotificationCenter.DefaultCenter().AddObserver(this, "ActivateKeyCode");
	}
	
	void OnDestroy()
	{
		NotificationCenter.DefaultCenter().RemoveObserver(this, "SubmitKeyCode");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "ReclaimKey");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "ActivateKeyCode");
		
	}
	
	/// <summary>
	/// The notification data must be the key code string; submitting passes consume 0, so a success
	/// here posts no AddLocalKey.
	/// </summary>
	void SubmitKeyCode(Notification n)
	{
		string newKey = (string) n.data;
		StartCoroutine(RegisterCode(newKey, 0));
	}

    /// <summary>
    /// Same flow as SubmitKeyCode, but consume 1 makes a successful registration also post
    /// AddLocalKey.
    /// </summary>
    void ActivateKeyCode(Notification n)
    {
        string newKey = (string)n.data;
        StartCoroutine(RegisterCode(newKey, 1));
    }
	
	IEnumerator RegisterCode(string keyCode, int consume)
	{
        CAService.RegisterKey regKey = new CAService.RegisterKey(keyCode, consume);
        StartCoroutine(regKey.Post());
		// Gives the Post coroutine a frame to begin before PostComplete is first read.
		yield return null;
		while(!regKey.PostComplete)
		{
            if (regKey.ErrorWasThrown)
			{
                NotificationCenter.DefaultCenter().PostNotification(this, "SubmitKeyCodeFailed", regKey.ErrorMessage);
				yield break;
			}
			yield return null;
		}
		CAContentBase resp = regKey.GetResponse();
		if(resp != null && resp.Status == CAContentBase.OperationStatus.Success)
		{
			NotificationCenter.DefaultCenter().PostNotification(this, "SubmitKeyCodeSuccess", keyCode);
			
			// Only a positive consume adds the key locally; a plain submit with 0 skips this but
			// still runs CheckAutoEnable.
			if(consume > 0)
			{
				NotificationCenter.DefaultCenter().PostNotification(this, "AddLocalKey", PelteTo.User.use.awsSession.GetKeyFromID(keyCode));
			}
            CheckAutoEnable(PelteTo.User.use.awsSession.GetKeyFromID(keyCode));
		}
		else if(resp != null)
		{
            // A parsed response whose status is not Success reports the request's ErrorMessage.
            NotificationCenter.DefaultCenter().PostNotification(this, "SubmitKeyCodeFailed", regKey.ErrorMessage);
		}
		else
		{
			NotificationCenter.DefaultCenter().PostNotification(this, "SubmitKeyCodeFailed", "Unexpected error parsing response");
		}
	}
	
	/// <summary>
	/// Looks up the local key first, so a missing entry is logged and nothing is sent to the
	/// service.
	/// </summary>
	void ReclaimKey(Notification n)
	{
        string uniqueKeyID = (string) n.data;
        Debug.Log("reclaim key: " + uniqueKeyID);
        CAUserKey locKey = PelteTo.LocalKeyController.use.GetCAUserKeyFromUniqueID(uniqueKeyID);
        if(locKey == null)
        {
            Debug.LogError("CAUserKey not found in LocalKeyController for this unique ID: " + uniqueKeyID); 
            return;
        }

        StartCoroutine(DoReclaimKey(locKey, uniqueKeyID));
	}
	
	IEnumerator DoReclaimKey(CAUserKey key, string uniqueKeyID)
	{
        CAService.UnregisterKey unregisterKey = new CAService.UnregisterKey(uniqueKeyID);
        StartCoroutine(unregisterKey.Post());
		yield return null;
        while (!unregisterKey.PostComplete)
        {
            if (unregisterKey.ErrorWasThrown)
            {
                Debug.LogError("SubmitKeyCodeFailed: " + unregisterKey.ErrorMessage);
                NotificationCenter.DefaultCenter().PostNotification(this, "SubmitKeyCodeFailed", unregisterKey.ErrorMessage);
                yield break;
            }
            yield return null;
        }
        Debug.Log("Successfully reclaimed local key");
		// Posted as soon as the unregister finishes without an error and before the second
		// request, so the local list changes even if the return step below fails.
		NotificationCenter.DefaultCenter().PostNotification(this, "RemoveLocalKey", key);

        // Consume -1 marks this registration as the return step, and its result is reported
        // through the ReturnKeyCode notifications instead of the SubmitKeyCode ones.
        CAService.RegisterKey regKey = new CAService.RegisterKey(uniqueKeyID, -1);
        StartCoroutine(regKey.Post());
		yield return null;
		while(!regKey.PostComplete)
		{
            if (regKey.ErrorWasThrown)
			{
				NotificationCenter.DefaultCenter().PostNotification(this, "ReturnKeyCodeFailed", regKey.ErrorMessage);
				yield break;
			}
			yield return null;
		}
		NotificationCenter.DefaultCenter().PostNotification(this, "ReturnKeyCodeSuccess");
	}

    /// <summary>
    /// Sets the hardware platform to zSpace when the zSpaceDefault config is on and the key's type
    /// is a zSpace type for the running product: zSpaceEnabled or its floating variant for ObvoRa,
    /// zSpaceEnabled_CS for any other product. Otherwise the platform is left as it was.
    /// </summary>
    void CheckAutoEnable(CAUserKey key)
    {
        if(PelteTo.ProductManager.use.product == PelteTo.ProductManager.Product.ObvoRa)
        {
            if(AdditionalPlayerConfig.use.currentConfig.zSpaceDefault)
            {
                if(key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled) ||
                    key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled_Floating))
                {
                    PelteTo.ApplicationVariables.use.hardwarePlatform = PelteTo.ApplicationVariables.HardwarePlatform.zSpace;

                }
            }

        }
        else
        {
            if(AdditionalPlayerConfig.use.currentConfig.zSpaceDefault &&
                key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled_CS))
            {
                PelteTo.ApplicationVariables.use.hardwarePlatform = PelteTo.ApplicationVariables.HardwarePlatform.zSpace;
            }
        }
    }
}
