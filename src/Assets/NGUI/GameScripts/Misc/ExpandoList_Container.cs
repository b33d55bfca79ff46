using System;
using UnityEngine;

// a list that shows or hides its items (skeleton: the licence issue fills it in)
public class ExpandoList_Container : MonoBehaviour
{
	public event Action OnListChange;

	public void ToggleListVisibility()
	{
		if (OnListChange != null) OnListChange();
	}
}
