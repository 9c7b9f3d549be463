// Stand-in for the Unity engine's UI and rendering packages (not Unity itself): plain components that keep their state and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
        public bool isFocused { get; private set; }

        /// <summary>
        /// Empty here; in Unity, Select makes the field the selected UI element.
        /// </summary>
        public void Select()
        {
        }

        public void ActivateInputField()
        {
            // Unlike in Unity, nothing here ever sets isFocused back to false.
            isFocused = true;
        }
    }

    public class Slider : Behaviour
    {
        public float maxValue = 1f;
        public float value;
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeComponent
    {
        public bool active = true;
    }

    public class VolumeProfile
    {
        public readonly List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent, new()
        {
            T component = new T();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class DepthOfField : VolumeComponent
    {
    }
}
