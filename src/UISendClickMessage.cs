/*
 * Relays OnClick to a serialized receiver object by Unity message.
 */
using UnityEngine;

public class UISendClickMessage : MonoBehaviour
{
    [SerializeField]
    private GameObject _eventReciever;

    private void OnClick()
    {
        _eventReciever.SendMessage("OnClick");
    }
}
