// Stand-in for TextMesh Pro (TMPro): TextMeshProUGUI, TMP_InputField, TMP_Dropdown and
// TMP_ColorGradient, with the state that the game reads and the events that typing or a pick fires.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_ColorGradient : Object
    {
    }

    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
        public TMP_ColorGradient colorGradientPreset { get; set; }
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return _text; }
            set
            {
                if (_text == value) return;
                _text = value ?? "";
                onValueChanged.Invoke(_text);
            }
        }
    }

    public class TMP_Dropdown : DropdownBase<TMP_Dropdown.OptionData>
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        protected override OptionData Option(string text) => new OptionData(text);
    }
}
