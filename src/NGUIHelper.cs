/*
 * Base class for HUD scripts that reach UI elements by object name. Start indexes every object
 * tagged "Hud". The protected setters look elements up in that index and pass them to
 * NGUIHelperFunctions, logging an error for a missing name. Subclasses that override Start must
 * call it before using the index.
 */
using System.Collections.Generic;
using UnityEngine;

public class NGUIHelper : MonoBehaviour
{
    protected Dictionary<string, GameObject> m_UIElements = new Dictionary<string, GameObject>();

    /// <summary>
    /// Returns null and logs an error when the name is unknown.
    /// </summary>
    protected GameObject GetElement(string elementId)
    {
        GameObject obj2 = null;
        if (this.m_UIElements.ContainsKey(elementId))
        {
            obj2 = this.m_UIElements[elementId];
        }
        else
        {
            Debug.LogError(("<!> " + elementId) + " doesn't exist in the UIElements dictionary");
        }
        return obj2;
    }

    private void ErrorMissingUIElement(string elementName)
    {
        Debug.LogError("<!> Could not find UI element : " + elementName);
    }

    public virtual void Start()
    {
        // FindGameObjectsWithTag returns only active objects, so HUD elements that are inactive
        // when Start runs cannot be looked up later.
        GameObject[] objArray = GameObject.FindGameObjectsWithTag("Hud");
        for (int i = 0; i < objArray.Length; i++)
        {
            GameObject obj2 = objArray[i];
            // Names must be unique. When two HUD objects share a name, the first one found is kept
            // and the later one is only reported.
            if (this.m_UIElements.ContainsKey(obj2.name))
            {
                Debug.LogError(("<!> " + obj2.name) + " already exists in the UIElements dictionary");
            }
            else
            {
                this.m_UIElements.Add(obj2.name, obj2);
            }
        }
    }

    protected void SetImage(string elementID, string spriteName)
    {
        GameObject obj2 = null;
        this.m_UIElements.TryGetValue(elementID, out obj2);
        if (obj2 != null)
        {
            // The element needs a UISlicedSprite component. If it is absent, the helper receives
            // null and does nothing.
            NGUIHelperFunctions.SetImage(obj2.GetComponent<UISlicedSprite>(), spriteName);
        }
        else
        {
            this.ErrorMissingUIElement(elementID);
        }
    }

    protected void SetText(string elementID, string text)
    {
        GameObject obj2 = null;
        this.m_UIElements.TryGetValue(elementID, out obj2);
        if (obj2 != null)
        {
            NGUIHelperFunctions.SetLabelText(obj2.GetComponent<UILabel>(), text);
        }
        else
        {
            this.ErrorMissingUIElement(elementID);
        }
    }

    /// <summary>
    /// A format of 0 is TextCaseFormat.Normal, which leaves the case unchanged.
    /// </summary>
    protected void SetTextLocID(string elementID, string locID, TextCaseFormat format = 0, string additionalSymbols = "")
    {
        if (string.IsNullOrEmpty(locID))
        {
            Debug.LogError("<!> Trying to set a label with an empty locID");
        }
        else
        {
            GameObject obj2 = null;
            this.m_UIElements.TryGetValue(elementID, out obj2);
            if (obj2 != null)
            {
                NGUIHelperFunctions.SetLabelLocID(obj2.GetComponent<UILabel>(), locID, format, additionalSymbols);
            }
            else
            {
                this.ErrorMissingUIElement(elementID);
            }
        }
    }

    public enum TextCaseFormat
    {
        Normal,
        Upper,
        Lower
    }
}
