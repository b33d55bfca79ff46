// Stand-in for the UniFileBrowser asset's model logic (not the asset): lists this machine's folders and files and tells
// the view controller on the same GameObject through its onFileBrowser… methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class MessageWindowOptions
{
	public string title, msg, b1Text, b2Text;
}

public class UniFileBrowserModelLogic : MonoBehaviour
{
	public enum FileType { Open, Save, Folder }

	public static UniFileBrowserModelLogic use;
	private static readonly Texture folderIcon = new Texture2D(1, 1) { name = "folder" }, fileIcon = new Texture2D(1, 1) { name = "file" };

	public FileType fileType;
	public bool frameDone = true;
	public bool limitToInitialFolder;
	public bool allowMultiSelect;
	public string windowTitle = string.Empty;
	public GUIContent[] fileDisplayList = new GUIContent[0];
	public int selectedFileNumber = -1;
	public bool doubleClicked;
	public bool messageWindowDelay;

	private string path = Directory.GetCurrentDirectory();
	private string fileName = string.Empty;
	private string pendingSave;
	private int folderCount;
	private bool selectFolder;
	private readonly List<string> pathList = new List<string>();
	private readonly List<string> picked = new List<string>();
	private Action<string> onSelected;
	private Action<string[]> onSelectedMany;

	void Awake() { use = this; }

	public void SetPath(string newPath)
	{
		if (!Directory.Exists(newPath)) return;
		path = Path.GetFullPath(newPath);
		if (onSelected != null || onSelectedMany != null) Show();
	}

	public void OpenFileWindow(Action<string> onSelected) { Open(FileType.Open, "Open file", onSelected, null); }
	public void OpenFileWindow(Action<string[]> onSelected) { Open(FileType.Open, "Open files", null, onSelected); }
	public void SaveFileWindow(Action<string> onSelected) { Open(FileType.Save, "Save file", onSelected, null); }

	public void OpenFolderWindow(bool selectFolder, Action<string> onSelected)
	{
		this.selectFolder = selectFolder;
		Open(FileType.Folder, "Open folder", onSelected, null);
	}

	public void onScrollViewButtonClick(int number)
	{
		if (number < 0 || number >= fileDisplayList.Length) return;
		if (number < folderCount)
		{
			Accept(true, true);
		}
		else
		{
			string name = fileDisplayList[number].text;
			if (allowMultiSelect && !picked.Remove(name)) picked.Add(name);
			setFileName(allowMultiSelect ? string.Join(", ", picked) : name, true);
		}
		selectedFileNumber = number;
	}

	// enters the selected folder, else opens / saves the chosen file(s)
	public void triggerSelectFile()
	{
		if (selectedFileNumber >= 0 && selectedFileNumber < folderCount)
		{
			Enter(Path.Combine(path, fileDisplayList[selectedFileNumber].text));
			return;
		}
		if (fileType == FileType.Folder)
		{
			openFolderSelectFolder();
			return;
		}
		bool fileSelected = selectedFileNumber >= folderCount && selectedFileNumber < fileDisplayList.Length;
		IEnumerable<string> names = allowMultiSelect && picked.Count > 0 ? picked : new[] { fileSelected ? fileDisplayList[selectedFileNumber].text : fileName };
		string[] paths = names.Where(n => n.Length > 0).Select(n => Path.Combine(path, n)).ToArray();
		if (paths.Length == 0 || fileType == FileType.Open && !paths.All(File.Exists)) return;
		if (fileType == FileType.Save && File.Exists(paths[0]))
		{
			pendingSave = paths[0];
			Tell("onFileBrowserLogicShowConfirmMessageTriggered", new MessageWindowOptions { title = "Replace file?",
				msg = Path.GetFileName(paths[0]) + " already exists. Replace it?", b1Text = "Cancel", b2Text = "Replace" });
			return;
		}
		Finish(paths);
	}

	public Coroutine WaitForFrame() { return StartCoroutine(FrameWait()); }

	private IEnumerator FrameWait()
	{
		frameDone = false;
		yield return null;
		frameDone = true;
	}

	public void CloseMessageWindow(bool accepted)
	{
		string toSave = pendingSave;
		pendingSave = null;
		if (accepted && toSave != null) Finish(new[] { toSave });
	}

	public void CloseFileWindow()
	{
		onSelected = null;
		onSelectedMany = null;
		pendingSave = null;
		Tell("onFileBrowserCloseWindowTriggered");
	}

	public void openFolderSelectFolder()
	{
		bool folder = selectFolder && selectedFileNumber >= 0 && selectedFileNumber < folderCount;
		Finish(new[] { folder ? Path.Combine(path, fileDisplayList[selectedFileNumber].text) : path });
	}

	// goes up to that entry of the path list
	public void BuildPathList(int index, bool rebuild)
	{
		if (index >= 0 && index < pathList.Count) Enter(pathList[index]);
	}

	public void setFileName(string fileName, bool notify)
	{
		this.fileName = fileName ?? string.Empty;
		selectedFileNumber = -1;
		if (notify) Tell("onFileBrowserLogicFileNameChanged", this.fileName);
		Accept(this.fileName.Length > 0, false);
	}

	public List<string> getFilePath() { return pathList; }
	public string getFileName() { return fileName; }

	private void Open(FileType type, string title, Action<string> one, Action<string[]> many)
	{
		fileType = type;
		windowTitle = title;
		onSelected = one;
		onSelectedMany = many;
		fileName = string.Empty;
		selectedFileNumber = -1;
		picked.Clear();
		Read();
	}

	private void Enter(string folder)
	{
		path = folder;
		picked.Clear();
		if (fileType == FileType.Open) setFileName(string.Empty, true);
		selectedFileNumber = -1;
		Show();
	}

	private void Show()
	{
		Read();
		Tell("onFileBrowserLogicPathListChanged");
	}

	// folders first, then files (none when choosing a folder); the path list from this folder upwards
	private void Read()
	{
		string[] folders = new string[0], files = new string[0];
		try
		{
			DirectoryInfo dir = new DirectoryInfo(path);
			folders = Names(dir.GetDirectories());
			if (fileType != FileType.Folder) files = Names(dir.GetFiles());
		}
		catch (Exception e)
		{
			Debug.LogWarning("Can't list " + path + ": " + e.Message);
		}
		folderCount = folders.Length;
		fileDisplayList = folders.Select(n => new GUIContent(n, folderIcon)).Concat(files.Select(n => new GUIContent(n, fileIcon))).ToArray();
		pathList.Clear();
		for (DirectoryInfo d = new DirectoryInfo(path); d != null; d = d.Parent) pathList.Add(d.FullName);
	}

	private static string[] Names(FileSystemInfo[] entries)
	{
		return entries.Select(e => e.Name).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray();
	}

	private void Finish(string[] paths)
	{
		Action<string> one = onSelected;
		Action<string[]> many = onSelectedMany;
		CloseFileWindow();
		if (many != null) many(paths);
		else if (one != null) one(paths[0]);
	}

	private void Accept(bool enabled, bool folder)
	{
		if (fileType == FileType.Save) Tell("onFileBrowserLogicChangeAcceptButtonText", folder ? "Open" : "Save");
		Tell("onFileBrowserAcceptButtonEnabledToggled", enabled);
	}

	private void Tell(string message, object value = null)
	{
		if (value == null) gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		else gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
	}
}
