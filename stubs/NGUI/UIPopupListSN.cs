// Stand-in for the project's variant of NGUI's UIPopupList (not NGUI): items, the label, the chosen index and onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupListSN : MonoBehaviour
{
	public static UIPopupListSN current;

	public List<string> items = new List<string>();
	public UILabel textLabel;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private int _valueIndex;

	public int valueIndex { get { return _valueIndex; } }

	/// <summary>Choosing an item (a click in the list) sets the label and fires onChange with current set.</summary>
	public void Select(int index)
	{
		_valueIndex = index;
		if (textLabel != null) textLabel.text = items[index];
		UIPopupListSN previous = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = previous;
	}
}
