// Stand-in for Unity's UI (UnityEngine.UI): texts, images and buttons, with no layout or drawing.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        // Wired by the host to the handler that the scene would call.
        public Action onClick;
        public Image image => GetComponent<Image>();
    }
}
