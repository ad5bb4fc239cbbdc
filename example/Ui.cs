using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    // Builds UI objects as a scene file holds them: the fields and the listeners the inspector sets.
    public static class Ui
    {
        public static GameObject Object(string name, GameObject parent, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        // a scene's root canvas; inactive until the scene is built, so that its objects start together
        public static GameObject Canvas(bool active = false)
        {
            var canvas = Object("Canvas", null, active);
            canvas.AddComponent<Canvas>();
            return canvas;
        }

        public static T Add<T>(string name, GameObject parent, bool active = true) where T : Component =>
            Object(name, parent, active).AddComponent<T>();

        public static Text Text(string name, GameObject parent, string text = "")
        {
            var t = Add<Text>(name, parent);
            t.text = text;
            return t;
        }

        public static Button Button(string name, GameObject parent, UnityAction onClick)
        {
            var button = Add<Button>(name, parent);
            Text("text", button.gameObject);
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }

        // a result panel's way on: continue (to the bonuses, a cartoon or the map) and restart
        public static void ResultButtons(GameObject panel, SceneNavAdapter nav)
        {
            Button("continue_button", panel, nav.LevelResultContinue);
            Button("restart_button", panel, nav.RestartCurrentScene);
        }

        public static Toggle Toggle(string name, GameObject parent, UnityAction<bool> onChanged)
        {
            var toggle = Add<Toggle>(name, parent);
            toggle.onValueChanged.AddListener(onChanged);
            return toggle;
        }

        public static Slider Slider(string name, GameObject parent, float min, float max)
        {
            var slider = Add<Slider>(name, parent);
            slider.minValue = min;
            slider.maxValue = max;
            return slider;
        }

        // a panel, closed, that opens from its parent panel
        public static T Panel<T>(string name, GameObject parent, Panel parentPanel) where T : Panel
        {
            var panel = Add<T>(name, parent, false);
            Host.SetField(panel, "_parent", parentPanel);
            return panel;
        }
    }
}
