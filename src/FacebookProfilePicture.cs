/*
 * Coroutine Start that, only when a social network is connected and a UITexture is present, asks
 * the online user to fill that texture with their profile picture.
 */
using System.Collections;
using UnityEngine;

public class FacebookProfilePicture : MonoBehaviour
{
    private IEnumerator Start()
    {
        if (Singleton<OnlineManager>.Instance.SocialNetworkConnected())
        {
            UITexture tex = base.gameObject.GetComponent<UITexture>();
            if (tex != null)
            {
                Singleton<OnlineManager>.Instance.User.GetPicture(tex);
                yield return true;
            }
        }
        yield return true;
    }
}
