using UnityEngine;

public class NewSession_BackToRegions : MonoBehaviour {
	
	private float moveSpeed = 0.5f;
	private iTween.EaseType easeType = iTween.EaseType.easeInOutBack;
	
	void OnClick() 
	{

        Vector3 pos = new Vector3(0, 0, 0);

		iTween.MoveTo(transform.parent.parent.gameObject, iTween.Hash("position", pos, "islocal", true, "time", moveSpeed, "easetype", easeType));
	}
}
