/*
 * Draws an immediate-mode GUI: two text labels, and a button beside the second label that opens a
 * web page through Application.OpenURL.
 */
using UnityEngine;

/// <summary>
/// This class shows the GUI for the sample scene.
/// </summary>
public class SampleInfo : MonoBehaviour
{
    /// <summary>
    /// Unity calls OnGUI once per GUI event; Button returns true only on the click, so the URL
    /// opens once per press. BeginHorizontal must always be matched by EndHorizontal.
    /// </summary>
    void OnGUI(){
        GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
        GUILayout.BeginHorizontal();
        GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
        if(GUILayout.Button("http://itween.pixelplacement.com")){
            Application.OpenURL("http://itween.pixelplacement.com");
        }
        GUILayout.EndHorizontal();
    }
}
