/*
 * Parses a TextAsset into named text blocks, stored by name, with each block's header options
 * stored in a second dictionary. Lines starting with '#' are skipped. A line starting with
 * "%%text" closes the current block and opens a new one whose semicolon-separated key=value
 * options set its name and whether lines are packed. Other lines are appended to the current
 * block. Refresh runs on Awake and reparses everything, and the static helpers read from a given
 * object or from the only TextHolder in the scene.
 */
using System.Collections.Generic;

using UnityEngine;


[ComponentDescription(Name = "Text Holder Component")]
public class TextHolder : ComponentBase
{
    public TextAsset Text;
    #region Interface Methods
    static public string GetText(GameObject obj, string textName)
    {
        if (obj == null)
            return string.Empty;
        TextHolder textHolder = obj.GetComponent<TextHolder>();

        // A missing component logs a warning and gives an empty string. A missing key gives the
        // null from the instance GetText.
        if (textHolder == null)
            Debug.LogWarning(Logs.Fmt("Attempt to get named text '{0}', but TextHolder component not found", textName));

        return textHolder != null ? textHolder.GetText(textName) : string.Empty;
    }

    static public string GetTextGlobal(string textName)
    {
        string result = string.Empty;
        TextHolder[] textHolderArray = FindObjectsOfType(typeof(TextHolder)) as TextHolder[];
        // Zero holders or more than one both give an empty string with a warning.
        if (0 == textHolderArray.Length)
        {
            Debug.LogWarning("There is no 'TextHolder' objects in current scene.");
        }
        else if (1 < textHolderArray.Length)
        {
            Debug.LogWarning("There is more than one 'TextHolder' objects in current scene.");
        }
        else
        {
            TextHolder textHolder = textHolderArray[0];
            result = TextHolder.GetText(textHolder.gameObject, textName);
        }
        return result;
    }

    private void Awake()
    {
        Refresh();
    }

    public void Refresh()
    {
        if (Text != null)
        {
            string txt = Text.text;
            // A leading character whose low byte is 0xFF is dropped before parsing.
            if (txt.Length > 0 && (byte)txt[0] == 0xFF)
            {
                txt = txt.Substring(1);
            }

            ParseText(txt);
        }
    }

    public string[] GetAllTextKeys()
    {
        string[] keys = new string[m_text.Count];
        int      index = 0;

        foreach(string k in m_text.Keys)
            keys[index ++] = k;

        return keys;
    }

    public string GetText(string p_text_name)
    {
        string resultString = string.Empty;

        // An unknown name gives null rather than an empty string, and TextReference relies on this
        // to warn.
        if(!m_text.TryGetValue(p_text_name, out resultString))
        {
            resultString = null;
        }

        return resultString;
    }

    public bool HasText(string textName)
    {
        return m_text != null && m_text.ContainsKey(textName);
    }

    public Dictionary<string, string> GetTextOptions(string p_text_name)
    {
        Dictionary<string, string> result = null;

        if(!m_textOptions.TryGetValue(p_text_name, out result))
        {
            result = null;
        }

        return result;
    }
    #endregion

