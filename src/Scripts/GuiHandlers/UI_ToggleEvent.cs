using System.Collections.Generic;
using UnityEngine;

// a toggle: starts at initalState, a click toggles it and fires onChange, ForceToggle_Quiet sets it without firing
public class UI_ToggleEvent : MonoBehaviour
{
	public bool initalState;
	public bool isOn;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	void Start()
	{
		isOn = initalState;
	}

	void OnClick()
	{
		isOn = !isOn;
		EventDelegate.Execute(onChange);
	}

	public void ForceToggle_Quiet(bool state)
	{
		isOn = state;
	}
}
