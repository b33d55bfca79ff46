/*
 * Mirrors Unity's log output into a buffer that only grows. Awake hooks Collect to
 * Application.logMessageReceived, so messages logged before the component exists are absent.
 * WriteLogToApplicationData overwrites Log.txt under PathManager's folder with the whole text, and
 * CopyToClipboard places the same text on the system clipboard.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace PelteTo
{
	// collects the Debug output from Init on, to write it to the application data folder or copy it to the clipboard
	public class Log : SpawnedSingleton
	{
		private static Log _use;

		private readonly StringBuilder _log = new StringBuilder();

		public static Log use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;
					_use = rootGO.AddComponent<Log>();
				}
				return _use;
			}
		}

		public static void Init()
		{
			if (use != null) Debug.Log("Log started");
		}

		private void Awake()
		{
			_use = this;
			Application.logMessageReceived += Collect;
		}

		private void OnDestroy()
		{
			Application.logMessageReceived -= Collect;
		}

		private void Collect(string condition, string stackTrace, LogType type)
		{
			// Plain Log messages are stored bare, while warnings, errors and other types get their
			// type as a prefix, e.g. "Warning: No player config at ...", followed by any stack
			// trace.
			_log.AppendLine(type == LogType.Log ? condition : type + ": " + condition);
			if (stackTrace != string.Empty) _log.AppendLine(stackTrace);
		}

		public string GetLogOutputPath()
		{
			return Path.Combine(PathManager.use.commonApplicationData, "Log.txt");
		}

		public void WriteLogToApplicationData()
		{
			Directory.CreateDirectory(PathManager.use.commonApplicationData);
			File.WriteAllText(GetLogOutputPath(), _log.ToString());
			Debug.Log("Log written to " + GetLogOutputPath());
		}

		public void CopyToClipboard()
		{
			GUIUtility.systemCopyBuffer = _log.ToString();
		}
	}
}
