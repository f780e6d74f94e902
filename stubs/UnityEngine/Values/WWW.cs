// Stand-in for Unity's UnityEngine.WWW: reads a local file (a path or a file:// URL) at once;
// isDone is true after construction. Other URLs give an error and no bytes.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW
    {
        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public WWW(string url)
        {
            this.url = url;
            bytes = new byte[0];
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            if (path.Contains("://"))
            {
                error = "Cannot connect to destination host";
                return;
            }
            try
            {
                bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
