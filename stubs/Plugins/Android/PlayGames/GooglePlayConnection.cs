// Stand-in for the Android native plugin's GooglePlayConnection: signing in to Play Games. Connect
// signs in one local player at once (printing "[PlayGames] signed in as ..."), then reports a
// successful connection result and the player connected. Connecting again while signed in does
// nothing.
using System;

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
    public static event Action ActionPlayerConnected;
    public static event Action ActionPlayerDisconnected;
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    public void Connect()
    {
        var manager = GooglePlayManager.Instance;
        if (manager.player != null) return;
        manager.SignIn(new GooglePlayerTemplate("local-player", "Local Player"));
        Console.WriteLine("[PlayGames] signed in as " + manager.player.name);
        ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult(0));
        ActionPlayerConnected?.Invoke();
    }

    // For tests (NativePopups.ResetForTests).
    internal static void Reset()
    {
        ActionPlayerConnected = null;
        ActionPlayerDisconnected = null;
        ActionConnectionResultReceived = null;
    }
}
