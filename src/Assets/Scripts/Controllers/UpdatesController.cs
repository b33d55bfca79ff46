/*
 * Runs model updates through coroutines and a small state. CheckForUpdates fetches the remote
 * manifest and fills pending with every model that the installed manifest lacks or holds at a
 * lower version. DownloadUpdates then fetches whatever pending the last check left and rewrites
 * the local manifest after each file. Progress reaches the UI only as notifications:
 * SetUpdateFeedback carries the text, and the other names show or hide buttons.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelteTo;
using UnityEngine;

// model updates: the update source's manifest.xml (a list of Model) against the installed one; new or newer files are downloaded into the Models folder
public class UpdatesController : Controller
{
	public enum UpdateState { Start, Checking, Downloading, Finished }

	public class Model
	{
		public string Name;
		public int Version;
	}

	private static UpdatesController _use;

	public UpdateState currentState;

	private string feedback = string.Empty;
	private List<Model> pending = new List<Model>();

	public static UpdatesController use
	{
		get {
			if (!_use)
			{
				if (rootGO == null) return null;
				_use = rootGO.AddComponent<UpdatesController>();
			}
			return _use;
		}
	}

	public string modelsFolder
	{
		get { return Path.Combine(PathManager.use.commonApplicationData, "Models"); }
	}

	private string manifestPath
	{
		get { return Path.Combine(modelsFolder, "manifest.xml"); }
	}

	private void Awake()
	{
		_use = this;
	}

	public string GetCurrentFeedback() { return feedback; }

	public void CheckForUpdates()
	{
		currentState = UpdateState.Checking;
		Post("HideUpdatesBtns");
		SetFeedback("Checking for updates...");
		StartCoroutine(Check());
	}

	public void DownloadUpdates()
	{
		currentState = UpdateState.Downloading;
		Post("ShowCancelUpdatesBtn");
		StartCoroutine(Download());
	}

	public void CancelUpdates()
	{
		// Stops the running Check or Download at its current yield. Files already written and
		// recorded stay, and pending is left as it was.
		StopAllCoroutines();
		currentState = UpdateState.Start;
		Debug.Log("Model updates cancelled");
	}

	private IEnumerator Check()
	{
		WWW www = new WWW(AdditionalPlayerConfig.use.currentConfig.UpdatesURL + "manifest.xml");
		yield return www;
		List<Model> available = www.error == null ? Utilities.Deserialize<List<Model>>(www.text) : null;
		if (available == null)
		{
			Finish("Could not check for updates: " + (www.error ?? "the manifest is not readable"));
			yield break;
		}
		List<Model> installed = Installed();
		// A remote model is pending unless an installed entry with the same name has an equal or
		// higher version. For example, remote Heart 3 is pending against installed Heart 2 but not
		// against Heart 3, and a name absent locally is always pending.
		pending = available.Where(m => !installed.Any(i => i.Name == m.Name && i.Version >= m.Version)).ToList();
		if (pending.Count == 0)
		{
			Finish("The models are up to date");
			yield break;
		}
		// The state returns to Start rather than Finished while updates wait to be downloaded.
		currentState = UpdateState.Start;
		SetFeedback(pending.Count + " model updates available");
		Post("ShowDownloadUpdatesBtn");
	}

	private IEnumerator Download()
	{
		Directory.CreateDirectory(modelsFolder);
		for (int n = 0; n < pending.Count; n++)
		{
			Model m = pending[n];
			SetFeedback("Downloading " + m.Name + " (" + (n + 1) + " of " + pending.Count + ")");
			WWW www = new WWW(AdditionalPlayerConfig.use.currentConfig.UpdatesURL + System.Uri.EscapeDataString(m.Name));
			yield return www;
			if (www.error != null)
			{
				Finish("Could not download " + m.Name + ": " + www.error);
				yield break;
			}
			// The local file is named by the file-name part of the model name only, while the full
			// name, escaped, forms the download address.
			File.WriteAllBytes(Path.Combine(modelsFolder, Path.GetFileName(m.Name)), www.bytes);
			// recorded at once, so that a cancelled download keeps what was complete
			List<Model> installed = Installed();
			installed.RemoveAll(i => i.Name == m.Name);
			installed.Add(m);
			Utilities.SerializeToFile(installed, manifestPath);
		}
		Finish(pending.Count + " models updated");
		// pending is cleared only after a full run. After a failure or cancel it is kept, so a
		// later DownloadUpdates starts from the first pending model again and fetches completed
		// ones a second time.
		pending.Clear();
	}

	private List<Model> Installed()
	{
		// A missing or unreadable manifest counts as nothing installed, which makes every remote
		// model pending.
		return (File.Exists(manifestPath) ? Utilities.DeserializeFromFile<List<Model>>(manifestPath) : null) ?? new List<Model>();
	}

	private void Finish(string message)
	{
		currentState = UpdateState.Finished;
		SetFeedback(message);
		Post("ShowOkayUpdatesBtn");
	}

	private void SetFeedback(string message)
	{
		feedback = message;
		Debug.Log("Model updates: " + message);
		NotificationCenter.DefaultCenter().PostNotification(this, "SetUpdateFeedback", message);
	}

	private void Post(string name)
	{
		NotificationCenter.DefaultCenter().PostNotification(this, name);
	}
}
