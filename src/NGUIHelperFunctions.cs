/*
 * Stateless helpers that set NGUI sprites and labels. They are shared by NGUIHelper and other
 * callers. A null sprite is ignored quietly. A null label is reported with a logged error.
 */
using System;
using TalviNia;
using UnityEngine;

public static class NGUIHelperFunctions
{
    public static void SetImage(UISprite slicedSprite, string spriteName)
    {
        // An empty or null sprite name hides the sprite instead of setting a name. A later
        // non-empty name shows it again.
        if (string.IsNullOrEmpty(spriteName))
        {
            if (slicedSprite != null)
            {
                slicedSprite.enabled = false;
            }
        }
        else if (slicedSprite != null)
        {
            slicedSprite.enabled = true;
            slicedSprite.spriteName = spriteName;
        }
    }

    public static void SetLabelLocID(UILabel label, string locID, NGUIHelper.TextCaseFormat format = NGUIHelper.TextCaseFormat.Normal, string additionalSymbols = "")
    {
        if (string.IsNullOrEmpty(locID))
        {
            Debug.LogError("<!> Trying to set a label with an empty locID");
        }
        else if (label != null)
        {
            string locString = LocManager.Instance.GetLocString(locID);
            switch (format)
            {
                case NGUIHelper.TextCaseFormat.Lower:
                    locString = locString.ToLower();
                    break;

                case NGUIHelper.TextCaseFormat.Upper:
                    locString = locString.ToUpper();
                    break;
            }
            // The case change applies only to the localized text. additionalSymbols is appended
            // afterwards unchanged. For example, a localized "Play" with Upper and "!" becomes
            // "PLAY!".
            label.text = locString + additionalSymbols;
        }
        else
        {
            Debug.LogError("<!> Label is null");
        }
    }

    public static void SetLabelText(UILabel label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
        else
        {
            Debug.LogError("<!> Label is null");
        }
    }
}
