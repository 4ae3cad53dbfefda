/*
 * Serializable per-tier values: Unity quality index, shader LOD cap, atlases and font.
 */
using UnityEngine;

[System.Serializable]
public class AdditionQualitySettings
{
    public int QualitySettingIndex;
    public int ShaderLOD = 200;
    public UIAtlas UIAtlasRef;
    public UIAtlas GameAtlasRef;
    public UIFont FontRef;
}
