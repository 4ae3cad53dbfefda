/*
 * Clones the box prefab named by a content asset, fills its header, text and icon with localized
 * strings, and parents it under the UI root when one exists.
 */
using Vellatix;
using UnityEngine;

public static class MessageBoardUtils
{
    public static GameObject Show(this UIMessageBoxContentInfo messageBoard)
    {
        var prefab = messageBoard.messageBox.GetPrefab().Clone();
        var message = prefab.GetComponent<UIMessageBox>(true);
        message.SetData(messageBoard.header.Localize(), messageBoard.text.Localize(), messageBoard.GetIcon());

        if (Vellatix.Gui.UI.instance)
        {
            prefab.transform.PutTo(Vellatix.Gui.UI.instance.transform).ResetPRS();
        }
        return prefab;
    }
}
