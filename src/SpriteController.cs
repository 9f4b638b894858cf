/*
 * Shows one named child object at a time by setting each entry's active state, chosen by ID, by
 * index or at random.
 */
using UnityEngine;

public class SpriteController : MonoBehaviour {

	[System.Serializable]
	public class SpriteEntry {
		public string spriteID;
		public GameObject spriteObject;
	}

	public SpriteEntry[] spriteEntries = new SpriteEntry[0];

	public void SetSprite(string spriteID) {
		for (int spriteIdx = 0, spriteMax = spriteEntries.Length; spriteIdx < spriteMax; spriteIdx++) {
			// Ordinal, case-sensitive match: every entry with an equal ID is shown, and when
			// nothing matches, all entries are hidden.
			if (spriteEntries[spriteIdx].spriteID.Equals(spriteID, System.StringComparison.Ordinal)) {
				spriteEntries[spriteIdx].spriteObject.SetActive(true);
			} else {
				spriteEntries[spriteIdx].spriteObject.SetActive(false);
			}
		}
	}

	public void SetSprite(int index) {
		for (int spriteIdx = 0, spriteMax = spriteEntries.Length; spriteIdx < spriteMax; spriteIdx++) {
			spriteEntries[spriteIdx].spriteObject.SetActive(false);
		}

		if (index >= 0 && index < spriteEntries.Length) {
			spriteEntries[index].spriteObject.SetActive(true);
		}
	}

	public void SetRandomSprite(System.Random random) {
		// Next(n) returns 0 to n-1. With no entries it returns 0, which fails SetSprite's range
		// check, so nothing is shown.
		SetSprite(random.Next(spriteEntries.Length));
	}

	public int GetSpriteCount() {
		return spriteEntries.Length;
	}

	public void HideAllSprites() {
		foreach (SpriteController.SpriteEntry spriteEntry in spriteEntries) {
			spriteEntry.spriteObject.SetActive( false );
		}
	}	
}
