using UnityEngine;

public class UIColorButton : MonoBehaviour
{
    void SendColor()
    {
        //SendMessage can fail, as if will call via reflection.
        //To reduce performance impacts, should try to use non broadcast message.
        if (receiver != null && !string.IsNullOrEmpty (function)) {
            // DontRequireReceiver means a receiver with no method of this name is silently
            // skipped; a null receiver or empty function sends nothing.
            receiver.SendMessage (function, color, SendMessageOptions.DontRequireReceiver);
        }
    }
    void OnClick()
    {
        // A disabled component still receives OnClick messages, so this check keeps it from
        // sending.
        if (enabled) {
            SendColor();
        }
    }
    public GameObject receiver;
    public Color color;
    public string function = "ChangeColor";
}
