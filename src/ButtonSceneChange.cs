/*
 * On click, asks the GameManager singleton to move to the scene named in SceneChangeTarget. It
 * passes false as the second argument. A disabled component ignores clicks.
 */
using UnityEngine;

public class ButtonSceneChange : MonoBehaviour
{
    public bool DestroyCurrentSceneOnLoad = true;
    public string SceneChangeTarget = "0. gameloader";

    public void Start()
    {
        UIEventListener.Get(base.gameObject).onClick += this.ButtonPress;
    }

    public void ButtonPress(GameObject go)
    {
        if (this.enabled)
        {
            if (this.DestroyCurrentSceneOnLoad)
            {
                Singleton<GameManager>.Instance.TransitionScene(this.SceneChangeTarget, false);
            }
            else
            {
                Singleton<GameManager>.Instance.TransitionScene(this.SceneChangeTarget, false);
            }
        }
    }
}
