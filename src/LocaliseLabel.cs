/*
 * Fills the sibling UILabel with text from the localisation manager using locID, then appends
 * additionalEndSymbols and applies the chosen letter case. When locID is empty, DoLocaliseLabel
 * derives a key from the label's current text and registers that text as English if the key is
 * new. Start localises once, if asked to, and subscribes DoLocaliseLabel to manager updates;
 * OnDestroy unsubscribes. ExecuteInEditMode makes these run in the editor as well.
 */
using UnityEngine;
using System;
using TalviNia;

[ExecuteInEditMode]
public class LocaliseLabel : MonoBehaviour
{
	public enum TextCaseFormat { Normal, Upper, Lower };

    UILabel										parentLabel;
    public TextCaseFormat	    textFormat;
    public bool                     localiseOnStart = true;
    public string									  locID = string.Empty;
    public string                   additionalEndSymbols = string.Empty;
	
	// Use this for initialization
	void Start ()
    {
        if (!LocManager.Exists)
        {
            Debug.LogError("You are trying to localize something without the LocManager being initialized!");
            return;
        }
		if (parentLabel == null)
		{
			parentLabel = gameObject.GetComponent<UILabel>();
		}
        if (localiseOnStart)
        {
            DoLocaliseLabel();
        }

        // Subscribing happens even when localiseOnStart is false, so later manager updates still
        // relabel; an early return for a missing manager skips it.
        LocManager.Instance.RegisterOnUpdateDelegate(DoLocaliseLabel);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

    void OnDestroy()
    {
        if (LocManager.Exists)
        {
            LocManager.Instance.DeregisterOnUpdateDelegate(DoLocaliseLabel);
        }
    }

    public void DoLocaliseLabel(string locID)
    {
        // The ordinal check skips relabelling when the same key is set again.
        if (!this.locID.Equals(locID, StringComparison.Ordinal))
        {
            this.locID = locID;
            DoLocaliseLabel();
        }
    }

    public void DoLocaliseLabel()
    {
        if (!LocManager.Exists)
        {
            Debug.LogError("You are trying to localize something without the LocManager being initialized!");
            return;
        }
        if (parentLabel == null)
        {
            parentLabel = gameObject.GetComponent<UILabel>();
        }
        // Example: the text "Menu/Play" keeps that key and registers "Play" as English. The text
        // "Play" on object Btn under Panel under a UIRoot in scene Main builds
        // "Main/Panel/Btn/Play". The root's own name is not added. Text ending in a slash takes
        // the path branch.
        if(string.IsNullOrEmpty(locID))
        {
            locID = parentLabel.text;
            string enText = parentLabel.text;
            int lastSlash = parentLabel.text.LastIndexOf("/");
            if (lastSlash >= 0 && lastSlash+1 < parentLabel.text.Length)
            {
                int thisStart = lastSlash + 1;
                enText = parentLabel.text.Substring(thisStart, parentLabel.text.Length - thisStart);
            }
            else
            {
                locID = parentLabel.text;

                GameObject parent = gameObject;

                while (parent != null)
                {
                    locID = parent.name + "/" + locID;

                    if (parent.transform != null && parent.transform.parent != null)
                    {
                        parent = parent.transform.parent.gameObject;

                        if (parent.GetComponent<UIRoot>() != null)
                        {
                            // you reached the root, so you need to stop
                            parent = null;
                        }
                    }
                    else
                    {
                        // no parent, so you need to stop
                        parent = null;
                    }
                }

                locID = Application.loadedLevelName + "/" + locID;
            }

            if (!LocManager.Instance.IsRegistered(locID))
            {
                LocManager.Instance.RegisterEnglish(new LocString(locID, enText));
            }
        }

        if (locID != string.Empty)
        {
            string str = LocManager.Instance.GetLocString(locID);
            // If no string is found for the key, the key itself is shown.
            if (string.IsNullOrEmpty(str))
            {
                str = locID;
            }
            // The end symbols are added before FormatText, so their case changes too.
            parentLabel.text = str + additionalEndSymbols;
            FormatText();
        }
    }

// Set the text on the label to the desired case format
public void FormatText()
{
	// Can be called on its own. It changes the label's current text in place, and Normal leaves it
	// unchanged.
	if (parentLabel == null)
	{
		parentLabel = gameObject.GetComponent<UILabel>();
	}
	switch (textFormat)
	{
	case TextCaseFormat.Upper:
		parentLabel.text = parentLabel.text.ToUpper();
		break;
	case TextCaseFormat.Lower:
		parentLabel.text = parentLabel.text.ToLower();
		break;
	}
}
}
