// Stand-in for TextMesh Pro (Unity package): a text graphic and an input field that keep their text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField]
        private string _text = string.Empty;

        public string text
        {
            get => _text;
            set => _text = value;
        }
    }

    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            IntegerNumber,
        }

        public string text = string.Empty;
        public ContentType contentType;
    }
}
