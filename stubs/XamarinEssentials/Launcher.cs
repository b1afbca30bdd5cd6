// Stand-in for Xamarin.Essentials Launcher: where a device would open an address in its
// browser, this reports the address: it writes "open <uri>" to standard output, keeps it in
// LastOpened and raises Opened.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static event EventHandler<Uri> Opened;

        public static Uri LastOpened { get; private set; }

        public static Task OpenAsync(Uri uri)
        {
            LastOpened = uri;
            Console.WriteLine("open " + uri);
            Opened?.Invoke(null, uri);
            return Task.CompletedTask;
        }
    }
}
