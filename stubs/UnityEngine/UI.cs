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

/// <summary>Base of the visible UI components: their tint.</summary>
public class Graphic : MonoBehaviour
{
    [SerializeField] private Color _color = Color.white;

    public Color color
    {
        get => _color;
        set => _color = value;
    }
}

public class Image : Graphic
{
    [SerializeField] private Sprite _sprite;

    public Sprite sprite
    {
        get => _sprite;
        set => _sprite = value;
    }
}

public class Text : Graphic
{
    [SerializeField] private string _text = "";

    public string text
    {
        get => _text;
        set => _text = value;
    }
}
