// Stands in for the Tapstream Unity plugin: Create starts nothing; nothing leaves the machine.
using UnityEngine;

namespace DifferShopSolutions.UnityPlugins
{
	public class Tapstream
	{
		public class Config
		{
		}

		public static void Create(string accountName, string developerSecret, Config config)
		{
			Debug.Log("Tapstream: created for " + accountName);
		}
	}
}
