// A plain stand-in for Unity's UI components (UnityEngine.UI): only the members that the menu calls.
using System;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Slider : MonoBehaviour
    {
        float sliderValue;
        public float value
        {
            get { return sliderValue; }
            // Always clamps to 0..1; Unity's Slider clamps to its minValue and maxValue.
            set { sliderValue = Math.Clamp(value, 0f, 1f); }
        }
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }
}
