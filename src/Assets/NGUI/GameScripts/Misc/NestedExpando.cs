using UnityEngine;

// an expanding list item whose height follows its content: baseHeight, laid out by TriggerUpdate
public class NestedExpando : MonoBehaviour
{
	public int baseHeight;

	public void TriggerUpdate()
	{
		GetComponent<UIWidget>().height = baseHeight;
	}
}
