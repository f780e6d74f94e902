// Stand-in for the Android native plugin's AndroidSocialGate: the native share sheet.
// StartShareIntent prints "[Share] text", noting the attached screenshot.
using System;
using UnityEngine;

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern)
    {
        Console.WriteLine("[Share] " + message + (texture != null ? " [screenshot]" : string.Empty));
    }
}
