/*
 * Holds one player's profile fields and loads their picture on demand. The first GetPicture call
 * starts a single download through UserPictureDownloader. Until it arrives, each UITexture passed
 * in shows the default avatar and is queued. getUserPictureCallback, reached from the downloader
 * or through the Picture setter, stores the texture, pushes it to every queued UITexture and
 * empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnlineUser
{
	public string username;
	
	protected bool hidden = false;
	public string socialID;
	private Texture pic = null;
	private eFriendType m_friendType = eFriendType.None;
	private string picURL;
	/// <summary>
	/// Set once a download has been requested, so later calls queue their texture instead of
	/// requesting again.
	/// </summary>
	private bool loadPending = false;
	private int m_campaignLevel = 0;
	public enum eFriendType
	{
		None = 0,
		SocialOnly = 1,
		GameOnly = 2,
		Both = 3,
	}
	
	public static OnlineUser Factory()
	{
		return new OnlineUser();
	}
	public OnlineUser()
	{}
	public eFriendType FriendType
	{
		get { return m_friendType; }
		set { m_friendType = value; }
	}

	public bool Hidden
	{
		get { return hidden; }
		set { hidden = value; }
	}

	public string PictureURL
	{
		get{ return picURL;}
		set { picURL = value;}
	}
	
	public Texture Picture
	{
		set { getUserPictureCallback(value); }
	}
	
	public int CampaignLevel
	{
		get { return m_campaignLevel; }
		set { m_campaignLevel = value; }
	}

	private List<UITexture> pendingLoadTextures = new List<UITexture>();
	
	/// <summary>
	/// Return a picture texture of the user.
	/// </summary>
	/// <param name="postLoadTexture">Since the image has to be downloaded, if it is the first-time request for the
	/// image, we can add a Texture to update when the image is populated.</param>
	public void GetPicture(UITexture postLoadTexture = null)
	{
		// Unity's object truth test is used, so a destroyed texture counts as absent and sends the
		// call down the download branches.
		if( pic )
		{
			if( postLoadTexture )
			{
				postLoadTexture.gameObject.SetActive( false );
				postLoadTexture.mainTexture = pic;
				postLoadTexture.gameObject.SetActive( true );
			}
		}
		else if(!loadPending)
		{
			Singleton<UserPictureDownloader>.Instance.DownloadOrLoadUserPicture(picURL, socialID,
				getUserPictureCallback);
			if( postLoadTexture ) pendingLoadTextures.Add(postLoadTexture);
			
			loadPending = true;
			
			if( postLoadTexture )
			{
				postLoadTexture.gameObject.SetActive( false );
				postLoadTexture.mainTexture = AssetManager.Instance.GetAsset( "avatar_default" ) as Texture;
				postLoadTexture.gameObject.SetActive( true );
			}
		}
		else
		{
			if( postLoadTexture ) pendingLoadTextures.Add(postLoadTexture);
			if( postLoadTexture )
			{
				postLoadTexture.gameObject.SetActive( false );
				postLoadTexture.mainTexture = AssetManager.Instance.GetAsset( "avatar_default" ) as Texture;
				postLoadTexture.gameObject.SetActive( true );
			}
		}
	}
	
	/// <summary>
	/// Queued UITextures destroyed in the meantime fail the truth test and are skipped; the queue
	/// is emptied either way.
	/// </summary>
	private void getUserPictureCallback(Texture picture)
	{
		pic = picture;
		foreach(UITexture playerTexture in pendingLoadTextures)
		{
			if( playerTexture )
			{
				playerTexture.gameObject.SetActive( false );
				playerTexture.mainTexture = picture;
				playerTexture.gameObject.SetActive( true );
			}
		}
		
		pendingLoadTextures.Clear();
	}
}
