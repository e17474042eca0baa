// Stand-in for UnityEngine.UI: Graphic, Image, Text, Selectable, Button, Toggle and Dropdown, with
// the state that the game reads and the events that a click, a toggle or a pick fires.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>What UI.Dropdown and TMPro's TMP_Dropdown share: the options, the picked value and its event.</summary>
    public abstract class DropdownBase<TOption> : Selectable
    {
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int _value;

        public List<TOption> options { get; set; } = new List<TOption>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return _value; }
            set
            {
                // The value is not clamped to the option range here, unlike Unity's dropdown,
                // which clamps it to the options.
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions() => options.Clear();

        public void AddOptions(List<string> texts) => texts.ForEach(t => options.Add(Option(t)));

        protected abstract TOption Option(string text);
    }

    public class Dropdown : DropdownBase<Dropdown.OptionData>
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        /// <summary>
        /// The body is empty in this stub; Unity's Dropdown redraws its caption from the current
        /// option here.
        /// </summary>
        public void RefreshShownValue()
        {
        }

        protected override OptionData Option(string text) => new OptionData(text);
    }
}
