using UnityEngine;

// an expanding list item whose height follows its content (skeleton: the licence issue fills it in)
public class NestedExpando : MonoBehaviour
{
	public int baseHeight;

	public void TriggerUpdate()
	{
	}
}
