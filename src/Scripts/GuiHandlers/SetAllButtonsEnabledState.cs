using UnityEngine;

// enables or disables every button on this object and under it
public class SetAllButtonsEnabledState : MonoBehaviour
{
	public void SetButtonsEnabled(bool isEnabled)
	{
		foreach (UIButton button in GetComponentsInChildren<UIButton>(true))
			button.isEnabled = isEnabled;
	}
}
