/*
 * Serializable record of a category's name, icon and two string IDs.
 */
using UnityEngine;

[System.Serializable]
public class CategoryInfoHelper
{
	public string CategoryName;
	public string CategoryLocID;
	public Texture CategoryIcon;
	public string CategoryDescriptionID;
}
