// Stand-in for Unity's physics: colliders are world-aligned boxes, Raycast finds the nearest,
// CharacterController.Move keeps its bottom on or above the ground plane y = 0, and a
// Rigidbody's force changes its velocity, which moves it each frame.
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		internal virtual Vector3 Center { get { return Vector3.zero; } }
		internal virtual Vector3 Size { get { return Vector3.zero; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Vector3 Center { get { return center; } }
		internal override Vector3 Size { get { return size; } }
	}

	public class CharacterController : Collider
	{
		public float height = 2;
		public float radius = 0.5f;
		public Vector3 center;

		internal override Vector3 Center { get { return center; } }
		internal override Vector3 Size { get { return new Vector3(radius * 2, height, radius * 2); } }

		/// <summary>
		/// Only the ground plane y = 0 stops the move here, and nothing is returned, unlike Unity's
		/// Move, which collides with scene colliders and returns CollisionFlags.
		/// </summary>
		public void Move(Vector3 motion)
		{
			if (!enabled) return;
			Vector3 pos = transform.position + motion;
			float bottom = pos.y + center.y - height / 2;
			if (bottom < 0) pos.y -= bottom;
			transform.position = pos;
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public Vector3 velocity;
		public Vector3 angularVelocity;

		/// <summary>
		/// Velocity changes at once by force divided by mass, times a fixed 0.02 step, unlike
		/// Unity, which applies the force during its next physics step.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force / mass * 0.02f; }

		public void AddTorque(Vector3 torque) { angularVelocity += torque / mass * 0.02f; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public static class LayerMask
	{
		public static int NameToLayer(string layerName) { return layerName == "Default" ? 0 : -1; }
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(origin, direction, out hitInfo, distance, ~0);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = Mathf.Infinity };
			Vector3 d = direction.normalized;
			foreach (Collider c in Engine.SceneObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
				.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled))
			{
				Vector3 min = c.transform.position + c.Center - c.Size / 2, max = min + c.Size;
				if (Inside(origin, min, max)) continue;
				float near = 0, far = distance;
				if (!Slab(origin.x, d.x, min.x, max.x, ref near, ref far) || !Slab(origin.y, d.y, min.y, max.y, ref near, ref far)
					|| !Slab(origin.z, d.z, min.z, max.z, ref near, ref far)) continue;
				if (near < hitInfo.distance) hitInfo = new RaycastHit { distance = near, point = origin + d * near, collider = c };
			}
			return hitInfo.collider != null;
		}

		private static bool Inside(Vector3 p, Vector3 min, Vector3 max)
		{
			return p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;
		}

		private static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
		{
			if (Mathf.Abs(d) < 1e-8f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
			if (t1 > near) near = t1;
			if (t2 < far) far = t2;
			return near <= far;
		}
	}
}