    #region Aux Methods
    private bool ParseText(string text)
    {
        int           textOffset = 0;
        string        currentLine = string.Empty;
        const string  c_command_text = "%%text";

        char[] trimChars = new char[]{'\n','\r'};
        m_currentLineName = string.Empty;

        m_text.Clear();
        m_textOptions.Clear();
        // Each line keeps its '\n', so a blank line is "\n" and does not end the loop. Only
        // reaching the end of the text returns an empty string.
        while((currentLine = NextLine(text, ref textOffset)) != string.Empty)
        {
            if('#' == currentLine[0])// comment
            {
                continue;
            }

            // A header must be longer than "%%text". A bare "%%text" on the last line with no
            // newline is therefore treated as ordinary text.
            if(currentLine.Length > c_command_text.Length && currentLine.Substring(0, c_command_text.Length) == c_command_text)
            {
                // Text before the first header, or under a header without a name, is discarded
                // when the next header arrives. Only the final block is stored even with an empty
                // name.
                if(m_currentLineName != string.Empty)
                {
                    m_currentLineValue = m_currentLineValue.TrimEnd(trimChars);
                    // For a duplicate name the first block is kept and the error is logged.
                    if (!m_text.ContainsKey(m_currentLineName))
                        m_text.Add(m_currentLineName, m_currentLineValue);
                    else
                        Debug.LogError(Logs.Fmt("Text key duplication [{0}]", m_currentLineName));
                }
                m_currentLineValue = string.Empty;

                string textOpt = currentLine.Substring(c_command_text.Length, currentLine.Length - c_command_text.Length).TrimEnd(trimChars);

                textOpt = textOpt.TrimStart(' ');
                ParseTextOpt(textOpt);

                // Options are stored per name, and a duplicate name keeps the first header's
                // options.
                if (!m_textOptions.ContainsKey(m_currentLineName))
                    m_textOptions.Add(m_currentLineName, m_currentOptions);
            }
            else
            {
                // With packline each line loses its line break and gains a space, so "a\nb\n"
                // becomes "a b ". The trailing space survives, because only '\r' and '\n' are
                // trimmed.
                string lineValueAdd = m_currentPackLine ? string.Format("{0} ", (currentLine.TrimEnd(new char[]{'\r', '\n' }))) : currentLine;
                m_currentLineValue  += lineValueAdd;
            }
        }

        if (!m_text.ContainsKey(m_currentLineName))
            m_text.Add(m_currentLineName, m_currentLineValue.TrimEnd(new char[]{'\r', '\n' }));
        else
            Debug.LogError(Logs.Fmt("Text key duplication [{0}]", m_currentLineName));
        return true;
    }

    private static string NextLine(string text, ref int offset)
    {
        // Returns the line including its '\n'. A last line without a newline is returned whole,
        // and afterwards an empty string is returned.
        int     position = text.IndexOf('\n', offset);
        string  result = string.Empty;

        if(-1 == position)
        {
            result = text.Substring(offset, text.Length - offset);
            offset = text.Length;
        }
        else
        {
            int size = position - offset;
            result = text.Substring(offset, size + 1);
            offset = position + 1;
        }

        return result;
    }

    private void ParseTextOpt(string opt)
    {
        m_currentPackLine = false;
        m_currentLineName = string.Empty;
        m_currentOptions = new Dictionary<string, string>();

        // For example, "name=intro; packline=true" gives options name→intro and packline→true.
        // Parts without exactly one '=' are ignored.
        string[] parts = opt.Split(';');
        int partsCount = parts.Length;
        for(int i = 0; i < partsCount; ++i)
        {
            string currentPart = parts[i];
            if(string.IsNullOrEmpty(currentPart))
            {
                continue;
            }

            string[] keyValue = currentPart.Split('=');
            if(keyValue.Length == 2)
            {
                string key = keyValue[0].TrimEnd(new char[]{'\n', '\r', ' '}).TrimStart(' ');
                string val = keyValue[1].TrimEnd(new char[]{'\n', '\r', ' '}).TrimStart(' ');
                // Repeating a key within one header makes Add throw ArgumentException.
                m_currentOptions.Add(key, val);

                switch(key)
                {
                case "name":    m_currentLineName = val;              break;
                // Only the exact value "true" turns packing on.
                case "packline":m_currentPackLine = (val == "true");  break;
                }
            }
        }
    }
    #endregion

    #region Members

    private Dictionary<string, string> m_text        = new Dictionary<string, string>();
    private Dictionary<string, Dictionary<string, string>> m_textOptions = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// This parse state is shared between ParseText and ParseTextOpt, and each header resets it.
    /// </summary>
    private string m_currentLineName    = string.Empty;
    private string m_currentLineValue   = string.Empty;
    private bool   m_currentPackLine = false;
    private Dictionary<string, string> m_currentOptions;

    #endregion
}
