// Stand-in for UnityScript.Lang.Array, the dynamic array of Unity's UnityScript runtime.
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array
	{
		private readonly List<object> items = new List<object>();

		/// <summary>
		/// Read-only here, while UnityScript's Array lets length be set to resize it.
		/// </summary>
		public int length { get { return items.Count; } }

		public object this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		public void Push(object value) { items.Add(value); }

		public void push(object value) { items.Add(value); }

		public void Clear() { items.Clear(); }
	}
}
