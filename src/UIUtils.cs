/*
 * Sets a UITexture's main texture, doing nothing if either argument is null.
 */
using UnityEngine;

public static class UIUtils
{
    public static void SetTexture( this UITexture ui, Texture tex)
    {
        if( ui != null && tex != null)
            ui.mainTexture = tex;
    }
}
