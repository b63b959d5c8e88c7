// A small working replacement of TextMeshPro (the TMPro package), standing in for its UGUI text
// component as this project's callers use it: the text, how many characters show, and the list
// of visible characters that ForceMeshUpdate builds.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset { }

    public struct TMP_CharacterInfo
    {
        public char character;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    }

    public class TextMeshProUGUI : MonoBehaviour
    {
        string m_text = string.Empty;

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public int maxVisibleCharacters = 99999;

        /// <summary>As of the last ForceMeshUpdate.</summary>
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

        /// <summary>
        /// Lists the characters of text, spaces and line breaks included, leaving out rich-text
        /// tags: a '&lt;' that starts a tag such as &lt;b&gt;, &lt;/color&gt; or &lt;color=#fff&gt;
        /// runs to its '&gt;'. Any other '&lt;' is a character.
        /// </summary>
        public void ForceMeshUpdate()
        {
            var chars = new List<TMP_CharacterInfo>();
            for (int i = 0; i < m_text.Length; i++)
            {
                if (m_text[i] == '<')
                {
                    int end = m_text.IndexOf('>', i + 1);
                    if (end > i && Regex.IsMatch(m_text.Substring(i + 1, end - i - 1), @"^/?[A-Za-z#][^<]*$"))
                    {
                        i = end;
                        continue;
                    }
                }
                chars.Add(new TMP_CharacterInfo { character = m_text[i] });
            }
            textInfo.characterCount = chars.Count;
            textInfo.characterInfo = chars.ToArray();
        }
    }
}
