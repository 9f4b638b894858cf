/*
 * Switches UI windows on click. Every object gathered for hiding is deactivated and every object
 * gathered for showing is activated. Start builds the two working lists once, from scene names and
 * from direct references. Names that are not found and null references are dropped. Later clicks
 * only walk those cached lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonSetWindowsVisibility : MonoBehaviour
{
    private List<GameObject> go_Hidden;
    private List<GameObject> go_Visible;
    public List<string> HiddenWindows;
    public List<GameObject> HiddenWindowsObjs;
    public List<string> VisibleWindows;
    public List<GameObject> VisibleWindowsObjs;

    public void Start()
    {
        this.go_Hidden = new List<GameObject>();
        this.go_Visible = new List<GameObject>();
        if ((this.HiddenWindows != null) && (this.HiddenWindows.Count > 0))
        {
            foreach (string str in this.HiddenWindows)
            {
                // GameObject.Find only returns active objects, so a window listed by name must be
                // active when Start runs or it is silently skipped.
                GameObject item = GameObject.Find(str);
                if (item != null)
                {
                    this.go_Hidden.Add(item);
                }
            }
        }
        if ((this.VisibleWindows != null) && (this.VisibleWindows.Count > 0))
        {
            foreach (string str2 in this.VisibleWindows)
            {
                GameObject obj3 = GameObject.Find(str2);
                if (obj3 != null)
                {
                    this.go_Visible.Add(obj3);
                }
            }
        }
        if ((this.HiddenWindowsObjs != null) && (this.HiddenWindowsObjs.Count > 0))
        {
            foreach (GameObject obj4 in this.HiddenWindowsObjs)
            {
                if (obj4 != null)
                {
                    this.go_Hidden.Add(obj4);
                }
            }
        }
        if ((this.VisibleWindowsObjs != null) && (this.VisibleWindowsObjs.Count > 0))
        {
            foreach (GameObject obj5 in this.VisibleWindowsObjs)
            {
                if (obj5 != null)
                {
                    this.go_Visible.Add(obj5);
                }
            }
        }
        UIEventListener.Get(base.gameObject).onClick += this.ButtonPress;
    }

    /// <summary>
    /// Hiding runs before showing. An object that appears in both lists therefore ends up visible.
    /// </summary>
    public void ButtonPress(GameObject go)
    {
        if ((this.go_Hidden != null) && (this.go_Hidden.Count > 0))
        {
            foreach (GameObject obj2 in this.go_Hidden)
            {
                if (obj2 != null)
                {
                    NGUITools.SetActive(obj2, false);
                }
            }
        }
        // NGUITools.SetActive is used instead of a plain SetActive call.
        if ((this.go_Visible != null) && (this.go_Visible.Count > 0))
        {
            foreach (GameObject obj3 in this.go_Visible)
            {
                if (obj3 != null)
                {
                    NGUITools.SetActive(obj3, true);
                }
            }
        }
    }
}
