using UnityEngine;
using I2.Loc;

// one key in the key list: its title, days left and seats, and a button (its label a child of it) that runs buttonAction
public class GeneralUserKey : MonoBehaviour
{
	public enum KeyButtonAction { None, ManageAccount, ReclaimKey, ActivateKey }

	public string keyName, keyID, created, myTitle, buttonText;
	public int daysLeft, myCount;
	public bool showButton, buttonIsEnabled;
	public KeyButtonAction buttonAction;

	public UILabel title, days, seats;
	public UIButton button;

	void Start()
	{
		title.text = myTitle;
		days.text = daysLeft < 0 ? ScriptLocalization_CS.Get("No Expiration") : daysLeft == 0 ? ScriptLocalization_CS.Get("Expired") : daysLeft + " " + ScriptLocalization_CS.Get("Days Left");
		seats.text = myCount < 0 ? string.Empty : ScriptLocalization_CS.Get("Seats") + ": " + myCount;
		button.GetComponentInChildren<UILabel>().text = buttonText;
		button.isEnabled = buttonIsEnabled;
		button.gameObject.SetActive(showButton);
	}

	// the button's click
	public void OnButtonClick()
	{
		Debug.Log("Key button " + buttonAction + ": " + keyID);
		if (buttonAction == KeyButtonAction.ActivateKey)
			NotificationCenter.DefaultCenter().PostNotification(this, "ActivateKeyCode", keyID);
		else if (buttonAction == KeyButtonAction.ReclaimKey)
			NotificationCenter.DefaultCenter().PostNotification(this, "ReclaimKey", keyID);
		else if (buttonAction == KeyButtonAction.ManageAccount)
			Application.OpenURL("http://play.example/account");
	}
}
