/*
 * Holds three tiers of extra quality settings beside the atlas and font instances they redirect.
 * Applying a tier caps shader LOD globally and points each instance's replacement at that tier's
 * asset. It then switches Unity's quality level with expensive changes applied.
 */
using UnityEngine;

public class Quality : MonoBehaviour
{
    
    public UIAtlas UIAtlasInstance;
    public UIAtlas GameAtlasInstance;
    public UIFont FontInstance;

    public AdditionQualitySettings BadAdditionQualitySettings;
    public AdditionQualitySettings NormalAdditionQualitySettings;
    public AdditionQualitySettings GoodAdditionQualitySettings;
        
    public static QualityLevels Level = QualityLevels.Good;

    private void Start()
    {
    }

    private void ApplyQualityOption(AdditionQualitySettings aqo)
    {
        Shader.globalMaximumLOD = aqo.ShaderLOD;
        UIAtlasInstance.replacement = aqo.UIAtlasRef;
        GameAtlasInstance.replacement = aqo.GameAtlasRef;
        FontInstance.replacement = aqo.FontRef;
        QualitySettings.SetQualityLevel(aqo.QualitySettingIndex, true);
    }
}
