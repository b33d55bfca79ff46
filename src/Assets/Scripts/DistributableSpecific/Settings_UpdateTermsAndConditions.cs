/*
 * Button that opens the licence agreement document, in a new browser window under the web player
 * and through Application.OpenURL otherwise. It disables itself behind a feedback label for five
 * seconds.
 */
using UnityEngine;

public class Settings_UpdateTermsAndConditions : MonoBehaviour {
	
	public GameObject mainLabel;
	public GameObject feedbackLabel;
	
	private UIButton myButton;
	
	
	public void OnClick(){
		mainLabel.SetActive(false);
		feedbackLabel.SetActive(true);
		
		myButton.isEnabled = false;
		myButton.UpdateColor(false);
		
		// Restore is found by name and reverses both the label swap and the disabled button.
		Invoke("Restore",5f);

		if(Application.isWebPlayer){
			Application.ExternalEval(@"window.open('http://play.example/EULA.pdf','_blank')");
		}else{
			Application.OpenURL("http://play.example/EULA.pdf");
		}
	}
	
	void Restore(){
		mainLabel.SetActive(true);
		feedbackLabel.SetActive(false);
		myButton.isEnabled = true;
		myButton.UpdateColor(false);
	}
	
	// Use this for initialization
	void Start () {
		myButton = gameObject.GetComponent<UIButton>();
				
	}
}
