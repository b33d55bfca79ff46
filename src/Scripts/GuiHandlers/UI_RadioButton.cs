using UnityEngine;

// a toggle within its group (skeleton: the table of contents issue fills it in)
public class UI_RadioButton : MonoBehaviour
{
	public void SetEnabledState(bool isEnabled) { }
	public void SetToggle(bool state) { }
}
