using UnityEngine;

// a toggle that fires its event when clicked (skeleton: the settings issue fills it in)
public class UI_ToggleEvent : MonoBehaviour
{
	public bool initalState;

	public void ForceToggle_Quiet(bool state) { }
}
