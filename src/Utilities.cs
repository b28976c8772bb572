/*
 * UI helpers with a scene singleton. They instantiate and place objects, clip and word-wrap text
 * measured with a bitmap sprite font's glyph advances, align objects to MainCamera's ScreenRect,
 * set alpha across whole hierarchies, switch screens after a delay through a coroutine, and draw
 * debug rectangles. The singleton is assigned in Start, so Instance() returns null before the
 * first Start runs, and with several instances it returns the last one started. Text methods
 * measure in the font's unscaled units after dividing the target width by the font's x scale.
 */
using System.Collections;
using UnityEngine;

using System;

public class Utilities : MonoBehaviour
{
    [SerializeField]
    private NetTool _netTool;

    public NetTool NetTool { get { return _netTool; } }

    private static Utilities _instance;

    public static Utilities Instance() 
    {
        return _instance;
    }

    public static bool timerCompleteStatus = false;

    void Start()
    {
        _instance = this; 
    }

    public static GameObject CreateObject(GameObject obj, Vector3 pos)
    {
        return CreateObject(obj, null, pos);
    }

    /// <summary>
    /// localPosition is set after parenting, so pos is relative to the parent. Without a parent,
    /// local and world positions coincide.
    /// </summary>
    public static GameObject CreateObject(GameObject obj, GameObject parent, Vector3 pos)
    {
        GameObject go = (Instantiate(obj)) as GameObject;
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }

