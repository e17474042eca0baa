/*
 * Creates scene objects with components attached and renders the active scene as indented text.
 * Object, Add and the control builders each create one GameObject, parent it and return the new
 * component. Button also creates a Label text child, which Localized and Label later read. Show
 * walks each root object depth first and prints at most one line per active object, chosen by the
 * first component kind it recognizes. Active collects components of one type from the same walk.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the objects of a scene or prefab as the Unity editor would, and prints what the active
    /// scene shows.
    /// </summary>
    public static class Ui
    {
        public static GameObject Object(string name, Transform parent, bool active = true, string tag = "Untagged")
        {
            var go = new GameObject(name) { tag = tag };
            // A null parent leaves the object as a root, and Show and Active start their walks
            // from the roots.
            go.transform.SetParent(parent);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(string name, Transform parent, bool active = true) where T : Component, new()
        {
            return Object(name, parent, active).AddComponent<T>();
        }

        public static TextMeshProUGUI Text(string name, Transform parent, string text = "", bool active = true)
        {
            var label = Add<TextMeshProUGUI>(name, parent, active);
            label.text = text;
            return label;
        }

        /// <summary>A text that I2's Localize component fills with the term's translation.</summary>
        public static TextMeshProUGUI Localized(string name, Transform parent, string term, bool active = true)
        {
            var label = Text(name, parent, "", active);
            // The label's text stays empty here; only the Localize term is set.
            label.gameObject.AddComponent<I2.Loc.Localize>().Term = term;
            return label;
        }

        /// <summary>Lets I2's Localize component fill the button's label with the term's translation.</summary>
        public static Button Localized(this Button button, string term)
        {
            // GetChild(0) is the Label child that Button creates before any other child, so this
            // holds for buttons built by Button or for any button whose label is its first child.
            button.transform.GetChild(0).gameObject.AddComponent<I2.Loc.Localize>().Term = term;
            return button;
        }

        public static Image Image(string name, Transform parent, bool active = true)
        {
            return Add<Image>(name, parent, active);
        }

        /// <summary>A button with a label child; the actions are its inspector-wired onClick targets.</summary>
        public static Button Button(string name, Transform parent, string label, params UnityAction[] onClick)
        {
            var button = Add<Button>(name, parent);
            Text("Label", button.transform, label);
            // With no actions passed, the params array is empty and no listener is added.
            foreach (var action in onClick) button.onClick.AddListener(action);
            return button;
        }

        public static Toggle Toggle(string name, Transform parent, bool isOn = false)
        {
            var toggle = Add<Toggle>(name, parent);
            toggle.isOn = isOn;
            return toggle;
        }

        public static TMP_InputField Input(string name, Transform parent)
        {
            return Add<TMP_InputField>(name, parent);
        }

        public static IEnumerable<T> Active<T>() where T : Component
        {
            // Tree yields each root and all its descendants. activeInHierarchy already excludes
            // the children of inactive objects, but unlike Show this ignores zero scale, and
            // GetComponent returns only the first T on each object.
            return Roots().SelectMany(Tree).Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null);
        }

        /// <summary>Every active object that shows a text, button, toggle, input field, dropdown or image.</summary>
        public static string Show()
        {
            var output = new StringBuilder();
            // The first line names the active scene; each root then prints at depth 0, and each
            // level below it is indented two more spaces.
            output.AppendLine("scene " + Engine.ActiveScene);
            foreach (var root in Roots()) Show(root, 0, output);
            return output.ToString();
        }

        private static void Show(GameObject go, int depth, StringBuilder output)
        {
            // An inactive object, or one scaled down to nothing, shows nothing.
            if (!go.activeInHierarchy || go.transform.localScale.x == 0f) return;
            var indent = new string(' ', depth * 2);
            // Button, Toggle, the input fields and the dropdowns derive from Selectable, so a text
            // directly under one of them is its label. The control's own line quotes that text,
            // and the separate text line is skipped: StartButton prints as [button] StartButton ""
            // with no Label line.
            var labelOfControl = go.transform.parent != null && go.transform.parent.gameObject.GetComponent<Selectable>() != null;
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            var input = go.GetComponent<TMP_InputField>();
            var dropdown = go.GetComponent<Dropdown>();
            var tmpDropdown = go.GetComponent<TMP_Dropdown>();
            var tmp = go.GetComponent<TextMeshProUGUI>();
            var text = go.GetComponent<Text>();
            var image = go.GetComponent<Image>();
            // The first matching branch wins, so an object with both a Button and an Image prints
            // only as a button. A dropdown value past the end of its options prints with no quoted
            // text; for example, value 0 with an empty list prints [dropdown] Name 0. An image
            // fill of 0.5 prints as fill 0.50.
            if (button != null)
                output.AppendLine(indent + "[button] " + go.name + " \"" + Label(go) + "\"" + (button.interactable ? "" : " (disabled)"));
            else if (toggle != null)
                output.AppendLine(indent + "[toggle] " + go.name + " " + (toggle.isOn ? "on" : "off") + Quoted(Label(go)) + (toggle.interactable ? "" : " (disabled)"));
            else if (input != null)
                output.AppendLine(indent + "[input] " + go.name + " \"" + input.text + "\"");
            else if (dropdown != null)
                output.AppendLine(indent + "[dropdown] " + go.name + " " + dropdown.value + Quoted(dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : ""));
            else if (tmpDropdown != null)
                output.AppendLine(indent + "[dropdown] " + go.name + " " + tmpDropdown.value + Quoted(tmpDropdown.value < tmpDropdown.options.Count ? tmpDropdown.options[tmpDropdown.value].text : ""));
            else if ((tmp != null || text != null) && !labelOfControl)
                output.AppendLine(indent + go.name + ": \"" + (tmp != null ? tmp.text : text.text) + "\"");
            else if (go.GetComponent<MeshRenderer>() is MeshRenderer mesh && mesh.material.mainTexture != null)
                output.AppendLine(indent + "[image] " + go.name + " " + mesh.material.mainTexture.name);
            else if (image != null)
                output.AppendLine(indent + "[image] " + go.name + (image.sprite != null ? " " + image.sprite.name : "") + (image.fillAmount < 1f ? " fill " + image.fillAmount.ToString("0.00") : ""));
            // Children are walked even when this object printed no line, so a plain container adds
            // a level of indent without a line of its own.
            foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, output);
        }

        private static string Label(GameObject go)
        {
            // GetComponentInChildren also checks the object itself. A TextMeshProUGUI wins over a
            // legacy Text, and with neither the label is empty.
            var tmp = go.GetComponentInChildren<TextMeshProUGUI>();
            if (tmp != null) return tmp.text;
            var text = go.GetComponentInChildren<Text>();
            return text != null ? text.text : "";
        }

        private static string Quoted(string text)
        {
            // Null or empty text yields nothing, so a toggle without a label ends its line at on
            // or off.
            return string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"";
        }

        private static IEnumerable<GameObject> Roots()
        {
            // LiveObjects is filtered to the objects with no parent, which are the starting points
            // of each walk.
            return Engine.LiveObjects().Where(g => g.transform.parent == null);
        }

        private static IEnumerable<GameObject> Tree(GameObject go)
        {
            // Walks in pre-order: the object first, then each child's subtree in transform order.
            return new[] { go }.Concat(go.transform.Cast<Transform>().SelectMany(t => Tree(t.gameObject)));
        }
    }
}
