/*
 * On click, tweens the grandparent object back to local position zero over 0.5 seconds with an
 * ease-in-out-back curve.
 */
using UnityEngine;

public class NewSession_BackToRegions : MonoBehaviour {
	
	private float moveSpeed = 0.5f;
	private iTween.EaseType easeType = iTween.EaseType.easeInOutBack;
	
	void OnClick() 
	{
		iTween.MoveTo(transform.parent.parent.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", moveSpeed, "easetype", easeType));
	}
}
