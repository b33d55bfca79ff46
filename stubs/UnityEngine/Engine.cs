// Stand-in for the Unity engine (not Unity): the frame loop that the example and the tests drive, messages by name,
// coroutines, Invoke, Destroy and Instantiate. Time is simulated: every frame lasts deltaTime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		private class Routine
		{
			public MonoBehaviour owner;
			public string name;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object waitingOn;
			public int resumeFrame;
			public Coroutine handle;
		}

		private class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public double at;
		}

		public static float deltaTime = 1f / 60f;
		internal static double time;
		internal static int frameCount;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		private static List<Routine> routines = new List<Routine>();
		private static List<Timer> timers = new List<Timer>();
		private static readonly List<Task> requests = new List<Task>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		private static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
		private static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		private static readonly MethodInfo cloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>What the scripts asked of a browser (OpenURL, ExternalEval, ExternalCall): there is none here.</summary>
		public static readonly List<string> browserRequests = new List<string>();
		/// <summary>The labels GUI.Label drew in the last frame.</summary>
		public static readonly List<string> guiLabels = new List<string>();
		public static bool quitRequested;

		// ---------- host side ----------

		public static void Frame()
		{
			// Each frame blocks for up to 50 ms of real time while a WWW request is pending,
			// unlike Unity, whose frames never wait on a download.
			WaitForRequests();
			keysDown = keysPressed;
			keysPressed = new HashSet<KeyCode>();
			List<MonoBehaviour> all = Behaviours();
			foreach (MonoBehaviour mb in all)
			{
				if (mb && mb.awoken && !mb.started && mb.isActiveAndEnabled)
				{
					mb.started = true;
					IEnumerator routine = Call(mb, "Start", null, false, out bool found) as IEnumerator;
					if (routine != null) StartCoroutine(mb, routine, null);
				}
			}
			Message(all, "Update");
			foreach (Routine r in routines.ToList()) if (routines.Contains(r)) Step(r);
			foreach (Timer t in timers.Where(t => t.at <= time).OrderBy(t => t.at).ToList())
			{
				timers.Remove(t);
				if (t.owner) Call(t.owner, t.method, null, false, out bool found);
			}
			Message(Behaviours(), "LateUpdate");
			guiLabels.Clear();
			// OnGUI is called once per frame here, unlike Unity, which calls it several times per
			// frame, once for each GUI event.
			Message(Behaviours(), "OnGUI");
			keysDown = new HashSet<KeyCode>();
			// Time advances by the fixed deltaTime each frame, however much real time passed,
			// unlike Unity, where Time.deltaTime measures the real frame.
			time += deltaTime;
			frameCount++;
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

		public static void Seconds(float seconds)
		{
			double end = time + seconds - deltaTime / 2;
			while (time < end) Frame();
		}

		/// <summary>Runs frames until the condition holds, for at most the given simulated seconds; returns the condition.</summary>
		public static bool Until(Func<bool> condition, float maxSeconds = 30f)
		{
			double end = time + maxSeconds;
			while (!condition() && time < end) Frame();
			return condition();
		}

		public static void PressKey(KeyCode key) { keysPressed.Add(key); }

		/// <summary>A prefab: a GameObject that is an asset, not in the scene; Instantiate brings copies of it to life.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isPrefab = true;
			return go;
		}

		/// <summary>Destroys every object and clears the engine's state, as a new run of the player would start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList()) DestroyTree(go, true);
			objects.Clear();
			routines = new List<Routine>();
			timers = new List<Timer>();
			requests.Clear();
			keysDown.Clear();
			keysPressed.Clear();
			browserRequests.Clear();
			guiLabels.Clear();
			time = 0;
			frameCount = 0;
			quitRequested = false;
			Application.Reset();
			PlayerPrefs.Reload();
			Screen.fullScreen = false;
			GUIUtility.systemCopyBuffer = string.Empty;
		}

		// ---------- objects ----------

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => g.isLive).ToList(); }

		internal static IEnumerable<GameObject> Hierarchy(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToList())
				foreach (GameObject g in Hierarchy(child.gameObject)) yield return g;
		}

		private static List<MonoBehaviour> Behaviours()
		{
			return LiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		private static bool Running(MonoBehaviour mb) { return mb.gameObject.isLive && mb.isActiveAndEnabled; }

		internal static void Awaken(MonoBehaviour mb)
		{
			if (mb.awoken || !mb.gameObject.isLive || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			Call(mb, "Awake", null, false, out bool found);
			if (mb && mb.isActiveAndEnabled) Call(mb, "OnEnable", null, false, out found);
		}

		/// <summary>Makes a change that may activate or deactivate behaviours, then sends Awake, OnEnable and OnDisable as Unity does.</summary>
		internal static void ChangeActivation(GameObject go, Action change)
		{
			List<MonoBehaviour> all = Hierarchy(go).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			Dictionary<MonoBehaviour, bool> before = all.ToDictionary(mb => mb, Running);
			change();
			foreach (MonoBehaviour mb in all)
			{
				if (!mb) continue;
				bool now = Running(mb);
				if (now == before[mb]) continue;
				if (now && !mb.awoken) Awaken(mb);
				else if (now) Call(mb, "OnEnable", null, false, out bool found);
				else if (mb.awoken) Call(mb, "OnDisable", null, false, out bool found);
			}
		}

		/// <summary>
		/// Destroys at once, sending OnDisable and OnDestroy during the call, unlike Unity, which
		/// delays destruction until after the current Update loop; here the object already compares
		/// equal to null right after the call.
		/// </summary>
		internal static void Destroy(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				go.transform.SetParentRaw(null);
				DestroyTree(go, false);
				return;
			}
			Component c = (Component)obj;
			if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
			DestroyComponent(c);
			c.gameObject.components.Remove(c);
		}

		private static void DestroyTree(GameObject go, bool quiet)
		{
			foreach (Transform child in go.transform.children.ToList()) DestroyTree(child.gameObject, quiet);
			foreach (Component c in go.components.ToList())
				if (quiet) c.destroyed = true; else DestroyComponent(c);
			go.destroyed = true;
			objects.Remove(go);
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken)
			{
				if (Running(mb)) Call(mb, "OnDisable", null, false, out bool found);
				Call(mb, "OnDestroy", null, false, out bool found2);
			}
			c.destroyed = true;
			routines.RemoveAll(r => ReferenceEquals(r.owner, c));
			timers.RemoveAll(t => ReferenceEquals(t.owner, c));
		}

		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (Object o in map.Values)
				if (o is MonoBehaviour) FixReferences((Component)o, map);
			foreach (MonoBehaviour mb in Hierarchy(copy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
				Awaken(mb);
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.activeSelfField = source.activeSelfField;
			map[source] = go;
			map[source.transform] = go.transform;
			Transform t = go.transform, s = source.transform;
			t.localPosition = s.localPosition; t.localScale = s.localScale; t.localRotation = s.localRotation; t.localEulerAngles = s.localEulerAngles;
			foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				Component copy = (Component)c.CloneRaw();
				copy.gameObject = go;
				MonoBehaviour mb = copy as MonoBehaviour;
				if (mb != null) { mb.awoken = false; mb.started = false; }
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in s.children)
				CloneTree(child.gameObject, map).transform.SetParentRaw(t);
			return go;
		}

		private static void FixReferences(Component copy, Dictionary<Object, Object> map)
		{
			for (Type type = copy.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(copy);
					if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(copy, mapped);
					else if (value is IList list && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
					{
						IList copied = f.FieldType.IsArray ? (IList)((Array)list).Clone() : (IList)Activator.CreateInstance(f.FieldType);
						for (int i = 0; i < list.Count; i++)
						{
							object item = Remap(list[i], map);
							if (f.FieldType.IsArray) copied[i] = item; else copied.Add(item);
						}
						f.SetValue(copy, copied);
					}
				}
			}
		}

		// as Unity's serialiser does: a reference into the cloned tree points to the copy, in an Object or in a plain
		// item holding a callback (NGUI's EventDelegate), which is copied with its callback bound to the copy
		private static object Remap(object item, Dictionary<Object, Object> map)
		{
			if (item is Object o) return map.TryGetValue(o, out Object m) ? m : item;
			if (item == null || item.GetType().IsValueType || item is string) return item;
			object copy = null;
			foreach (FieldInfo f in item.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.GetValue(item) is Delegate d && d.Target is Object t && map.TryGetValue(t, out Object target))
				{
					copy = copy ?? cloneMethod.Invoke(item, null);
					f.SetValue(copy, Delegate.CreateDelegate(d.GetType(), target, d.Method));
				}
			return copy ?? item;
		}

		// ---------- messages ----------

		private static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (methodCache.TryGetValue(key, out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
			return methodCache[key] = list.ToArray();
		}

		/// <summary>Calls the method of that name as Unity's messages do: public or private, with no parameter or with the one value given.</summary>
		internal static object Call(object target, string name, object value, bool hasValue, out bool found)
		{
			MethodInfo[] methods = Methods(target.GetType(), name);
			MethodInfo withValue = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && hasValue &&
				(value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
			MethodInfo method = withValue ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
			found = method != null;
			if (method == null) return null;
			try
			{
				return method.Invoke(target, method.GetParameters().Length == 1 ? new[] { value } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		private static void Message(List<MonoBehaviour> all, string name)
		{
			foreach (MonoBehaviour mb in all)
				if (mb && mb.started && Running(mb)) Call(mb, name, null, false, out bool found);
		}

		internal static bool Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			if (go && go.activeInHierarchy)
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					if (mb) { Call(mb, name, value, hasValue, out bool found); received |= found; }
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
			return received;
		}

		internal static void Broadcast(GameObject go, string name, object value, bool hasValue)
		{
			foreach (GameObject g in Hierarchy(go).ToList())
				Send(g, name, value, hasValue, SendMessageOptions.DontRequireReceiver);
		}

		internal static void SendToAll(string name)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb && mb.awoken) Call(mb, name, null, false, out bool found);
		}

		// ---------- coroutines and timers ----------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Routine r = new Routine { owner = owner, name = name, handle = new Coroutine() };
			r.stack.Push(routine);
			routines.Add(r);
			r.resumeFrame = frameCount;
			Step(r);
			return r.handle;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Routine r in routines.Where(r => ReferenceEquals(r.owner, owner) && (name == null || r.name == name)).ToList()) End(r);
		}

		private static void End(Routine r)
		{
			routines.Remove(r);
			r.handle.done = true;
		}

		private static void Step(Routine r)
		{
			while (true)
			{
				if (!r.owner || !r.owner.gameObject.activeInHierarchy) { End(r); return; }
				if (frameCount < r.resumeFrame) return;
				if (r.waitingOn is WaitForSeconds w && time < w.until) return;
				if (r.waitingOn is CustomYieldInstruction y && y.keepWaiting) return;
				if (r.waitingOn is Coroutine c && !c.done) return;
				r.waitingOn = null;
				IEnumerator top = r.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); End(r); return; }
				if (!moved)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) { End(r); return; }
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested) { r.stack.Push(nested); continue; }
				if (yielded is WaitForSeconds wait) wait.until = time + wait.seconds;
				r.waitingOn = yielded;
				r.resumeFrame = frameCount + 1;
				return;
			}
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay)
		{
			timers.Add(new Timer { owner = owner, method = method, at = time + delay });
		}

		internal static void CancelInvoke(MonoBehaviour owner) { timers.RemoveAll(t => ReferenceEquals(t.owner, owner)); }

		internal static void AddRequest(Task request) { lock (requests) requests.Add(request); }

		private static void WaitForRequests()
		{
			Task[] pending;
			lock (requests)
			{
				requests.RemoveAll(t => t.IsCompleted);
				pending = requests.ToArray();
			}
			if (pending.Length > 0) Task.WaitAny(pending, 50);
		}
	}
}
