// Stand-in for Unity's UI package (UnityEngine.UI): Button, Image and Slider with the members src/ uses.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);

            /// <summary>A click: calls each listener in the order added.</summary>
            public void Invoke() => listeners.ForEach(call => call());
        }
    }

    public class Image : MonoBehaviour
    {
        public Color32 color = new Color32(255, 255, 255, 255);
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }
}
