// Stand-in for the Unity engine (UnityEngine.UI.dll): the uGUI button, image and text components.
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Button : MonoBehaviour
{
    public class ButtonClickedEvent : UnityEvent
    {
    }

    public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
}

public class Image : MonoBehaviour
{
    [SerializeField] private Sprite _sprite;
    [SerializeField] private Color _color = Color.white;

    public Sprite sprite
    {
        get => _sprite;
        set => _sprite = value;
    }

    public Color color
    {
        get => _color;
        set => _color = value;
    }
}

public class Text : MonoBehaviour
{
    [SerializeField] private string _text = "";

    public string text
    {
        get => _text;
        set => _text = value;
    }
}
