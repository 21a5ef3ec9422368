// Stand-in for Unity's UI controls (UnityEngine.UI) and the events they fire (UnityEngine.Events):
// the controls hold their values and fire onValueChanged on a change; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        List<Action<T0>> listeners = new List<Action<T0>>();

        public void AddListener(Action<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Action<T0> call in listeners)
                call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Slider : Behaviour
    {
        public float minValue = 0;
        public float maxValue = 1;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float m_value;

        public float value
        {
            get { return m_value; }
            set
            {
                // Unity's slider also rounds to a whole number when wholeNumbers is set; this stub
                // has no such option, so a value is only clamped.
                float v = Math.Clamp(value, minValue, maxValue);
                if (v == m_value)
                    return;
                m_value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Behaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool m_isOn;

        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                if (value == m_isOn)
                    return;
                m_isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }
}
