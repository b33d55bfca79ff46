// Stand-in for the UniFileBrowser asset's model logic (not the asset). Skeleton: the file browser issue fills it in.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageWindowOptions
{
	public string title, msg, b1Text, b2Text;
}

public class UniFileBrowserModelLogic : MonoBehaviour
{
	public enum FileType { Open, Save, Folder }

	public static UniFileBrowserModelLogic use;

	public FileType fileType;
	public bool frameDone = true;
	public bool limitToInitialFolder;
	public bool allowMultiSelect;
	public string windowTitle = string.Empty;
	public GUIContent[] fileDisplayList = new GUIContent[0];
	public int selectedFileNumber = -1;
	public bool doubleClicked;
	public bool messageWindowDelay;

	void Awake() { use = this; }

	public void SetPath(string path) { }
	public void onScrollViewButtonClick(int fileNumber) { }
	public void triggerSelectFile() { }
	public Coroutine WaitForFrame() { return null; }
	public void CloseMessageWindow(bool accepted) { }
	public void CloseFileWindow() { }
	public void openFolderSelectFolder() { }
	public void BuildPathList(int index, bool rebuild) { }
	public void setFileName(string fileName, bool notify) { }
	public List<string> getFilePath() { return new List<string>(); }
	public string getFileName() { return string.Empty; }
	public void OpenFileWindow(Action<string> onSelected) { }
	public void OpenFileWindow(Action<string[]> onSelected) { }
	public void SaveFileWindow(Action<string> onSelected) { }
	public void OpenFolderWindow(bool selectFolder, Action<string> onSelected) { }
}
