/*
 * Shares a screenshot and text through an Android share intent. Init stores the URL used in the
 * message, and Share formats the text before starting the capture coroutine.
 */
using GameKit.Base;
using SA.Common.Models;
using System;
using System.Collections;
using UnityEngine;

public class SocialManager : Singleton<SocialManager>
{
    public static string GAME_URL = string.Empty;
    public Action<bool> OnShareCallback = a => { };

    public void Init(string url)
    {
        GAME_URL = url;
    }

    public void Share(string shareText)
    {
        // shareText is a format string in which {0} becomes "#" plus the product name and {1}
        // becomes the URL.
        shareText = string.Format(shareText, "#" + Application.productName, GAME_URL);
        StartCoroutine(ShareTexture(shareText));
    }

    IEnumerator ShareTexture(string shareText)
    {
        // Waits until rendering finishes so that ReadPixels copies the completed frame.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        AndroidSocialGate.StartShareIntent("Share Intent", shareText, tex, string.Empty);
        Destroy(tex);
        // Reports true once the intent has been started.
        OnShareCallback(true);
    }
}
