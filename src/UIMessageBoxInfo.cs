    /*
     * Empty asset type whose prefab MessageBoardUtils.Show clones for each box.
     */
    using Vellatix;

    public class UIMessageBoxInfo : Asset
    {
    }
