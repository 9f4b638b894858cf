using UnityEngine;

namespace Utilities
{
	public static class WorldObjectHelpers
	{
		/// <summary>
		/// Takes an object of the definition from EntityObjectManager and places it, then wakes it and
		/// raises its OnInitialize and OnReuse. source is the object that asked for it (null for the
		/// game itself), its Creator.
		/// </summary>
		public static GameObject SpawnObject(GameObject source, string name, Rules.Object definition, Vector3 position, Quaternion rotation)
		{
			GameObject spawned = Singleton<EntityObjectManager>.Instance.Reuse(definition);
			spawned.name = name;
			spawned.transform.position = position;
			spawned.transform.rotation = rotation;
			spawned.GetComponent<ObjectDescription>().Creator = source;
			spawned.SetActive(true);
			EntityController entityController = spawned.GetComponent<EntityController>();
			entityController.OnEvent(entityController.OnInitialize, null);
			entityController.OnEvent(entityController.OnReuse, null);
			return spawned;
		}
	}
}
