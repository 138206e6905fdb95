/*
 * Wraps a UI button and its icon image so one button can trigger one of four supplied actions.
 * Setting Type swaps the click listener for the matching callback and loads the matching sprite
 * from Resources. The constructor only stores the references and starts at None, so nothing is
 * attached until Type is first set to another value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ActionButton
{
    public enum ActionButtonType
    {
        None,
        Hand,
        Bonfire,
        Pumpkin,
        Door
    };
    private ActionButtonType type;
    private Image image;
    private Button button;
    private UnityAction TakeThing;
    private UnityAction OpenBonfire;
    private UnityAction Harvest;
    private UnityAction UseDoor;


    public ActionButton(Image _image, Button _button, UnityAction _takeThing, UnityAction _openBonfire, UnityAction _harvest, UnityAction _useDoor)
    {
        image = _image;
        button = _button;
        TakeThing = _takeThing;
        OpenBonfire = _openBonfire;
        Harvest = _harvest;
        UseDoor = _useDoor;
        type = ActionButtonType.None;
    }
    

    public ActionButtonType Type
    {
        set
        {
            // Assigning the current type again does nothing, so repeated assignments never stack a
            // second copy of the same listener.
            if (type != value) // type has changed
            {
                // Listeners added through AddListener are cleared first, so only the new type's
                // action stays attached.
                button.onClick.RemoveAllListeners();
                type = value;

                switch (type)
                {
                    // None only leaves the button without a listener; the image keeps the last
                    // sprite.
                    case ActionButtonType.None:
                        button.onClick.RemoveAllListeners();
                        break;
                    case ActionButtonType.Hand:
                        button.onClick.AddListener(TakeThing);
                        image.sprite = Resources.Load<Sprite>("Pics/Hand");
                        break;
                    case ActionButtonType.Bonfire:
                        button.onClick.AddListener(OpenBonfire);
                        image.sprite = Resources.Load<Sprite>("_Items/Pics/Bonfire");
                        break;
                    case ActionButtonType.Pumpkin:
                        button.onClick.AddListener(Harvest);
                        image.sprite = Resources.Load<Sprite>("_Items/Pics/PumpkinGarden");
                        break;
                    case ActionButtonType.Door:
                        button.onClick.AddListener(UseDoor);
                        image.sprite = Resources.Load<Sprite>("_Items/Pics/Door");
                        break;
                }
            }
        }
    }
}
