// Stand-in for TextMesh Pro (TMPro): text components that keep their text and the links in it, with
// a plain one-line layout for the link hit test. It draws nothing.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        internal string id;
        internal int firstCharacterIndex, characterCount;
        public string GetLinkID() { return id; }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public class TMP_Text : MaskableGraphic
    {
        static readonly Regex tag = new Regex("<(/?)([^>=]*)(?:=\"?([^\">]*)\"?)?>");
        string content = "";
        public TMP_TextInfo textInfo = new TMP_TextInfo();

        /// <summary>Setting the text finds its link tags; other rich-text tags are not visible characters.</summary>
        public string text
        {
            get { return content; }
            set
            {
                content = value ?? "";
                var links = new List<TMP_LinkInfo>();
                int visible = 0, last = 0;
                foreach (Match m in tag.Matches(content))
                {
                    visible += m.Index - last;
                    last = m.Index + m.Length;
                    if (m.Groups[2].Value != "link") continue;
                    if (m.Groups[1].Value == "") links.Add(new TMP_LinkInfo { id = m.Groups[3].Value, firstCharacterIndex = visible });
                    else if (links.Count > 0) { TMP_LinkInfo l = links[links.Count - 1]; l.characterCount = visible - l.firstCharacterIndex; links[links.Count - 1] = l; }
                }
                textInfo = new TMP_TextInfo { linkInfo = links.ToArray() };
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>One line, the k-th visible character spanning x from k to k+1 right of the text's position.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            int k = (int)System.Math.Floor(position.x - text.transform.position.x);
            TMP_LinkInfo[] links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
                if (k >= links[i].firstCharacterIndex && k < links[i].firstCharacterIndex + links[i].characterCount) return i;
            return -1;
        }
    }

    public class TMP_InputField : Selectable
    {
        public string text = "";
        public Graphic placeholder;
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public int value;

        public void ClearOptions() { options.Clear(); }
    }
}
