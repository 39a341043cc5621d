// Stand-in for TextMesh Pro: TMP_Text, TextMeshProUGUI, TMP_InputField, TMP_TextUtilities.FindIntersectingLink (state only, no text mesh).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

        static readonly Regex Tag = new Regex(@"<(/?[a-zA-Z]+[^<>]*|#[0-9a-fA-F]{3,8})>");

        // The text as shown: rich-text tags removed.
        public string GetParsedText() => Tag.Replace(m_text, "");

        // Links of the text (<link="id">..</link>) with their ranges in the shown text, in order.
        internal List<(string id, int first, int last)> Links()
        {
            var links = new List<(string, int, int)>();
            int shown = 0, start = -1;
            string id = null;
            for (int i = 0; i < m_text.Length;)
            {
                Match m = m_text[i] == '<' ? Tag.Match(m_text, i) : null;
                if (m != null && m.Success && m.Index == i)
                {
                    string t = m.Groups[1].Value;
                    if (t.StartsWith("link", StringComparison.OrdinalIgnoreCase)) { start = shown; id = t.Substring(4).TrimStart('=').Trim('"', '\''); }
                    else if (t.Equals("/link", StringComparison.OrdinalIgnoreCase) && start >= 0) { links.Add((id, start, shown - 1)); start = -1; }
                    i += m.Length;
                    continue;
                }
                shown++;
                i++;
            }
            return links;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextUtilities
    {
        // The index of the link under a screen position, or -1. Without a text mesh the shown text is taken as one line
        // spread evenly over the text's rectangle.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text == null) return -1;
            var corners = new Vector3[4];
            text.rectTransform.GetWorldCorners(corners);
            Vector3 min = corners[0], max = corners[2];
            if (camera != null) { min = camera.WorldToScreenPoint(min); max = camera.WorldToScreenPoint(max); }
            if (position.x < min.x || position.x > max.x || position.y < min.y || position.y > max.y || max.x <= min.x) return -1;
            int length = text.GetParsedText().Length;
            if (length == 0) return -1;
            int index = Mathf.Min(length - 1, (int)((position.x - min.x) / (max.x - min.x) * length));
            var links = text.Links();
            for (int i = 0; i < links.Count; i++)
                if (index >= links[i].first && index <= links[i].last) return i;
            return -1;
        }
    }

    public class TMP_InputField : TextInputBase
    {
        public TMP_Text textComponent;
        protected override void ShowText(string shown) { if (textComponent != null) textComponent.text = shown; }
    }
}
