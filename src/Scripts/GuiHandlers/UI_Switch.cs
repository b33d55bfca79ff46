using System;
using UnityEngine;

// a two-way switch (skeleton: the settings issue fills it in)
public class UI_Switch : MonoBehaviour
{
	public event Action<int> OnSwitchChange;

	public void SelectOption1() { }
	public void SelectOption2() { }
}
