/*
 * Modal dialog component: OK runs the stored callback, then both OK and Cancel clear that callback
 * and hide the dialog object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DialogBox : MonoBehaviour
{
    public Text message;

    public UnityAction onOkButton;

    public void OnOkButton()
    {
        onOkButton.Invoke();
        onOkButton = null;
        gameObject.SetActive(false);
    }

    public void OnCancelButton()
    {
        onOkButton = null;
        gameObject.SetActive(false);
    }
}
