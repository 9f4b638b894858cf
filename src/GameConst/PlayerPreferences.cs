/*
 * Preference keys with their integer settings; ON is 0 and OFF is 1, so a stored zero means on.
 */
using UnityEngine;

namespace GameConst
{
	public static class PlayerPreferences
	{
		public const string MUSIC	= "Music";
		public const string SFX 	= "Sfx";
		public const string LANGUAGE = "Language";
		public const string QUALITY	= "Quality";
		public const string LOGOUT	= "Logout";
		public const int ON 		= 0;
		public const int OFF		= 1;
		public const int QUALITY_FASTEST = 0;
		public const int QUALITY_BEAUTIFUL = 4;
	}
}
