using System;
using UnityEngine;

// a two-way switch: SelectOption1/2 set it quietly; an option's button chooses it and raises OnSwitchChange with 1 or 2
public class UI_Switch : MonoBehaviour
{
	public event Action<int> OnSwitchChange;

	public int selectedOption = 1;

	public void SelectOption1() { selectedOption = 1; }
	public void SelectOption2() { selectedOption = 2; }

	public void ClickOption1() { Choose(1); }
	public void ClickOption2() { Choose(2); }

	private void Choose(int option)
	{
		selectedOption = option;
		if (OnSwitchChange != null) OnSwitchChange(option);
	}
}
