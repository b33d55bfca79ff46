// Stand-in for the Unity engine (not Unity): the player's services (Application, PlayerPrefs, Debug, input, screen, time,
// immediate GUI, clipboard, WWW) and its value types, as the scripts use them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, LinuxPlayer, OSXWebPlayer, WindowsWebPlayer }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum KeyCode { None, Escape }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		/// <summary>This machine's OS by default; the host may set another player platform, as building for that target would.</summary>
		public static RuntimePlatform platform { get; set; }
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
		public static bool isWebPlayer { get { return platform == RuntimePlatform.WindowsWebPlayer || platform == RuntimePlatform.OSXWebPlayer; } }
		public static string dataPath { get; set; }
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		public static string persistentDataPath { get; set; }
		public static string loadedLevelName { get; private set; }

		static Application() { Reset(); }

		internal static void Reset()
		{
			platform = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
				: RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
			persistentDataPath = persistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "PelteTo", "ObvoRa");
			loadedLevelName = string.Empty;
		}

		/// <summary>
		/// Loads no scene: it only destroys, at once, every root object not marked by
		/// DontDestroyOnLoad and records the name, while Unity also creates the new level's
		/// objects.
		/// </summary>
		public static void LoadLevel(string name)
		{
			Debug.Log("Loading level " + name);
			foreach (GameObject go in Engine.LiveObjects())
				if (go && go.transform.parent == null && !go.keepOnLoad) Object.Destroy(go);
			loadedLevelName = name;
		}

		public static void OpenURL(string url) { Browser("OpenURL " + url); }
		public static void ExternalEval(string script) { Browser("ExternalEval " + script); }
		public static void ExternalCall(string functionName, params object[] args) { Browser("ExternalCall " + functionName + "(" + string.Join(", ", args) + ")"); }

		private static void Browser(string request)
		{
			Engine.browserRequests.Add(request);
			Debug.Log(request + " (no browser here)");
		}

		/// <summary>
		/// Sends OnApplicationQuit to every awoken behaviour and only sets quitRequested, so frames
		/// keep running if the host goes on calling Frame, unlike Unity's player, which exits.
		/// </summary>
		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit");
			Engine.quitRequested = true;
		}

		internal static void Raise(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message, string.Empty); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, string.Empty); }
		public static void LogError(object message) { Write(LogType.Error, message, string.Empty); }
		public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? string.Empty); }

		private static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			(type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.Raise(text, stackTrace, type);
		}
	}

	/// <summary>Kept in a file under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values = new Dictionary<string, string>();
		private static string loadedFrom;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Reload() { loadedFrom = null; }

		private static Dictionary<string, string> Values
		{
			get
			{
				if (loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath)
						? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]))
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		/// <summary>
		/// Every set, and every delete that removes a key, rewrites the whole file at once, unlike
		/// Unity, which keeps changes in memory until Save or quit.
		/// </summary>
		private static void Set(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		private static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Save();
		}

		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key) { return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f; }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
	}

	public static class SystemInfo
	{
		/// <summary>Stable for this machine.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
			}
		}

		/// <summary>There is no graphics device here; the host may set the one it plays.</summary>
		public static string graphicsDeviceVersion { get; set; } = "NULL 1.0 [1.0]";
	}

	public static class Input
	{
		/// <summary>
		/// True only for keys the host passed to Engine.PressKey before this frame, since no device
		/// is read here, unlike Unity, which reads the keyboard.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 unless the host sets them, unlike Unity, where width and height are
		/// read-only and report the real window.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static bool fullScreen { get; set; }
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.deltaTime; } }
		public static float time { get { return (float)Engine.time; } }
		public static int frameCount { get { return Engine.frameCount; } }
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		/// <summary>
		/// The width and height are ignored here, unlike Unity, which creates a texture of that
		/// size.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public class GUIContent
	{
		public string text;
		public Texture image;
		public GUIContent() : this(string.Empty) { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	public static class GUI
	{
		public static Color color = Color.white;
		/// <summary>
		/// Draws nothing and ignores the position; it only records the text in Engine.guiLabels for
		/// the current frame.
		/// </summary>
		public static void Label(Rect position, string text) { Engine.guiLabels.Add(text); }
	}

	public static class GUIUtility
	{
		/// <summary>The clipboard.</summary>
		public static string systemCopyBuffer { get; set; } = string.Empty;
	}

	public class TextEditor
	{
		private bool _selected;
		public GUIContent content = new GUIContent();
		public void SelectAll() { _selected = true; }
		public void Copy() { if (_selected) GUIUtility.systemCopyBuffer = content.text; }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
		public static float Sin(float f) { return (float)Math.Sin(f); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red { get { return new Color(1f, 0f, 0f); } }
		public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f); } }
		public static Color green { get { return new Color(0f, 1f, 0f); } }
		public static Color white { get { return new Color(1f, 1f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1f }; } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		internal double until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal bool done;
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
		public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString(CultureInfo.InvariantCulture)); }
	}

	/// <summary>HTTP from coroutines, backed by HttpClient: yield it, then read text, bytes or error.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private readonly Task _request;
		private byte[] _bytes = new byte[0];
		private string _error;

		public readonly string url;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			_request = Fetch(form);
			Engine.AddRequest(_request);
		}

		private async Task Fetch(WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null
					? await client.GetAsync(url).ConfigureAwait(false)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public bool isDone { get { return _request.IsCompleted; } }
		public string error { get { return isDone ? _error : null; } }
		public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public override bool keepWaiting { get { return !isDone; } }
		/// <summary>
		/// Does nothing here, unlike Unity, whose Dispose aborts a download still in progress.
		/// </summary>
		public void Dispose() { }
	}
}
