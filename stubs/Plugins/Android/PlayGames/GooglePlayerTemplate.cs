// Stand-in for the Android native plugin's GooglePlayerTemplate: a Play Games player. The local
// player has no icon image, so LoadIcon never loads one.
using System;
using UnityEngine;

public class GooglePlayerTemplate
{
    public event Action<Texture2D> SmallPhotoLoaded;

    public GooglePlayerTemplate(string playerId, string name)
    {
        this.playerId = playerId;
        this.name = name;
    }

    public string playerId { get; private set; }

    public string name { get; private set; }

    public bool hasIconImage
    {
        get { return false; }
    }

    public void LoadIcon()
    {
    }
}
