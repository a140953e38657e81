// Plain stand-in of Unity's UI controls and events, not Unity itself: only what the scripts and the
// example scene use. Nothing is drawn; the host prints the values.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action calls;
        public void AddListener(Action call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private Action<T0> calls;
        public void AddListener(Action<T0> call) => calls += call;
        public void Invoke(T0 arg) => calls?.Invoke(arg);
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : MonoBehaviour
    {
        private bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        /*a change calls onValueChanged*/
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
        public void SetIsOnWithoutNotify(bool value) => on = value;
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;
        }
        public List<OptionData> options = new List<OptionData>();
        private int v;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        /*a change calls onValueChanged*/
        public int value
        {
            get => v;
            set
            {
                if (v == value) return;
                v = value;
                onValueChanged.Invoke(value);
            }
        }
        public void ClearOptions()
        {
            options.Clear();
            value = 0;
        }
        public void AddOptions(List<string> names)
        {
            foreach (var n in names) options.Add(new OptionData { text = n });
        }
    }
}
