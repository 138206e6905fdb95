/*
 * Holds the image, text and fade curve of one inventory notice and fills in its sprite and
 * message.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryMessage : MonoBehaviour
{
	public RectTransform rtform;
	public Image image;
	public Text text;
	
	public AnimationCurve opacityCurve;

    public void SetMessage(Sprite _sprite, string _message)
    {
        image.sprite = _sprite;
        text.text = _message;
    }

    public void SetMessage(Sprite _sprite, string _message, Color _color)
    {
        image.sprite = _sprite;
        text.text = _message;
        // Alpha starts at 0; the fade driven by opacityCurve raises it later.
        text.color = new Color(_color.r, _color.g, _color.b, 0);
    }
}
