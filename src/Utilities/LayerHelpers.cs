using UnityEngine;

namespace Utilities
{
	public static class LayerHelpers
	{
		/// <summary>
		/// Sets the layer of the object and of its children down to depth levels below it.
		/// </summary>
		public static void SetLayersRecursively(GameObject obj, int layer, float depth)
		{
			obj.layer = layer;
			if (depth < 1f)
			{
				return;
			}
			for (int i = 0; i < obj.transform.childCount; i++)
			{
				SetLayersRecursively(obj.transform.GetChild(i).gameObject, layer, depth - 1f);
			}
		}
	}
}
