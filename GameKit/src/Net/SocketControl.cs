/*
 * Callbacks GameSocket raises on connect, drained send queue and error.
 */
namespace GameKit.Net
{
    public interface SocketControl
    {
        void OnConnect();
        void OnSend();
        void OnError(object msg);
    }
}
