using UnityEngine;

namespace Utilities
{
	public static class WorldObjectHelpers
	{
		/// <summary>
		/// Takes an object of the definition from EntityObjectManager and places it. source is the
		/// object that asked for it (null for the game itself).
		/// </summary>
		public static GameObject SpawnObject(GameObject source, string name, Rules.Object definition, Vector3 position, Quaternion rotation)
		{
			GameObject spawned = Singleton<EntityObjectManager>.Instance.Reuse(definition);
			spawned.name = name;
			spawned.transform.position = position;
			spawned.transform.rotation = rotation;
			return spawned;
		}
	}
}
