/*
 * Drives the check, download, cancel and okay buttons of the model-updates panel. Clicks are
 * forwarded to UpdatesController. The visible button and the feedback text change through
 * NotificationCenter messages whose names match the private methods registered in Start. Start
 * also reads UpdatesController's current state once, so a panel opened during an update shows the
 * matching button. When DisableUpdates is set in the player config, the object deactivates itself
 * in both Start and OnEnable.
 */
using UnityEngine;

public class Settings_UpdateModels : MonoBehaviour {
	
	public GameObject CheckUpdatesBtn;
	public GameObject DownloadUpatesBtn;
	public GameObject CancelBtn;
	public GameObject OkayBtn;
	
	public UILabel FeedbackTxt;
	
	// Use this for initialization
	void Start () {
        //kill us if we are not to display updates here
        if (AdditionalPlayerConfig.use.currentConfig.DisableUpdates) {
            gameObject.SetActive(false);
            return;
        }        

        // Each observer name must equal a method on this component for the notification to reach
        // it.
        NotificationCenter.DefaultCenter().AddObserver(this, "ShowCheckUpdatesBtn");
        NotificationCenter.DefaultCenter().AddObserver(this, "ShowDownloadUpdatesBtn");
        NotificationCenter.DefaultCenter().AddObserver(this, "ShowCancelUpdatesBtn");
        NotificationCenter.DefaultCenter().AddObserver(this, "ShowOkayUpdatesBtn");
        NotificationCenter.DefaultCenter().AddObserver(this, "HideUpdatesBtns");	
        NotificationCenter.DefaultCenter().AddObserver(this, "SetUpdateFeedback");

        // Any state other than Downloading, Checking or Finished falls through to the check
        // button, which also resets the state to Start.
        if(UpdatesController.use.currentState == UpdatesController.UpdateState.Downloading){
        	ShowCancelUpdatesBtn();
        }else if(UpdatesController.use.currentState == UpdatesController.UpdateState.Checking){
			HideUpdatesBtns();
		}else if(UpdatesController.use.currentState == UpdatesController.UpdateState.Finished){
			ShowOkayUpdatesBtn();
			FeedbackTxt.text = UpdatesController.use.GetCurrentFeedback();
		}else{
        	ShowCheckUpdatesBtn();
        }
	}
	
	void OnEnable () {
        if (AdditionalPlayerConfig.use.currentConfig.DisableUpdates) {
            gameObject.SetActive(false);
            return;
        }
	}

	public void ClickOnCheckForUpdates(){
		UpdatesController.use.CheckForUpdates();
	}
	
	public void ClickOnDownloadUpdates(){
		UpdatesController.use.DownloadUpdates();	
	}
	
	public void ClickOnCancel(){
		UpdatesController.use.CancelUpdates();
		// Cancel and Okay both return to the initial panel. ShowCheckUpdatesBtn resets the
		// controller's state as a side effect.
		ShowCheckUpdatesBtn();
	}
	
	public void ClickOnOkay(){
		ShowCheckUpdatesBtn();
	}
	
	void ShowCheckUpdatesBtn(){
		UpdatesController.use.currentState = UpdatesController.UpdateState.Start;
		
		FeedbackTxt.text = string.Empty;
		CheckUpdatesBtn.SetActive(true);
		DownloadUpatesBtn.SetActive(false);
		CancelBtn.SetActive(false);
		OkayBtn.SetActive(false);		
	}
	
	void ShowDownloadUpdatesBtn(){
		CheckUpdatesBtn.SetActive(false);
		DownloadUpatesBtn.SetActive(true);
		CancelBtn.SetActive(false);
		OkayBtn.SetActive(false);		
	}
	
	void ShowCancelUpdatesBtn(){
		CheckUpdatesBtn.SetActive(false);
		DownloadUpatesBtn.SetActive(false);
		CancelBtn.SetActive(true);
		OkayBtn.SetActive(false);		
	}
	
	void ShowOkayUpdatesBtn(){
		CheckUpdatesBtn.SetActive(false);
		DownloadUpatesBtn.SetActive(false);
		CancelBtn.SetActive(false);
		OkayBtn.SetActive(true);		
	}
	
	void HideUpdatesBtns(){
		CheckUpdatesBtn.SetActive(false);
		DownloadUpatesBtn.SetActive(false);
		CancelBtn.SetActive(false);
		OkayBtn.SetActive(false);		
	}
	
    void SetUpdateFeedback(Notification n){
        // The posted data is expected to be a string. A non-null value of any other type makes
        // this cast throw.
        string feedback = (string) n.data;
        FeedbackTxt.text = feedback;
    }
}
