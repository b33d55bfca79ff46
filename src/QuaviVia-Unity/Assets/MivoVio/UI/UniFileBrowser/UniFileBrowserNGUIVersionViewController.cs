/*
 * Connects an NGUI file-browser window to the shared UniFileBrowserModelLogic instance. Each main
 * menu handler first closes the current browser window, then asks the model to open an open-file,
 * save-file or open-folder window with one of this class's callbacks, and resets the window's
 * position, labels and listing. The model reports back through the public onFileBrowserLogic
 * methods, which refill the path popup and rebuild the directory rows from the model's
 * fileDisplayList. Row clicks, popup and input changes, and the accept and cancel buttons are
 * passed on to the model. The chosen path arrives in OpenFile, OpenFiles, SaveFile or OpenFolder,
 * which set a message that OnGUI draws and FadeAlpha fades out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;

public class UniFileBrowserNGUIVersionViewController : MonoBehaviour
{
	public GameObject worldCamControlsInfo;
	public GameObject windowFileBrowserGO;
	public GameObject windowFileBrowserLagPositionGO;

	public WindowAutoYawSN windowAutoYawController;
	public WindowDragTilt windowDragTiltController;
	

	public UILabel FileBrowserDialogHeaderLabel;
	public UIPopupListSN FileBrowserDialogPopupList;
	public UILabel inputHeader;
	public UILabel FileBrowserDialogTargetFileNameLabel;
	public UIInput FileBrowserDialogTargetFileNameInputLabel;
	public UIScrollView FileBrowserDialogDraggablePanel;

	public GameObject DirectoryListingItemsContainer;
	public GameObject DirectoryListingItemGO;
	public UITable directoryListingItemsTable;

	public UIButton FileBrowserDialog_Button_2_Accept;
	public UILabel FileBrowserDialogButttonAcceptLabel;

	public GameObject messageWindowGO;
	public UILabel messageWindowHeaderLabel;
	public UILabel messageWindowMessageLabel;
	public UILabel messageWindowButton1Label;
	public UILabel messageWindowButton2Label;
	
	private string message = string.Empty;
	private float alpha = 1.0f;
	/// <summary>
	/// Separator used to cut the file name out of the paths the model returns. Start switches it to
	/// a backslash in the Windows player and editor.
	/// </summary>
	private char pathChar = '/';

	private void setWindowFileBrowserActive(bool windowFileBrowserShouldBeActive)
	{
		// Exactly one of the two objects is active: the browser window or the world camera
		// controls info.
		windowFileBrowserGO.active = windowFileBrowserShouldBeActive;
		worldCamControlsInfo.active = !windowFileBrowserShouldBeActive;
	}

	private void Start() {
		// The browser and message windows start hidden. The popup and input onChange hooks are
		// registered here, so those two controls report changes only after Start has run.
		setWindowFileBrowserActive(false);
		if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
			pathChar = '\\';
		}
		messageWindowGO.active = false;
		EventDelegate.Add(FileBrowserDialogPopupList.onChange, onPathPopupListSelectionChange);
		EventDelegate.Add(FileBrowserDialogTargetFileNameInputLabel.onChange, onFileNameInputChange);
	}
	
	// button listeners
	public void onMainMenu_Button_1_OpenClick() {
		// Each main menu button closes the current browser window through the model before opening
		// its own dialog.
		onFileBrowserDialog_Button_1_CancelClick();
		triggerOpenFilesDialog();
	}
	
	public void onUIMainMenu_Button_2_SaveClick() {
		onFileBrowserDialog_Button_1_CancelClick();
		triggerShowSaveFileDialog();
	}
	
	public void onMainMenu_Button_3_OpenFolderClick() {
		onFileBrowserDialog_Button_1_CancelClick();
		triggerShowOpenFolderDialog();
	}

	// model listeners

	public void onFileBrowserLogicShowConfirmMessageTriggered(MessageWindowOptions messageWindowOptions) {
		// Shows the message window with the title, message and two button captions from the
		// model's options. The user's answer comes back through the two message window button
		// handlers below.
		messageWindowGO.active = true;
		messageWindowHeaderLabel.text = messageWindowOptions.title;
		messageWindowMessageLabel.text = messageWindowOptions.msg;
		messageWindowButton1Label.text = messageWindowOptions.b1Text;
		messageWindowButton2Label.text = messageWindowOptions.b2Text;
	}

	// directory button listeners
	public void onDirectoryListingItemClick(int incomingFileNumber) {
		// Single clicks pass only the row's entry number; the model decides what selecting it
		// means.
		UniFileBrowserModelLogic.use.onScrollViewButtonClick(incomingFileNumber);
	}

	public void onDirectoryListingItemDoubleClick(int incomingFileNumber) {
		// Acts only while the model's frameDone flag is set. It then selects the entry, clears
		// doubleClicked, asks the model to select the file, calls WaitForFrame and sets
		// messageWindowDelay on the model.
		if(UniFileBrowserModelLogic.use.frameDone) {
			UniFileBrowserModelLogic.use.selectedFileNumber = incomingFileNumber;
			UniFileBrowserModelLogic.use.doubleClicked=false;
			UniFileBrowserModelLogic.use.triggerSelectFile();
			UniFileBrowserModelLogic.use.WaitForFrame();
			UniFileBrowserModelLogic.use.messageWindowDelay = true;
		}
	}

	// message window button listeners
	public void onMessageWindow_Button_1_CancelClick() {
		// Hides the message window and tells the model the user declined (false); the accept
		// handler below passes true.
		messageWindowGO.active = false;
		UniFileBrowserModelLogic.use.CloseMessageWindow(false);
	}
	public void onMessageWindow_Button_2_AcceptClick() {
		messageWindowGO.active = false;
		UniFileBrowserModelLogic.use.CloseMessageWindow(true);
	}

	//dialog drag panel buttons listeners
	public void onFileBrowserDialog_Button_1_CancelClick() {
		UniFileBrowserModelLogic.use.CloseFileWindow();
	}
	public void onFileBrowserDialog_Button_2_AcceptClick() {
		// In folder mode accept confirms the current folder; in every other mode it asks the model
		// to select the current file.
		if(UniFileBrowserModelLogic.use.fileType==UniFileBrowserModelLogic.FileType.Folder) {
			UniFileBrowserModelLogic.use.openFolderSelectFolder();
		} else {
			UniFileBrowserModelLogic.use.triggerSelectFile();
		}
	}

	//model listeners
	public void onFileBrowserCloseWindowTriggered() {
		setWindowFileBrowserActive(false);
	}
	
	// NGUI listeners

	private void onPathPopupListSelectionChange() {
		// Index 0 is the first popup entry, which onFileBrowserLogicFilePathChanged also puts on
		// the label, so choosing it does nothing. A higher index asks the model to rebuild the
		// path list from that entry, unless browsing is limited to the initial folder.
		int valIndex = UIPopupListSN.current.valueIndex;
		if(valIndex>0 && !UniFileBrowserModelLogic.use.limitToInitialFolder) {
			UniFileBrowserModelLogic.use.BuildPathList(valIndex,true); // clicked on a pathpopup list item, rest the hierarchy after this
		}
	}

	private void onFileNameInputChange() {
		string inputFieldText = UIInput.current.value;
		// Every edit of the file name field goes to the model, with false as the second argument.
		UniFileBrowserModelLogic.use.setFileName(inputFieldText,false);
	}

	// listeners

	public void onFileBrowserAcceptButtonEnabledToggled(bool shouldBeEnabled)	{
		setAcceptButtonEnabled(shouldBeEnabled);
	}

	public void onFileBrowserLogicPathListChanged() {
		onPathListChanged();
	}

	public void onFileBrowserLogicFileNameChanged(string newFileName) {
		// The read-only label and the editable input show the same name, so whichever one the
		// current dialog mode displays is up to date.
		FileBrowserDialogTargetFileNameInputLabel.text = FileBrowserDialogTargetFileNameLabel.text = newFileName;
	}

	public void onFileBrowserLogicFilePathChanged() {
		// Copies the model's path entries into a new list for the popup. A null or empty path
		// leaves the popup with no items and the label unchanged. Otherwise entry 0 becomes the
		// visible label; for example, three entries show the first one.
		FileBrowserDialogPopupList.items.Clear();
		System.Collections.Generic.List<string> filePath = UniFileBrowserModelLogic.use.getFilePath();
		System.Collections.Generic.List<string> newList = new System.Collections.Generic.List<string>();
		if(filePath!=null && filePath.Count>0) {
			for(int i = 0; i<filePath.Count; i++) {
				newList.Add(filePath[i]);
			}
		}
		FileBrowserDialogPopupList.items = newList;
		
		if(FileBrowserDialogPopupList.items!=null && FileBrowserDialogPopupList.items.Count>0) {
			FileBrowserDialogPopupList.textLabel.text = FileBrowserDialogPopupList.items[0];
		}
	}
	
	private void onPathListChanged() {
		// A path change refreshes the popup first and then the directory rows.
		onFileBrowserLogicFilePathChanged();
		updateDirectoryDisplay();
	}
	
	private void setAcceptButtonLabel(string labelText) {
		FileBrowserDialogButttonAcceptLabel.text = labelText;
	}
	
	public void onFileBrowserLogicChangeAcceptButtonText(string labelText) {
		setAcceptButtonLabel(labelText);
	}

	// behaviors
	private void triggerOpenFilesDialog() {
		// With allowMultiSelect the model calls OpenFiles with an array of paths; otherwise it
		// calls OpenFile with a single path.
		if(UniFileBrowserModelLogic.use.allowMultiSelect) {
			UniFileBrowserModelLogic.use.OpenFileWindow(OpenFiles);
		} else {
			UniFileBrowserModelLogic.use.OpenFileWindow(OpenFile);
		}
		FileBrowserDialogTargetFileNameInputLabel.gameObject.active = true;
		inputHeader.gameObject.active = true;
		inputHeader.text="Open file:";
		setAcceptButtonLabel("Open");
		showNGUIWindowContent();
		// In open mode the name appears in the read-only label, and the input's own label is
		// hidden.
		FileBrowserDialogTargetFileNameLabel.gameObject.active = true;
		FileBrowserDialogTargetFileNameInputLabel.label.enabled = false;
		// Accept stays disabled until the model enables it through
		// onFileBrowserAcceptButtonEnabledToggled.
		setAcceptButtonEnabled(false);
		// The path popup is hidden when browsing is limited to the initial folder; the same rule
		// holds in the other two dialogs.
		FileBrowserDialogPopupList.gameObject.active = !UniFileBrowserModelLogic.use.limitToInitialFolder;
	}
	
	private void triggerShowSaveFileDialog() {
		// The model calls SaveFile with the chosen path.
		UniFileBrowserModelLogic.use.SaveFileWindow(SaveFile);
		showNGUIWindowContent();
		FileBrowserDialogTargetFileNameInputLabel.gameObject.active = true;
		inputHeader.gameObject.active = true;
		inputHeader.text="Save as:";
		setAcceptButtonLabel("Save");
		// In save mode the editable input is focused and its label shown, while the read-only name
		// label is hidden.
		FileBrowserDialogTargetFileNameInputLabel.isSelected = true;
		FileBrowserDialogTargetFileNameLabel.gameObject.active = false;
		FileBrowserDialogTargetFileNameInputLabel.label.enabled = true;
		FileBrowserDialog_Button_2_Accept.enabled = true;
		FileBrowserDialog_Button_2_Accept.isEnabled = true;
		setAcceptButtonEnabled(true);
		FileBrowserDialogPopupList.gameObject.active = !UniFileBrowserModelLogic.use.limitToInitialFolder;
		// The accept button ends up disabled, as in the open dialog, until the model enables it.
		setAcceptButtonEnabled(false);
	}
	
	private void triggerShowOpenFolderDialog() {
		// The model calls OpenFolder with the chosen folder. The file name input and its header
		// are hidden, and accept starts enabled.
		UniFileBrowserModelLogic.use.OpenFolderWindow(true,OpenFolder);
		showNGUIWindowContent();
		FileBrowserDialogTargetFileNameInputLabel.gameObject.active = false;
		inputHeader.gameObject.active = false;
		setAcceptButtonLabel("Select");
		FileBrowserDialogTargetFileNameInputLabel.isSelected = true;
		FileBrowserDialogTargetFileNameLabel.gameObject.active = false;
		FileBrowserDialogTargetFileNameInputLabel.label.enabled = true;
		setAcceptButtonEnabled(true);
		FileBrowserDialogPopupList.gameObject.active = !UniFileBrowserModelLogic.use.limitToInitialFolder;
	}
	
	// implementation
	
	private void setAcceptButtonEnabled(bool newVal) {
		// Sets isEnabled and keeps the component enabled. It then deactivates and reactivates the
		// button's GameObject, which runs the button's disable and enable handlers again with the
		// new state.
		FileBrowserDialog_Button_2_Accept.isEnabled = newVal;
		FileBrowserDialog_Button_2_Accept.enabled = true;
		FileBrowserDialog_Button_2_Accept.gameObject.active =false;
		FileBrowserDialog_Button_2_Accept.gameObject.active =true;
	}

	private void showNGUIWindowContent() {
		// The tilt and yaw controllers are switched off while the window and lag object move back
		// to the origin and the tilt object's rotation is zeroed. Each controller then gets back
		// the enabled state it had, so one that was off stays off.
		bool uiDragTiltEnabled =  windowDragTiltController.enabled;
		windowDragTiltController.enabled=false;
		bool uiAutoYawEnabled =  windowAutoYawController.enabled;
		windowAutoYawController.enabled=false;
		
		windowFileBrowserGO.transform.localPosition = Vector3.zero;
		windowFileBrowserLagPositionGO.transform.localPosition = Vector3.zero;
		windowDragTiltController.gameObject.transform.localEulerAngles = Vector3.zero;
		windowDragTiltController.enabled=uiDragTiltEnabled;
		windowAutoYawController.enabled=uiAutoYawEnabled;
		
		// Clears the input, takes the header from the model's window title and refreshes popup and
		// rows. Only then is the scroll view reset and the window shown.
		FileBrowserDialogTargetFileNameInputLabel.text = string.Empty;
		FileBrowserDialogHeaderLabel.text = UniFileBrowserModelLogic.use.windowTitle;
		onPathListChanged();
		
		FileBrowserDialogDraggablePanel.ResetPosition();
		FileBrowserDialogTargetFileNameInputLabel.label.text = UniFileBrowserModelLogic.use.getFileName();
		setWindowFileBrowserActive(true);
	}
	
	// directory browser
	private void updateDirectoryDisplay() {
		// Rebuilds the rows from scratch on every call. All direct children of the container are
		// destroyed, one prefab instance is added per entry in the model's fileDisplayList, and
		// each row is filled with its entry's text, index and icon.
		int incomingFileListingLength = UniFileBrowserModelLogic.use.fileDisplayList.Length;
		int numManagedItems = DirectoryListingItemsContainer.transform.childCount;
		
		//	go through and delete directory listing items (cleared only)
		Transform[] directoryListingItems = DirectoryListingItemsContainer.GetComponentsInChildren<Transform>(true);
		foreach(Transform currentDirectoryListingItem in directoryListingItems) {
			// GetComponentsInChildren also returns the container itself and nested transforms, so
			// only direct children count as rows.
			if(currentDirectoryListingItem.transform.parent==DirectoryListingItemsContainer.transform) {
				// Destroy takes effect only at the end of the frame, so the row is detached first.
				// Without that, the child lookups below would still find the old rows.
				currentDirectoryListingItem.transform.parent = null;
				Destroy(currentDirectoryListingItem.gameObject);
			}
		}
		// With every old row gone, numManagedItems is 0 and each entry gets a new row.
		numManagedItems = 0;
		
		// add more items as necessary
		if(incomingFileListingLength > numManagedItems) {
			int howManyToAdd = incomingFileListingLength - numManagedItems;
			for(int i = 0;i<howManyToAdd;i++) {
				// No rows are added if the container or prefab reference is missing.
				if(DirectoryListingItemsContainer && DirectoryListingItemGO) {
					NGUITools.AddChild(DirectoryListingItemsContainer, DirectoryListingItemGO);
				}
			}
		}
		
		// show / hide items based on number in incoming list
		int countShowingItems = 0;
		// get all the items again
		directoryListingItems = DirectoryListingItemsContainer.GetComponentsInChildren<Transform>(true);
		int actualCountShowingItems = 0;
		int currentIndex = -1;
		int actualShowingCount = 0;
		// label all the new items based on parent order
		foreach(Transform currentDirectoryListingItem in directoryListingItems) {
			if(currentDirectoryListingItem.transform.parent==DirectoryListingItemsContainer.transform) {
				actualShowingCount++;
				currentDirectoryListingItem.gameObject.name="dirListItem_"+actualShowingCount;
			}
		}
		// fill the items in name order
		foreach(Transform currentDirectoryListingItem in directoryListingItems.OrderBy(t=>t.name)) {
			if(currentDirectoryListingItem.transform.parent==DirectoryListingItemsContainer.transform) {
				countShowingItems++;
				currentIndex++;
				if(currentIndex<incomingFileListingLength) {
					GUIContent currentContent = UniFileBrowserModelLogic.use.fileDisplayList[currentIndex];
					if(countShowingItems>incomingFileListingLength) {
						currentDirectoryListingItem.gameObject.SetActive(false);
					} else {
						currentDirectoryListingItem.gameObject.SetActive(true);
						// A shown row gets its entry index, the entry image's name as its sprite
						// name, and this GameObject as its double-click listener.
						DirectoryDisplayListItemInfo directoryDisplayListItemInfo = currentDirectoryListingItem.GetComponent<DirectoryDisplayListItemInfo>();
						directoryDisplayListItemInfo.label.text = currentContent.text;
						directoryDisplayListItemInfo.index = currentIndex;
						directoryDisplayListItemInfo.iconSprite.spriteName = currentContent.image.name;
						directoryDisplayListItemInfo.doubleClickEventListener = this.gameObject;
					}
				} else {
					// A row beyond the model's entry count is deactivated.
					currentDirectoryListingItem.gameObject.SetActive(false);
				}
			}
		}
		StartCoroutine(updateHOuterTableLayout());
	}
	
	/// <summary>
	/// Each yield return 0 waits one frame. The table is repositioned a frame after the rows
	/// change, and the scroll view is reset a frame after that.
	/// </summary>
	private IEnumerator updateHOuterTableLayout() {
		yield return 0;
		directoryListingItemsTable.repositionNow = true;
		yield return 0;
		FileBrowserDialogDraggablePanel.ResetPosition();
	}
	
	private void OnGUI() {
		// Draws the current message every frame in a fixed box near the bottom left of the screen.
		// FadeAlpha's alpha applies only to this label, and GUI.color's alpha is set back to 1
		// afterwards.
		Color curColor = GUI.color;
		curColor.a = alpha;
		GUI.color = curColor;
		GUI.Label(new Rect(60, Screen.height - 140, 600, 1000), message);
		curColor.a = 1f;
		GUI.color = curColor;
	}
	
	private void OpenFile(string pathToFile) {
		// Keeps only the text after the last pathChar. For example, "docs/a.txt" with '/' gives
		// index 4 and Substring(5, 5) = "a.txt". With no separator, LastIndexOf returns -1 and the
		// whole path is kept.
		int lastIndex = pathToFile.LastIndexOf(pathChar);
		message = "You selected file: " + pathToFile.Substring(lastIndex + 1, pathToFile.Length - lastIndex - 1);
		
		Fade();
	}
	
	private void OpenFiles(string[] pathsToFiles) {
		// One file name per line, each cut the same way as in OpenFile.
		message = "You selected these files:\n";
		
		for (int i = 0; i < pathsToFiles.Length; i++) {
			int lastIndex = pathsToFiles[i].LastIndexOf(pathChar);
			message += pathsToFiles[i].Substring(lastIndex + 1, pathsToFiles[i].Length - lastIndex - 1) + "\n";
		}
		
		Fade();
	}
	
	private void SaveFile(string pathToFile) {
		int lastIndex = pathToFile.LastIndexOf(pathChar);
		message = "You're saving file: " + pathToFile.Substring(lastIndex + 1, pathToFile.Length - lastIndex - 1);
		
		Fade();
	}
	
	private void OpenFolder(string pathToFolder) {
		// Folders are shown with their full path, not cut to the last segment.
		message = "You selected folder: " + pathToFolder;
		
		Fade();
	}
	
	private void Fade() {
		// Stops the running fade before starting a new one, so the newest message gets the full
		// 5-second hold. Stopping by name works because the coroutine is also started by name.
		StopCoroutine("FadeAlpha");
		StartCoroutine("FadeAlpha");
	}
	
	/// <summary>
	/// Keeps the message fully visible for 5 seconds, then lowers alpha by a quarter per second.
	/// After about 4 seconds it is invisible and the message is cleared.
	/// </summary>
	private IEnumerator FadeAlpha() {
		alpha = 1f;
		yield return new WaitForSeconds(5f);
		alpha = 1f;
		while(alpha > 0f) {
			yield return null;
			alpha -= Time.deltaTime / 4f;
		}
		message = string.Empty;
	}
}
