// Stands in for Unity's UnityEngine (Unity 4 API): physics. No simulation: rays hit only the flat ground
// plane y = 0 (layer "Ground"), a CharacterController moves by what it is given, triggers never fire.
namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			if ((layerMask & (1 << LayerMask.NameToLayer("Ground"))) == 0 || direction.y == 0f)
			{
				return false;
			}
			Vector3 dir = direction.normalized;
			float t = -origin.y / dir.y;
			if (t < 0f || t > distance)
			{
				return false;
			}
			hitInfo.point = origin + dir * t;
			hitInfo.normal = Vector3.up;
			hitInfo.distance = t;
			return true;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(origin, direction, out hitInfo, distance, -1);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
	}

	public struct LayerMask
	{
		/// <summary>
		/// A fixed table of layer names by index, in place of the project's layer settings that
		/// Unity reads. Any name not in it gives -1, as Unity does for an unknown layer.
		/// </summary>
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "Character", "EasyTouch", "Ground" };

		public int value;

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_names, layerName);
		}

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.value = intVal; return m; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			// This always reports None, even where Unity would report Below or Sides after a
			// collision.
			return CollisionFlags.None;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyInterpolation interpolation;
	}

	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
		Extrapolate = 2,
	}

	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4,
	}
}
