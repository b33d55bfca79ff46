/*
 * Destroys its own object when the RemoveContent message arrives from a ShowContent call.
 */
using UnityEngine;

public class TOCContentAnimations : MonoBehaviour {
		
	public void RemoveContent()
	{
		Destroy(gameObject);
	}
}
