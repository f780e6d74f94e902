/*
 * Serializable group of the UI references and the sound for one button.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct ButtonInfo
{
    public Button button;
    public Image hightlight;
    public GameObject hint;
    public Text hintText;
    public AudioClip clip;
}