        go.transform.localPosition = pos;
        return go;
    }

    public static string GetObjectName(GameObject obj)
    {
        print(obj);
        return obj.name;
    }

    public static void SetObjectVisibility(GameObject obj, bool flag)
    {
        obj.SetActive(flag);
    }

    [Obsolete("Use MainCamera.Instance.ScreenRect")]
    public static Rect ScreenRect()
    {
        return MainCamera.Instance.ScreenRect;
    }

    public static float ScreenProportionWidth()
    {
        return Screen.width;
    }

    /// <summary>
    /// Cuts the text before the first character whose running advance exceeds the width. Example:
    /// width 100 at scale 2 gives 50 units. With advances of 20 and no tracking, the third
    /// character reaches 60, so two characters remain. Characters missing from the font add
    /// nothing, and kerning is ignored.
    /// </summary>
    public static string ClippedText(string text, float width, exSpriteFont spriteFont)
    {
        width /= spriteFont.scale.x;

        string result = text;
        float currentWidth = 0f;
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            exBitmapFont.CharInfo info = spriteFont.fontInfo.GetCharInfo((int)ch);
            //test for invisible
            if (info == null)
                continue;

            currentWidth += info.xadvance + spriteFont.tracking;
            if (currentWidth > width)
            {
                result = text.Substring(0, i);
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Greedy word wrap. The text is split on single spaces, each word is measured with advances,
    /// tracking and kerning, and a "\n" is inserted before any word that would push the line past
    /// the width. A word whose own width is not less than the width is left out of the result.
    /// </summary>
    public static string WrappedText(string text, float width, exSpriteFont spriteFont)
    {
        width /= spriteFont.scale.x;

        string result = string.Empty;
        string[] words = text.Split(' ');
        float wordLength = 0f;
        float lineLength = 0f;
        float charWidthOffset;

        int k = 0;
        string space = " ";

        char spaceChar = space[0];
        exBitmapFont.CharInfo cInfo = spriteFont.fontInfo.GetCharInfo((int)spaceChar);
        // The width of one space is what the line-length test adds between words.
        charWidthOffset = cInfo.xadvance + spriteFont.tracking;

        foreach (string word in words)
        {
            wordLength = 0f;

            for (int c = 0; c < word.Length; c++)
            {
                //get glyph from char
                char ch = word[c];
                cInfo = spriteFont.fontInfo.GetCharInfo((int)ch);
                //test for invisible
                if (cInfo == null)
                    continue;

                wordLength += cInfo.xadvance + spriteFont.tracking;

                // Kerning looks for the pair formed by this character and the next one in the
                // word. The search is linear, and the first matching entry is used.
                if (spriteFont.useKerning && c < word.Length - 1)
                {
                    //find kerning
                    for (int i = 0; i < spriteFont.fontInfo.kernings.Count; i++)
                    {
                        exBitmapFont.KerningInfo k1 = spriteFont.fontInfo.kernings[i];
                        if (k1.first == ch && k1.second == word[c + 1])
                        {
                            wordLength += k1.amount;
                            break;
                        }
                    }
                }
            }
            if (wordLength < width)
            {
                // The space width is counted only for words that are neither first nor last. In
                // three words, only word 1 adds it. k counts every word, including ones left out
                // for being too wide.
                if ((lineLength + wordLength + ((k < words.Length-1 && k > 0) ? charWidthOffset : 0)) > width)              
                {
                    result += "\n" + word;
                    // A new line starts with just the word's width; no leading space is counted.
                    lineLength = wordLength;
                }
                else
                {
                    result += (k > 0) ? " " + word : word;
                    lineLength += wordLength + ((k < words.Length - 1 && k > 0) ? charWidthOffset : 0);
                }
            }
            k++;
        }
        return result;
    }

    public static Vector3 AlignPosition(GameObject _gameObject, AlignHorizontal Halign, float Xoffset = 0f,
        int screenId = 1)
    {
        return AlignPosition(_gameObject, Halign, AlignVertical.NONE, Xoffset, 0f, screenId);
    }

    public static Vector3 AlignPosition(GameObject _gameObject, AlignVertical Valign, float Yoffset = 0f,
        int screenId = 1)
    {
        return AlignPosition(_gameObject, AlignHorizontal.NONE, Valign, 0f, Yoffset, screenId);
    }

    public static Vector3 AlignPosition(GameObject _gameObject, AlignHorizontal Halign,
        AlignVertical Valign, float Xoffset = 0f, float Yoffset = 0f, int screenId = 1)
    {

        float x = 0f;
        float y = 0f;

        // screenId 1 gives no shift. Each further screen shifts x by
        // itemWidthWithGap*2/menusSlideKoef more.
        float screenOffset =
            (GlobalVars.itemWidthWithGap*2*(screenId - 1))/GlobalVars.menusSlideKoef;

        // NONE keeps the object's current x, but Xoffset and screenOffset are still added below.
        switch (Halign)
        {
            case AlignHorizontal.LEFT:
               x = (MainCamera.Instance.ScreenRect.x);
                break;

            case AlignHorizontal.MIDDLE:
                x = MainCamera.Instance.ScreenRect.center.x;
                break;

            case AlignHorizontal.RIGHT:
                x = MainCamera.Instance.ScreenRect.x + MainCamera.Instance.ScreenRect.width;
                break;

            case AlignHorizontal.NONE:
                x = _gameObject.transform.position.x;
                break;
        }

        x += Xoffset + screenOffset;

        switch (Valign)
        {
            case AlignVertical.TOP:
                y = MainCamera.Instance.ScreenRect.y + MainCamera.Instance.ScreenRect.height;
                break;
            case AlignVertical.MIDDLE:
                y = MainCamera.Instance.ScreenRect.center.y;
                break;
            case AlignVertical.BOTTOM:
                y = MainCamera.Instance.ScreenRect.y;
                break;
            case AlignVertical.NONE:
                y = _gameObject.transform.position.y;
                break;
        }

        y += Yoffset;

        // Only x and y are aligned; z is kept.
        Vector3 newPosition = new Vector3(x, y, _gameObject.transform.position.z);
        return newPosition;
    }
    
    /// <summary>
    /// When requested, pre-focus runs at once. The actual screen change happens 0.05 seconds later,
    /// in scaled time, through the coroutine.
    /// </summary>
    public void OnChangeScreen(GameObject go, bool prefocus)
    {
        StartCoroutine(ChangePageWithDelay(0.05f, go, prefocus));
    }

    IEnumerator ChangePageWithDelay(float delay, GameObject go, bool prefocus)
    {
        GenericScreen gs = go.GetComponent<GenericScreen>();
        if (prefocus)
        {
            gs.OnPreFocus();
        }
        yield return new WaitForSeconds(delay);
        App.UI.MainGuiManager.OnChangeScreen(gs);
    }
    
    /// <summary>
    /// Sets alpha on every exPlane in the hierarchy, inactive ones included, and keeps RGB. A
    /// sprite font gets topColor copied into botColor as well, so any top-to-bottom gradient
    /// becomes one flat colour.
    /// </summary>
    public static void SetAllExChildAlpha(GameObject go, float alpha)
    {
        exPlane[] spr = go.GetComponentsInChildren<exPlane>(true);
        foreach (exPlane element in spr)
        {
            exSpriteFont sf = element as exSpriteFont;
            if (sf != null)
            {
                Color color = sf.topColor;
                color.a = alpha;
                sf.topColor = color;
                sf.botColor = color;
            }
            else
            {
                exSprite s = element as exSprite;
                if (s != null)
                {
                    Color color = s.color;
                    color.a = alpha;
                    s.color = color;
                }

                exSpriteBorder sb = element as exSpriteBorder;
                if (sb != null)
                {
                    Color color = sb.color;
                    color.a = alpha;
                    sb.color = color;
                }
            }
        }
    }

    public static void SetAllCustomSpriteChildAlpha(GameObject go, float alpha)
    {
        // true includes inactive children, so hidden previews also get the new alpha.
        var prevs = go.GetComponentsInChildren<GenericImagePreview>(true);
        foreach (var element in prevs)
        {
            element.Alpha = alpha;
        }
    }

    /// <summary>
    /// Draws the rectangle's four edges at z 0 with Debug.DrawLine. They show for one frame in the
    /// Scene view, or in the Game view when gizmos are on.
    /// </summary>
    public static void DrawRect(Rect rect, Color color)
    {
        Debug.DrawLine
            (
                new Vector3(rect.x, rect.y),
                new Vector3(rect.x + rect.width, rect.y),
                color
            );
        Debug.DrawLine
            (
                new Vector3(rect.x, rect.y),
                new Vector3(rect.x, rect.y + rect.height),
                color
            );
        Debug.DrawLine
            (
                new Vector3(rect.x, rect.y + rect.height),
                new Vector3(rect.x + rect.width, rect.y + rect.height),
                color
            );
        Debug.DrawLine
            (
                new Vector3(rect.x + rect.width, rect.y + rect.height),
                new Vector3(rect.x + rect.width, rect.y),
                color
            );
    }
}
