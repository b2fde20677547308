/*
 * Resolves a text either literally or by key. Without a holder, Text is returned as is. With a
 * holder, Text is a key looked up in it, and an empty key or a missing entry gives an empty
 * string, the missing entry also logging a warning.
 */
using System;


using UnityEngine;

[Serializable]
public class TextReference
{
    public TextHolder HolderReference;
    public string Text = string.Empty;

    public string GetText()
    {
        string result = string.Empty;
        if(null == HolderReference)
        {
            result = Text;
        }
        else
        {
            if(!string.IsNullOrEmpty(Text))
            {
                result = HolderReference.GetText(Text);
                if (result == null)
                    Debug.LogWarning(Logs.Fmt("No text [{0}] within holder [{1}]", Text, HolderReference));
            }
        }
        return result != null ? result : string.Empty;
    }
}
