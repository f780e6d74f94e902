// Stand-in for the Android native plugin's AndroidNotificationBuilder: one local notification (id,
// title, message, seconds from now) to schedule.
public class AndroidNotificationBuilder
{
    public AndroidNotificationBuilder(int id, string title, string message, int time)
    {
        Id = id;
        Title = title;
        Message = message;
        Time = time;
    }

    public int Id { get; private set; }

    internal string Title { get; private set; }

    internal string Message { get; private set; }

    internal int Time { get; private set; }
}
