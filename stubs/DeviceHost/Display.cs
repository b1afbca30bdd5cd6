// Stand-in for the device's display: where the host writes what a user of the device would see, the screens and
// the notices between them.
using System.IO;

namespace DeviceHost
{
    public static class Display
    {
        static readonly object Sync = new object();

        /// <summary>
        /// Standard output unless set otherwise (a test may capture it).
        /// </summary>
        public static TextWriter Out { get; set; } = System.Console.Out;

        public static void WriteLine(string text)
        {
            lock (Sync)
            {
                Out.WriteLine(text);
                Out.Flush();
            }
        }
    }
}
