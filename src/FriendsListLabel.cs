/*
 * Rebuilds a label listing the online manager's friends on every frame.
 */
using UnityEngine;

public class FriendsListLabel : MonoBehaviour
{
    private UILabel label;

    private void Start()
    {
        this.label = base.gameObject.GetComponent<UILabel>();
    }

    private void Update()
    {
        if (this.label != null)
        {
            // For example, friends "ana" and "bo" give "Friends\nana\nbo\n".
            string text = "Friends\n";
            foreach (OnlineUser user in Singleton<OnlineManager>.Instance.Friends.Values)
            {
                text = text + user.username + "\n";
            }
            this.label.text = text;
        }
    }
}
