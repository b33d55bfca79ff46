using UnityEngine;

// a toggle within its group (the radio buttons under one parent); posts its notification with its state
public class UI_RadioButton : MonoBehaviour
{
	public string notificationName;
	public bool isToggled;

	void OnClick()
	{
		UIButton btn = GetComponent<UIButton>();
		if (btn == null || btn.isEnabled)
		{
			SetToggle(true);
		}
	}

	public void SetEnabledState(bool isEnabled)
	{
		GetComponent<UIButton>().isEnabled = isEnabled;
	}

	public void SetToggle(bool state)
	{
		isToggled = state;
		if (state && transform.parent != null)
		{
			foreach (Transform t in transform.parent)
			{
				UI_RadioButton other = t.GetComponent<UI_RadioButton>();
				if (other != null && other != this && other.isToggled)
				{
					other.SetToggle(false);
				}
			}
		}
		NotificationCenter.DefaultCenter().PostNotification(this, notificationName, state);
	}
}
