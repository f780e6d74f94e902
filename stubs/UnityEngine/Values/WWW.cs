// Stand-in for Unity's UnityEngine.WWW: reads a local file (a path or a file:// URL) at once;
// isDone is true after construction. Other URLs give no bytes.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        public bool isDone { get { return true; } }
        public byte[] bytes { get; private set; }

        public WWW(string url)
        {
            bytes = new byte[0];
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            if (path.Contains("://"))
            {
                return;
            }
            try
            {
                bytes = File.ReadAllBytes(path);
            }
            catch (Exception)
            {
            }
        }
    }
}
