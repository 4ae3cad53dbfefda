/*
 * Asset naming the box prefab plus header and text keys, localized on Show.
 */
using Vellatix;
using Vellatix.Gui;
using UnityEngine;

    public class UIMessageBoxContentInfo : Asset
    {
        public UIMessageBoxInfo messageBox;
        public string header = "header";
        public string text = "text";
    }
