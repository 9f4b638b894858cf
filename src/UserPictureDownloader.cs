using UnityEngine;

/// <summary>
/// Gives OnlineUser its picture. Pictures are not fetched from outside the game, so the callback
/// gets null at once and the default avatar stays.
/// </summary>
public class UserPictureDownloader : Singleton<UserPictureDownloader>
{
	public void DownloadOrLoadUserPicture(string url, string socialID, System.Action<Texture> callback)
	{
		callback(null);
	}
}
