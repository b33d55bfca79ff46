/*
 * Backs the settings buttons for the application log. One button writes the log to the application
 * data folder and opens that file through the shell. The other copies the log to the clipboard and
 * shows a feedback label in place of the copy button for five seconds.
 */
using UnityEngine;
using System.Diagnostics;

using PelteTo;
using ObvoRa;

public class Settings_UpdateLogUI : MonoBehaviour {
	public GameObject copyButtonGO;
	public GameObject copyFeedbackLabel;
	

	public void ClickOnOpenLog(){
       Log.use.WriteLogToApplicationData();
       Process.Start(new ProcessStartInfo(Log.use.GetLogOutputPath()) { UseShellExecute = true });
		
	}
	public void ClickOnCopyLog(){
		
		
		UIButton copyButton = copyButtonGO.GetComponent<UIButton>();
		SetAllButtonsEnabledState disableAll = copyButtonGO.GetComponent<SetAllButtonsEnabledState>();
		disableAll.SetButtonsEnabled(false);
		copyButtonGO.SetActive(false);
		copyFeedbackLabel.SetActive(true);
		
		copyButton.isEnabled = false;
		copyButton.UpdateColor(false);
		
		// RestoreCopyButton undoes each of the steps above. Invoke finds it by name, so renaming
		// that method breaks the restore.
		Invoke("RestoreCopyButton",5f);
		Log.use.CopyToClipboard();
	}
	
	private void RestoreCopyButton(){
		UIButton copyButton = copyButtonGO.GetComponent<UIButton>();
		SetAllButtonsEnabledState disableAll = copyButtonGO.GetComponent<SetAllButtonsEnabledState>();
		disableAll.SetButtonsEnabled(true);
		copyButtonGO.SetActive(true);
		copyFeedbackLabel.SetActive(false);
		
		copyButton.isEnabled = true;
		copyButton.UpdateColor(false);
	}
}
