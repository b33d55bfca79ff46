using UnityEngine;

// one key in the key list (skeleton: the licence issue fills it in)
public class GeneralUserKey : MonoBehaviour
{
	public enum KeyButtonAction { None, ManageAccount, ReclaimKey, ActivateKey }

	public string keyName, keyID, created, myTitle, buttonText;
	public int daysLeft, myCount;
	public bool showButton, buttonIsEnabled;
	public KeyButtonAction buttonAction;
}
