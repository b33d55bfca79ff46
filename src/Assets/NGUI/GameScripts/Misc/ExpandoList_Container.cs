using System;
using UnityEngine;

// a list that shows or hides its items (its children)
public class ExpandoList_Container : MonoBehaviour
{
	public event Action OnListChange;

	public bool isOpen = true;

	public void ToggleListVisibility()
	{
		isOpen = !isOpen;
		foreach (Transform item in transform)
			item.gameObject.SetActive(isOpen);
		if (OnListChange != null) OnListChange();
	}
}
