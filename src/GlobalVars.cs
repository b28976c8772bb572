/*
 * Holds shared constants and static settings read across the UI, such as animation time, slide
 * menu spacing, swipe sensitivity and a texture scale chosen from the build type.
 */
using UnityEngine;

public class GlobalVars {
    
    public const float ScreenAnimationTime = 0.5f;
    public static bool isDevice = false;
    public static int menusSlideKoef = 3;
	public static int itemWidthWithGap = 670;
    public static int itemWidth = 400;
    public const int SLIDER_MENU_ITEM_COUNT = 2;
    public static float sencivityKoef = 2.5f;
    
    public static string[] menusNames = new string[] { "MainMenuScreen", "StudioScreen", "BoutiqueScreen" };
    public static string[] homeMenuTitle = new string[] { "Portfolio", "Market" };
    public static bool[] homeMenuNew = new bool[] { false, false };

    /// <summary>
    /// Factor that sizes are multiplied by for the current build: low-res textures give 2 and
    /// high-res give 1. Any other build type logs an error and falls back to 1.
    /// </summary>
    public static float GlobalTextureScale
    {
        get
        {
            switch (ResourceHolder.Instance.BuildType)
            { 
                case BuildTypeEnum.HighResTextures:
                    return 1f;
                case BuildTypeEnum.LowResTextures:
                    return 2;
                default:
                    Debug.LogError("!!");
                    return 1;
            }
        }
    }

    public static Vector2 ListPreviewSize
    {
        get
        {
            return new Vector2(230, 330);
        }
    }
}
