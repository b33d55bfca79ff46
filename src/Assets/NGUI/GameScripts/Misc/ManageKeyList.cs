/*
 * Builds the scrolling list of license-key rows for the signed-in user. The list is rebuilt in
 * Start when the user is already authenticated, and again on the LoginIsSeccessful and
 * RefreshKeyList notifications. Each rebuild destroys the rows tracked in createdKeys, selects
 * keys from the session through MakeApplicableKeyList_v2, and creates one prefab row per key,
 * filling in its title, days, seat count and button state. The product setting (ObvoRa or not)
 * decides which key type ids count as user or hardware keys and which titles they get. Observers
 * are registered in Start and removed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PelteTo;
using I2.Loc;


public class ManageKeyList : MonoBehaviour
{

	public GameObject generalKeyPrefab;
	public GameObject noKeysWarning;
	public ExpandoList_Container applicableKeysList;
	/// <summary>
	/// Fetched in Awake from this GameObject; Awake runs before Start, so it is set before the
	/// first MakeKeyList call.
	/// </summary>
	UIScrollView myScrollView;
	UILabel myLabel;


	/// <summary>
	/// Rows made by MakeKeyGUI, kept so the next MakeKeyList can destroy them and rows do not pile
	/// up across rebuilds.
	/// </summary>
	List<GeneralUserKey> createdKeys = new List<GeneralUserKey>();
	int gap = 3;

	/// <summary>
	/// Shows or hides the container that holds the rows; when the container reports a change,
	/// HandleOnListChange refits the scroll view.
	/// </summary>
	public void ToggleApplicableKeyList()
	{
		applicableKeysList.ToggleListVisibility();
	}

	void Awake()
	{
		myScrollView = GetComponent<UIScrollView>();
	}


	// Use this for initialization
	void Start ()
	{
		// Each notification name matches a method of the same name on this class.
		NotificationCenter.DefaultCenter().AddObserver(this, "LoginIsSeccessful");
		NotificationCenter.DefaultCenter().AddObserver(this, "SubmitKeyCodeSuccess");
		NotificationCenter.DefaultCenter().AddObserver(this, "RefreshKeyList");
		// If login already happened before this object started, build now; otherwise the list
		// waits for LoginIsSeccessful.
		if (User.use.userIsAuthenticated)
		{
			MakeKeyList();
		}

		applicableKeysList.OnListChange += HandleOnListChange;
	}

	void OnDestroy()
	{
		NotificationCenter.DefaultCenter().RemoveObserver(this, "LoginIsSeccessful");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "SubmitKeyCodeSuccess");
		NotificationCenter.DefaultCenter().RemoveObserver(this, "RefreshKeyList");
	}

	void HandleOnListChange()
	{
		// Resets first and then refreshes the scrollbars, so the scroll view fits the new content
		// size after the container changes.
		myScrollView.ResetPosition();
		myScrollView.UpdateScrollbars(true);
	}

	void LoginIsSeccessful()
	{
		MakeKeyList();
	}

	void RefreshKeyList()
	{
		MakeKeyList();
	}

	void MakeKeyList()
	{
		myScrollView.ResetPosition();
		// delete existing objects 
		foreach (GeneralUserKey keygui in createdKeys)
		{
			// Destroys the whole row GameObject, not only its GeneralUserKey component.
			Destroy(keygui.gameObject);
		}
		// Emptied so a later rebuild does not try to destroy these rows a second time.
		createdKeys.Clear();	

		List<CAUserKey> applicableKeys = new List<CAUserKey>();
		// Fills applicableKeys with each session key that IsUserKey or IsHardwareKey accepts.
		MakeApplicableKeyList_v2(out applicableKeys);

		Debug.Log("applicableKeys count: " + applicableKeys.Count);
		// With no keys, only the warning shows and no rows are created.
		if (applicableKeys.Count <= 0)
		{
			noKeysWarning.SetActive(true);
		}
		else
		{
			noKeysWarning.SetActive(false);
			foreach (CAUserKey caKey in applicableKeys)
			{
				MakeKeyGUI(applicableKeysList.gameObject, caKey);
			}
		}
		// Reset again once the new rows exist, so the view starts at the top of the rebuilt
		// content.
		myScrollView.ResetPosition();
	}

	void MakeKeyGUI(GameObject parent, CAUserKey caKey)
	{
		// NGUITools.AddChild instantiates the prefab as a child of the container.
		GameObject newObject = NGUITools.AddChild(parent, generalKeyPrefab);

		GeneralUserKey keyGUI = newObject.GetComponent<GeneralUserKey>();
		keyGUI.keyName = caKey.KeyTypeName;
		keyGUI.keyID = caKey.UniqueId;
		keyGUI.created = caKey.RegisterDateTime;
		keyGUI.myTitle = GetKeyTitle(caKey);
		keyGUI.daysLeft = caKey.DaysLeft();
		// -1 marks a row without a seat limit: HasLimitedSeats 0 gives -1 whatever MaxSeats holds,
		// while HasLimitedSeats 1 with MaxSeats 5 gives 5.
		keyGUI.myCount = (caKey.HasLimitedSeats == 1) ? caKey.MaxSeats : -1;

		SetButtonState(keyGUI, caKey);

		createdKeys.Add(keyGUI);
	}

	/// <summary>
	/// Maps a key's type id to a display title, looking up each id through KeyTypeIdLookup on every
	/// call. Under ObvoRa, the floating and non-floating variants of a type share one title and the
	/// Zenvilin types get their own titles; ids that match nothing return "NA". These titles are
	/// literals and are not localized.
	/// </summary>
	string GetKeyTitle(CAUserKey caKey)
	{
		if (PelteTo.ProductManager.use.product != PelteTo.ProductManager.Product.ObvoRa)
		{
			if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CSStandalone))
			{
				return "Standalone";
			}
			else if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.VREnabled_CS))
			{
				return "Enable Stereoscopic 3D";
			}
			else if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled_CS))
			{
				return "Enable zSpace";
			}
			else if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CSUser_Expires))
			{
				return "Licensed User";
			}
			else if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Demo_30Day))
			{
				return "Demo User";
			}
			else
			{
				return "NA";
			}
		}
		else
		{
			if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CAStandalone) || caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CAStandalone_Floating))
			{
				return "Standalone";
			}
			else if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.VREnabled) || caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.VREnabled_Floating))
			{
				return "Enable Stereoscopic 3D";
			}
			else if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled) || caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled_Floating))
			{
				return "Enable zSpace";
			}
			else if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CAUser_Eternal) || caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CAUser_Expires))
			{
				return "Licensed User";
			}
			else if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Demo_30Day))
			{
				return "Demo User";
			}
			else if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Zenvilin_Trial))
			{
				return "Demo User (Zenvilin)";
			}
			else if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Zenvilin_OneYear))
			{
				return "Annual User";
			}
			else if (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Zenvilin_Subscription))
			{
				return "Monthly User";
			}
			else
			{
				return "NA";
			}
		}
	}

	/// <summary>
	/// Splits the session keys into applicable and non-applicable. Among keys with positive days
	/// left, it keeps only the one with the most. For example, days 10, 30, 5 tracks 10, then 30
	/// replaces it (10 goes to non-applicable), then 5 goes to non-applicable, and 30 is added
	/// after the loop. A key with negative days goes straight to applicable, demotes the tracked
	/// key, and sets daysLeftOnApplicable to -1, so every later positive key is sent to
	/// non-applicable. Keys with zero days are non-applicable. Other key types land in
	/// non-applicable only on iOS and are dropped elsewhere.
	/// </summary>
	void MakeApplicableKeyList(out List<CAUserKey> applicableKeys, out List<CAUserKey> nonApplicableKeys)
	{
		applicableKeys = new List<CAUserKey>();
		nonApplicableKeys = new List<CAUserKey>();
		int daysLeftOnApplicable = 0;
		CAUserKey caKeyWithLongestExpiration = null;
		bool isIOS = PelteTo.ApplicationVariables.use.osPlatform == ApplicationVariables.OSPlatform.IOS;
		foreach (CAUserKey caKey in PelteTo.User.use.awsSession.UserKeys)
		{
			if (IsUserKey(caKey) || IsHardwareKey(caKey))
			{
				int daysLeft = caKey.DaysLeft();
				if (daysLeft < 0)
				{
					daysLeftOnApplicable = -1;
					applicableKeys.Add(caKey);
					if (caKeyWithLongestExpiration != null)
					{
						nonApplicableKeys.Add(caKeyWithLongestExpiration);
					}
					caKeyWithLongestExpiration = null;
				}
				else if (daysLeft == 0)
				{
					nonApplicableKeys.Add(caKey);
				}
				else if (daysLeftOnApplicable < 0)
				{
					nonApplicableKeys.Add(caKey);
				}
				else if (daysLeftOnApplicable < daysLeft)
				{
					// Keep track of the key with the longest expiration.
					daysLeftOnApplicable = daysLeft;
					if (caKeyWithLongestExpiration != null)
					{
						nonApplicableKeys.Add(caKeyWithLongestExpiration);
					}
					caKeyWithLongestExpiration = caKey;
				}
				else
				{
					nonApplicableKeys.Add(caKey);
				}

			}
			else if (isIOS)
			{
				nonApplicableKeys.Add(caKey);
			}
		}

		if (caKeyWithLongestExpiration != null)
		{
			applicableKeys.Add(caKeyWithLongestExpiration);
		}

		// Second pass moves some keys back: keys in local use, any Zenvilin_Trial, and any expired
		// Zenvilin_Subscription. Matches are collected first because removing from a list inside
		// its own foreach throws.
		List<CAUserKey> keysToMove = new List<CAUserKey>();
		// Check to see if one of the floating keys is being used, if so 
		// it should be moved to the applicable list.
		foreach (CAUserKey keyObj in nonApplicableKeys)
		{
			if (LocalKeyController.use.IsUsingKey(keyObj.UniqueId))
			{
				keysToMove.Add(keyObj);
			}
			else if (keyObj.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Zenvilin_Trial))
			{
				keysToMove.Add(keyObj);
			}
			else if (keyObj.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Zenvilin_Subscription) && keyObj.IsExpired())
			{
				keysToMove.Add(keyObj);
			}
		}
		
		foreach (CAUserKey keyObj in keysToMove)
		{
			nonApplicableKeys.Remove(keyObj);
			applicableKeys.Add(keyObj);
		}

		// Check to see if there is a valid hardware key and
		// if so, move the other keys to the non-applicable list.
		if (applicableKeys.Count > 1)
		{
			keysToMove = new List<CAUserKey>();
			
			foreach (CAUserKey keyObj in applicableKeys)
			{
				if (LocalKeyController.use.HasValidHardwareKey() && !LocalKeyController.use.IsUsingKey(keyObj.UniqueId))
				{
					keysToMove.Add(keyObj);
				}
			}
			
			foreach (CAUserKey keyToRemove in keysToMove)
			{
				applicableKeys.Remove(keyToRemove);
				// Insert(0) puts demoted keys at the front in reverse order: demoting A and then B
				// gives [B, A, ...].
				nonApplicableKeys.Insert(0, keyToRemove);
			}
		}
	}

	/// <summary>
	/// Returns one list holding each user or hardware key, whatever its days left; keys of any
	/// other type are left out.
	/// </summary>
	void MakeApplicableKeyList_v2(out List<CAUserKey> applicableKeys)
	{
		applicableKeys = new List<CAUserKey>();
		bool isIOS = PelteTo.ApplicationVariables.use.osPlatform == ApplicationVariables.OSPlatform.IOS;

		foreach (CAUserKey caKey in PelteTo.User.use.awsSession.UserKeys)
		{
			if (IsUserKey(caKey) || IsHardwareKey(caKey))
			{
				int daysLeft = caKey.DaysLeft();
				if (daysLeft < 0)
				{
					applicableKeys.Add(caKey);
				}
				else if (daysLeft == 0)
				{
					applicableKeys.Add(caKey);
				}
				else
				{
					applicableKeys.Add(caKey);
				}
			}
		}
	}

	/// <summary>
	/// Non-ObvoRa products accept only Demo_30Day and CSUser_Expires; ObvoRa accepts the three
	/// Zenvilin types, Demo_30Day and both CAUser types.
	/// </summary>
	bool IsUserKey(CAUserKey caKey)
	{
		if (PelteTo.ProductManager.use.product != PelteTo.ProductManager.Product.ObvoRa)
		{
			if ((caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Demo_30Day)) ||
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CSUser_Expires)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			if ((caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Zenvilin_Subscription)) ||
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Zenvilin_OneYear)) ||
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Zenvilin_Trial)) ||
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Demo_30Day)) || 
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CAUser_Eternal)) || 
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CAUser_Expires)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Accepts the standalone, stereoscopic and zSpace types for each product; only ObvoRa also
	/// accepts their floating variants.
	/// </summary>
	bool IsHardwareKey(CAUserKey caKey)
	{
		if (PelteTo.ProductManager.use.product != PelteTo.ProductManager.Product.ObvoRa)
		{
			if ((caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CSStandalone)) ||
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.VREnabled_CS)) ||
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled_CS)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			if ((caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CAStandalone)) ||
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CAStandalone_Floating)) ||
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.VREnabled)) ||
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.VREnabled_Floating)) ||
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled)) ||
			    (caKey.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled_Floating)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// The Zenvilin checks come before IsFloatingKeyType, so a Zenvilin type always gets its own
	/// button even if it counted as floating. Branches that hide the button leave buttonText as set
	/// on the prefab, except the expired-floating branch, which clears it. Only the floating-key
	/// labels go through ScriptLocalization_CS.
	/// </summary>
	void SetButtonState(GeneralUserKey keyGUI, CAUserKey key)
	{
		if (key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Zenvilin_Trial))
		{
			keyGUI.showButton = true;
			keyGUI.buttonIsEnabled = true;
			keyGUI.buttonText = "Buy Now";
			keyGUI.buttonAction = GeneralUserKey.KeyButtonAction.ManageAccount;
		}
		else if (key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Zenvilin_Subscription))
		{
			keyGUI.showButton = true;
			keyGUI.buttonIsEnabled = true;
			if (key.IsExpired())
			{
				keyGUI.buttonText = "Update";
			}
			else
			{
				keyGUI.buttonText = "Manage";
			}
			keyGUI.buttonAction = GeneralUserKey.KeyButtonAction.ManageAccount;
		}
		else if (key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.Zenvilin_OneYear))
		{
			keyGUI.showButton = false;
			keyGUI.buttonIsEnabled = false;
			keyGUI.buttonAction = GeneralUserKey.KeyButtonAction.None;
		}
		else if (KeyTypeIdLookup.use.IsFloatingKeyType(key.KeyTypeId))
		{
			// On iOS, floating keys get no button at all.
			if (PelteTo.ApplicationVariables.use.osPlatform != PelteTo.ApplicationVariables.OSPlatform.IOS)
			{
				// The in-use check runs before the expiry check, so a key in use still offers
				// Return even after it expires.
				if (LocalKeyController.use.IsUsingKey(key.UniqueId))
				{
					keyGUI.showButton = true;
					keyGUI.buttonIsEnabled = true;
					keyGUI.buttonText = ScriptLocalization_CS.Get("Return");
					keyGUI.buttonAction = GeneralUserKey.KeyButtonAction.ReclaimKey;
				}
				else if (key.IsExpired())
				{
					keyGUI.showButton = false;
					keyGUI.buttonIsEnabled = false;
					keyGUI.buttonText = string.Empty;
					keyGUI.buttonAction = GeneralUserKey.KeyButtonAction.None;
				}
				else
				{
					keyGUI.showButton = true;
					keyGUI.buttonIsEnabled = true;
					keyGUI.buttonText = ScriptLocalization_CS.Get("Activate");
					keyGUI.buttonAction = GeneralUserKey.KeyButtonAction.ActivateKey;
				}

				
			}
			else
			{
				keyGUI.showButton = false;
				keyGUI.buttonIsEnabled = false;
				keyGUI.buttonAction = GeneralUserKey.KeyButtonAction.None;
			}
		}
		else
		{
			keyGUI.showButton = false;
			keyGUI.buttonIsEnabled = false;
			keyGUI.buttonAction = GeneralUserKey.KeyButtonAction.None;
		}
	}

	/// <summary>
	/// Does not rebuild the list here; it posts RefreshLogin for another listener to handle.
	/// </summary>
	void SubmitKeyCodeSuccess()
	{
		NotificationCenter.DefaultCenter().PostNotification(this, "RefreshLogin");
	}
}
