// Part of the Android native plugin stand-in (not a plugin type): the native popups on screen. A
// dialog, rate popup or message prints "[Dialog] title: message [button | button]" and stays open
// until answered; the preloader prints "[Dialog] title: message [preloader]" until hidden. The
// player's `answer` command and tests answer the newest open popup with Answer.
using System;
using System.Collections.Generic;

public static class NativePopups
{
    internal sealed class Choice
    {
        public readonly string label;
        public readonly string result;
        public readonly Action fire;

        public Choice(string label, string result, Action fire)
        {
            this.label = label;
            this.result = result;
            this.fire = fire;
        }
    }

    sealed class Popup
    {
        public string text;
        public Choice[] choices;
    }

    static readonly List<Popup> open = new List<Popup>();
    static string preloader;

    // Picks a button of the newest open popup by its label or its result name (case-insensitive),
    // closes the popup and fires the button's callback. False when no popup is open or none of its
    // buttons matches.
    public static bool Answer(string text)
    {
        if (open.Count == 0 || text == null) return false;
        text = text.Trim();
        var popup = open[open.Count - 1];
        foreach (var choice in popup.choices) {
            if (string.Equals(choice.label, text, StringComparison.OrdinalIgnoreCase)
                || string.Equals(choice.result, text, StringComparison.OrdinalIgnoreCase)) {
                open.Remove(popup);
                choice.fire?.Invoke();
                return true;
            }
        }
        return false;
    }

    // The open popups, oldest first, one a line, as they printed (without "[Dialog] "), then the
    // preloader if shown; empty when nothing is open.
    public static string Describe()
    {
        var lines = new List<string>();
        foreach (var popup in open) lines.Add(popup.text);
        if (preloader != null) lines.Add(preloader);
        return string.Join("\n", lines);
    }

    // For tests, after EngineLoop.Reset: closes every popup and clears the plugin stand-ins' static
    // state (event handlers, cached ads, the paid flag, notification ids).
    public static void ResetForTests()
    {
        open.Clear();
        preloader = null;
        ChartboostSDK.Chartboost.Reset();
        AndroidInAppPurchaseManager.Reset();
        GooglePlayConnection.Reset();
        GooglePlayManager.Reset();
        SA.Common.Util.IdFactory.Reset();
    }

    internal static void Open(string title, string message, params Choice[] choices)
    {
        var labels = new string[choices.Length];
        for (int i = 0; i < choices.Length; i++) labels[i] = choices[i].label;
        var popup = new Popup();
        popup.text = title + ": " + message + " [" + string.Join(" | ", labels) + "]";
        popup.choices = choices;
        open.Add(popup);
        Console.WriteLine("[Dialog] " + popup.text);
    }

    internal static void ShowPreloader(string title, string message)
    {
        preloader = title + ": " + message + " [preloader]";
        Console.WriteLine("[Dialog] " + preloader);
    }

    internal static void HidePreloader()
    {
        preloader = null;
    }
}
