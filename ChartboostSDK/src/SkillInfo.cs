/*
 * Serializable group of the button, name text and mask image for one skill.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct SkillInfo
{
    public Button skillBtn;
    public Text skillname;
    public Image skillmask;
}
