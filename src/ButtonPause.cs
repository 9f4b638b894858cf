/*
 * Pauses or resumes the game on click by setting Time.timeScale. With DoPause set, it freezes time
 * at 0. Otherwise it restores 1 only when time is frozen, so any other speed is left unchanged.
 */
using UnityEngine;

public class ButtonPause : MonoBehaviour
{
    public bool DoPause;

    private void Start()
    {
        UIEventListener.Get(base.gameObject).onClick += this.ButtonPress;
    }

    private void Update()
    {
    }

    public void ButtonPress(GameObject go)
    {
        if (this.DoPause)
        {
            if (Time.timeScale != 0f)
            {
                Time.timeScale = 0f;
            }
        }
        else if (Time.timeScale == 0f)
        {
            Time.timeScale = 1f;
        }
    }
}
