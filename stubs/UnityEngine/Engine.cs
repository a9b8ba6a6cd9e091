// Stand-in for Unity's player loop, run by the host: scenes and level loads, the frame
// (Start, Update, coroutines, physics and network tick, OnGUI, destroys, level load),
// Time, Application, Screen, PlayerPrefs, QualitySettings and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		internal static bool building;
		internal static double time;
		internal static int frame;
		private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		private static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		internal static int pendingLevel = -1;

		// Everything the engine holds goes; scenes stay registered.
		public static void Reset()
		{
			objects.Clear();
			destroyQueue.Clear();
			time = 0;
			frame = 0;
			pendingLevel = -1;
			Application.loadedLevel = 0;
			Application.platform = RuntimePlatform.LinuxPlayer;
			PlayerPrefs.values.Clear();
			AudioListener.volume = 1;
			QualitySettings.currentLevel = QualityLevel.Fantastic;
			Input.Reset();
			GUI.Reset();
			Network.Reset();
		}

		public static int SceneCount { get { return scenes.Count; } }

		// The GUITexts and GUITextures that show: enabled, on active objects of the scene.
		public static IEnumerable<GUIElement> Elements()
		{
			return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<GUIElement>()).Where(e => e.enabled);
		}

		public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		// A prefab: an asset, outside the scene, that Instantiate copies.
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isPrefab = true;
			return go;
		}

		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => g.InScene).ToList(); }

		internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }

		public static void LoadNow(string name) { Application.LoadLevel(name); if (pendingLevel >= 0) LoadNow(pendingLevel); }

		internal static void LoadNow(int index)
		{
			pendingLevel = -1;
			foreach (GameObject g in SceneObjects().Where(g => g.transform.parent == null && !g.keep)) DestroyNow(g);
			Application.loadedLevel = index;
			Build(scenes[index].Value);
		}

		// Builds objects as a scene would hold them: Awake runs once all are built.
		private static void Build(Action build)
		{
			building = true;
			try { build(); }
			finally { building = false; }
			foreach (GameObject g in SceneObjects().ToList()) if (g.activeInHierarchy) AwakeAll(g);
		}

		internal static void AwakeAll(GameObject g)
		{
			if (building || !g.InScene) return;
			foreach (Component c in g.components.ToList()) Awake(c);
			foreach (Transform t in g.transform.children.ToList()) if (t.gameObject.activeSelf) AwakeAll(t.gameObject);
		}

		internal static void Awake(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			if (c is MonoBehaviour mb) Call(mb, "Awake");
		}

		internal static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (!methodCache.TryGetValue(key, out MethodInfo[] found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
				methodCache[key] = found = list.ToArray();
			}
			return found;
		}

		// Calls a message on a behaviour; an IEnumerator one starts as a coroutine.
		internal static void Call(MonoBehaviour mb, string name, params object[] args)
		{
			foreach (MethodInfo m in Methods(mb.GetType(), name))
				if (m.GetParameters().Length == args.Length) Invoke(mb, m, args);
		}

		internal static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator e) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException ex)
			{
				Report(ex.InnerException);
			}
		}

		internal static void Report(Exception ex) { Debug.Log(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace); }

		internal static IEnumerable<MonoBehaviour> Live()
		{
			return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();
		}

		// Sends an engine message to every live behaviour of the scene.
		internal static void Broadcast(string name, params object[] args)
		{
			foreach (MonoBehaviour mb in Live()) if (!mb.destroyed) Call(mb, name, args);
		}

		// The application quits: every behaviour hears it.
		public static void Quit() { Broadcast("OnApplicationQuit"); }

		// The app goes to the background: every behaviour hears it.
		public static void Pause() { Broadcast("OnApplicationPause"); }

		public static void Frame()
		{
			frame++;
			time += Time.deltaTime;
			// Only Start, Update, coroutines and OnGUI run each frame; LateUpdate and FixedUpdate
			// are never called, unlike in Unity.
			foreach (MonoBehaviour mb in Live().Where(b => !b.started && b.enabled))
			{
				mb.started = true;
				Call(mb, "Start");
			}
			foreach (MonoBehaviour mb in Live().Where(b => b.started && b.enabled))
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "Update");
			foreach (MonoBehaviour mb in Live())
				foreach (Coroutine c in mb.coroutines.ToList())
					if (!c.done && c.resumeFrame <= frame && c.resumeTime <= time + 1e-6 && (c.waitFor == null || c.waitFor.done)) Step(c);
			foreach (GameObject g in SceneObjects().Where(g => g.activeInHierarchy))
			{
				Rigidbody rb = g.GetComponent<Rigidbody>();
				if (rb == null) continue;
				// Bodies move only by velocity and angularVelocity. No gravity, drag or collisions
				// act, unlike in Unity's physics.
				g.transform.position += rb.velocity * Time.deltaTime;
				g.transform.rotation = Quaternion.Euler(rb.angularVelocity * (Mathf.Rad2Deg * Time.deltaTime)) * g.transform.rotation;
			}
			Network.Tick();
			bool input = GUI.BeginFrame();
			GUIPass();
			// A click's event pass is followed by the layout and repaint passes that draw what it changed, as in Unity.
			for (int pass = 0; input && pass < 2; pass++)
			{
				GUI.BeginFrame();
				GUIPass();
			}
			Input.EndFrame();
			foreach (KeyValuePair<Object, double> due in destroyQueue.Where(d => d.Value <= time + 1e-6).ToList())
			{
				destroyQueue.Remove(due);
				DestroyNow(due.Key);
			}
			if (pendingLevel >= 0) LoadNow(pendingLevel);
		}

		private static void GUIPass()
		{
			foreach (MonoBehaviour mb in Live().Where(b => b.started && b.enabled)) if (!mb.destroyed) Call(mb, "OnGUI");
		}

		internal static void Step(Coroutine c)
		{
			try
			{
				while (c.stack.Count > 0)
				{
					IEnumerator e = c.stack.Peek();
					if (!e.MoveNext())
					{
						c.stack.Pop();
						continue;
					}
					object y = e.Current;
					c.waitFor = null;
					c.resumeFrame = frame + 1;
					c.resumeTime = 0;
					if (y is WaitForSeconds w) c.resumeTime = time + w.seconds;
					else if (y is Coroutine other) c.waitFor = other;
					else if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
					return;
				}
			}
			catch (Exception ex)
			{
				Report(ex);
			}
			c.done = true;
			c.owner.coroutines.Remove(c);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			if (obj is GameObject g)
			{
				foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToList()) DestroyNow(c);
				g.destroyed = true;
				if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
				objects.Remove(g);
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.awoken && c.gameObject.InScene) Call(mb, "OnDestroy");
					foreach (Coroutine co in mb.coroutines) co.done = true;
					mb.coroutines.Clear();
				}
				c.destroyed = true;
				if (!(c is Transform)) c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		// Instantiate: a deep copy of the hierarchy whose references into the original point at the copy.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			Func<object, object> remap = o => o != null && map.TryGetValue(o, out object n) ? n : o;
			foreach (Component c in map.Values.OfType<Component>())
			{
				foreach (FieldInfo f in Fields(c.GetType()))
				{
					object v = f.GetValue(c);
					if (v is System.Array a && !(v is string))
					{
						System.Array na = (System.Array)a.Clone();
						for (int i = 0; i < na.Length; i++) na.SetValue(remap(na.GetValue(i)), i);
						f.SetValue(c, na);
					}
					else if (v != null && map.ContainsKey(v)) f.SetValue(c, map[v]);
				}
				c.Remap(remap);
			}
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (copy.activeSelf) AwakeAll(copy);
			return original is GameObject ? copy : map[original] as Object;
		}

		private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
			map[source] = copy;
			Transform st = source.transform, ct = copy.transform;
			ct.localPos = st.localPos;
			ct.localEuler = st.localEuler;
			ct.localScale = st.localScale;
			ct.parentT = parent;
			if (parent != null) parent.children.Add(ct);
			map[st] = ct;
			foreach (Component c in source.components.Skip(1))
			{
				Component cc = (Component)c.CopyShallow();
				cc.go = copy;
				cc.awoken = false;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in st.children) CopyTree(child.gameObject, ct, map);
			return copy;
		}

		private static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly) yield return f;
		}
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts exactly 1/30 s here, whereas Unity measures the real frame time.
		/// </summary>
		public static float deltaTime { get { return 1f / 30; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get { return (float)Engine.time; } }
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public enum SystemLanguage { English, Japanese }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int loadedLevel { get; internal set; }
		public static bool isLoadingLevel { get { return Engine.pendingLevel >= 0; } }
		/// <summary>
		/// Always English here, whereas Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static void LoadLevel(string name)
		{
			int index = Engine.SceneIndex(name);
			if (index < 0) Debug.Log("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			else LoadLevel(index);
		}

		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 here, whereas Unity gives the real screen size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; }
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Kept in memory only and cleared by Engine.Reset, whereas Unity saves PlayerPrefs between
		/// runs.
		/// </summary>
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key) { return values.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static float GetFloat(string key) { return values.TryGetValue(key, out object v) && v is float f ? f : 0; }
		public static void SetFloat(string key, float value) { values[key] = value; }
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static class QualitySettings
	{
		public static QualityLevel currentLevel { get; set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }

		/// <summary>
		/// Draws nothing here, whereas Unity draws the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}
}
