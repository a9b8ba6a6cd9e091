// Stand-in for Unity's Transform: the hierarchy, positions and Euler angles (kept as set,
// read back in [0,360)). Scale is kept as data and does not enter the world position.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Vector3 localEuler;
		public Vector3 localScale = Vector3.one;

		public Transform root { get { return parentT == null ? this : parentT.root; } }

		public Transform parent
		{
			get { return parentT; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				if (parentT != null) parentT.children.Remove(this);
				parentT = value;
				if (value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
			}
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.position + parentT.rotation * localPos; }
			set { localPos = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position); }
		}

		public Vector3 localEulerAngles
		{
			get { return new Vector3(Mathf.Repeat(localEuler.x, 360), Mathf.Repeat(localEuler.y, 360), Mathf.Repeat(localEuler.z, 360)); }
			set { localEuler = value; }
		}

		/// <summary>
		/// Read-only here; Unity's Transform also lets localRotation be set.
		/// </summary>
		public Quaternion localRotation { get { return Quaternion.Euler(localEuler); } }

		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localEuler = (parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value).eulerAngles; }
		}

		public Vector3 eulerAngles
		{
			get { return parentT == null ? localEulerAngles : rotation.eulerAngles; }
			set
			{
				if (parentT == null) localEuler = value;
				else rotation = Quaternion.Euler(value);
			}
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
	}
}
