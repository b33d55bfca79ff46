using UnityEngine;

// enables or disables a group of buttons (skeleton: the settings issue fills it in)
public class SetAllButtonsEnabledState : MonoBehaviour
{
	public void SetButtonsEnabled(bool isEnabled) { }
}
