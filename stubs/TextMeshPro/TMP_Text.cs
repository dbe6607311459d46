// Stand-in for TextMeshPro (TMPro: TMP_Text, TextMeshProUGUI, TMP_TextInfo, TMP_LinkInfo,
// TMP_TextUtilities): text, colour and the text's links kept; nothing is laid out, so no point falls on a link.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;

        public string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }

        /// <summary>The links (&lt;link="id"&gt;) of the current text.</summary>
        public TMP_TextInfo textInfo => new TMP_TextInfo(m_text);
    }

    public class TextMeshProUGUI : TMP_Text { }


    public class TMP_TextInfo
    {
        /// <summary>
        /// Holds exactly the links; in TextMeshPro the array can run past linkCount.
        /// </summary>
        public readonly TMP_LinkInfo[] linkInfo;

        internal TMP_TextInfo(string text)
        {
            linkInfo = Regex.Matches(text, "<link=\"?([^\">]*)\"?>").Select(m => new TMP_LinkInfo(m.Groups[1].Value)).ToArray();
        }
    }

    public struct TMP_LinkInfo
    {
        private readonly string _id;

        internal TMP_LinkInfo(string id) { _id = id; }

        public string GetLinkID() => _id;
    }

    public static class TMP_TextUtilities
    {
        /// <summary>The index of the link under the position; nothing is laid out here, so always -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => -1;
    }
}
