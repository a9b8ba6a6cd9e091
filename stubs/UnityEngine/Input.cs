// Stand-in for Unity's Input: keys, mouse buttons, axes and touches, all set by the host.
// A key or button is held from the next frame until released; a finger stays down, Stationary,
// until it ends.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		private static readonly HashSet<string> held = new HashSet<string>();
		private static readonly HashSet<string> down = new HashSet<string>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static readonly Dictionary<int, Vector2> lastPosition = new Dictionary<int, Vector2>();
		private static List<Touch> current = new List<Touch>();

		internal static void Reset()
		{
			held.Clear();
			down.Clear();
			axes.Clear();
			lastPosition.Clear();
			current.Clear();
		}

		public static void Press(string key)
		{
			if (held.Add(key)) down.Add(key);
		}

		public static void Release(string key) { held.Remove(key); }

		public static void SetAxis(string name, float value) { axes[name] = value; }

		public static void AddTouch(int fingerId, TouchPhase phase, Vector2 position)
		{
			Vector2 last;
			Vector2 delta = phase != TouchPhase.Began && lastPosition.TryGetValue(fingerId, out last) ? position - last : Vector2.zero;
			lastPosition[fingerId] = position;
			current.RemoveAll(t => t.fingerId == fingerId);
			current.Add(new Touch { fingerId = fingerId, phase = phase, position = position, deltaPosition = delta });
		}

		internal static void EndFrame()
		{
			down.Clear();
			current = current.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => new Touch { fingerId = t.fingerId, phase = TouchPhase.Stationary, position = t.position }).ToList();
		}

		/// <summary>
		/// Any string is accepted as a key name here, and an unknown one just reads as not held,
		/// whereas Unity throws for key names it does not know.
		/// </summary>
		public static bool GetKey(string name) { return held.Contains(name); }
		public static bool GetKeyDown(string name) { return down.Contains(name); }
		public static bool GetMouseButton(int button) { return held.Contains("mouse" + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains("mouse" + button); }
		/// <summary>
		/// An axis that was never set gives 0 here, and a set value comes back as is with no
		/// smoothing, whereas Unity throws for an axis name not set up in its Input Manager.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0; }
		public static int touchCount { get { return current.Count; } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static Touch[] touches { get { return current.ToArray(); } }
	}
}
