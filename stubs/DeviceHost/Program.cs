// Stand-in for the Android device running the app: starts the platform and MainActivity, then plays the user's
// fingers from standard input, one command a line, and shows the screen as text after each.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Prism.Ioc;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DeviceHost
{
    public static class Program
    {
        internal const string Usage =
@"commands:
  tap N [2]      tap line N (button, row, switch, tappable view); 2 = double tap
  hold N         long press line N (a grid row)
  type N TEXT    type TEXT into the input on line N
  back           the hardware back button
  menu           open the side menu
  pull           pull the list or grid down to refresh
  choose N       answer the open action sheet or alert with choice N
  network on|off switch the device's network
  backdoor ACTION  call MainActivity.Backdoor(ACTION)
  wait           let the app and its background work settle, then show the screen
  quit
options: --data DIR (the app's data folder, WELTANEX_DATA_DIR), --appcenter-log FILE (APPCENTER_LOG)";

        public static int Main(string[] args)
        {
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data" when i + 1 < args.Length:
                        Environment.SetEnvironmentVariable("WELTANEX_DATA_DIR", args[++i]);
                        break;
                    case "--appcenter-log" when i + 1 < args.Length:
                        Environment.SetEnvironmentVariable("APPCENTER_LOG", args[++i]);
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }

            HostPlatform.QuitRequested += (sender, e) =>
            {
                Display.WriteLine("app quit");
                Environment.Exit(0);
            };
            var device = new DeviceSession();
            device.Crashed += (sender, ex) =>
            {
                Display.WriteLine("app crashed: " + ex);
                Environment.Exit(1);
            };
            device.Start();
            Display.WriteLine(device.Show(false).Text.TrimEnd());

            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                Display.WriteLine("> " + line);
                if (line == "quit" || line == "exit")
                    break;
                var screen = device.Execute(line);
                if (screen != null)
                    Display.WriteLine(screen.Text.TrimEnd());
            }
            return 0;
        }
    }

    /// <summary>
    /// The device with the app on it: starts the platform and MainActivity, runs the user's commands and shows the
    /// screen once the app has settled.
    /// </summary>
    public sealed class DeviceSession
    {
        static UiThread Ui => HostPlatform.Ui;

        ScreenSnapshot _screen;

        public MainActivity Activity { get; } = new MainActivity();

        /// <summary>
        /// An exception escaped the app on the UI thread (on a device, the app ends).
        /// </summary>
        public event EventHandler<Exception> Crashed;

        /// <summary>
        /// The screen as last shown.
        /// </summary>
        public ScreenSnapshot Screen => _screen;

        /// <summary>
        /// Installs the platform (the app data folder is FileSystem.AppDataDirectory) and runs MainActivity.OnCreate.
        /// </summary>
        public void Start()
        {
            HostPlatform.Install(FileSystem.AppDataDirectory);
            HttpActivity.Start();
            Dialogs.Listen();
            Ui.UnhandledException += (sender, ex) => Crashed?.Invoke(this, ex);
            try
            {
                Ui.Invoke(Activity.OnCreate);
            }
            catch (Exception ex)
            {
                Crashed?.Invoke(this, ex);
            }
        }

        /// <summary>
        /// Runs one command line and returns the screen after it, or null when the command did nothing (what went
        /// wrong is written to the screen).
        /// </summary>
        public ScreenSnapshot Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return null;
            var command = parts[0].ToLowerInvariant();
            return Execute(command, parts) ? Show(command == "wait") : null;
        }

        /// <summary>
        /// Runs one command; false when nothing was done (the screen is not shown again).
        /// </summary>
        bool Execute(string command, string[] parts)
        {
            switch (command)
            {
                case "tap":
                    return WithItem(parts, item => item.Tap, item =>
                    {
                        var taps = parts.Length > 2 && int.TryParse(parts[2], out var count) ? count : 1;
                        Ui.Post(() => TapTimes(item, taps));
                    });
                case "hold":
                    return WithItem(parts, item => item.Hold, item => Ui.Post(item.Hold));
                case "type":
                    return WithItem(parts, item => item.Type, item =>
                    {
                        var text = parts.Length > 2 ? parts[2] : string.Empty;
                        Ui.Post(() => item.Type(text));
                    });
                case "back":
                    Ui.Post(Back);
                    return true;
                case "menu":
                    Ui.Post(() =>
                    {
                        var flyout = TextScreen.Flyout;
                        if (flyout == null)
                            Display.WriteLine("no menu on this page");
                        else
                            flyout.IsPresented = true;
                    });
                    return true;
                case "pull":
                    Ui.Post(() =>
                    {
                        var pulled = false;
                        foreach (var grid in TextScreen.OnCurrentPage<Syncfusion.SfDataGrid.XForms.SfDataGrid>().ToList())
                        {
                            grid.PullToRefresh();
                            pulled = true;
                        }
                        foreach (var list in TextScreen.OnCurrentPage<ListView>().Where(l => l.IsPullToRefreshEnabled).ToList())
                        {
                            list.BeginRefresh();
                            pulled = true;
                        }
                        if (!pulled)
                            Display.WriteLine("nothing to pull on this page");
                    });
                    return true;
                case "choose":
                    var dialog = Dialogs.Current;
                    if (parts.Length < 2 || !int.TryParse(parts[1], out var choice) || dialog == null || choice < 1 || choice > dialog.Choices.Count)
                    {
                        Display.WriteLine("no such choice");
                        return false;
                    }
                    Ui.Post(() => Dialogs.Answer(choice - 1));
                    return true;
                case "network":
                    if (parts.Length < 2 || (parts[1] != "on" && parts[1] != "off"))
                    {
                        Display.WriteLine("network on|off");
                        return false;
                    }
                    Connectivity.NetworkAccess = parts[1] == "on" ? NetworkAccess.Internet : NetworkAccess.None;
                    Display.WriteLine("network " + parts[1]);
                    return true;
                case "backdoor":
                    var action = string.Join(" ", parts.Skip(1));
                    Ui.Post(() => Display.WriteLine("backdoor: " + Activity.Backdoor(action)));
                    return true;
                case "wait":
                    return true;
                default:
                    Display.WriteLine(Program.Usage);
                    return false;
            }
        }

        bool WithItem(string[] parts, Func<ScreenItem, Delegate> action, Action<ScreenItem> run)
        {
            if (parts.Length < 2 || !int.TryParse(parts[1], out var number) || _screen == null || number < 1 || number > _screen.Items.Count)
            {
                Display.WriteLine("no line " + (parts.Length > 1 ? parts[1] : "") + " on screen");
                return false;
            }
            var item = _screen.Items[number - 1];
            if (action(item) == null)
            {
                Display.WriteLine("line " + number + " does not do that");
                return false;
            }
            run(item);
            return true;
        }

        /// <summary>
        /// Each tap reaches the single-tap recognizers; the last of <paramref name="taps"/> taps also reaches the
        /// recognizers that want that many.
        /// </summary>
        static void TapTimes(ScreenItem item, int taps)
        {
            for (var i = 0; i < taps; i++)
                item.Tap();
            if (taps > 1)
                item.MultiTap?.Invoke(taps);
        }

        /// <summary>
        /// The hardware back button: closes an open dialog or the open menu, else goes to the page in front (a
        /// modal page pops itself when nothing handles it).
        /// </summary>
        static void Back()
        {
            if (Dialogs.Answer(-1))
                return;
            var flyout = TextScreen.Flyout;
            if (flyout != null && flyout.IsPresented)
            {
                flyout.IsPresented = false;
                return;
            }
            var root = TextScreen.RootPage;
            if (root != null && !root.SendBackButtonPressed())
                Display.WriteLine("back not handled: the app goes to the background");
        }

        /// <summary>
        /// Waits until the app settles (the UI queue idle for 300 ms and no web page loading; with
        /// <paramref name="deep"/>, also no HTTP request or queued background work for a second), keeps Appearing
        /// and the web views up to date, then prints the screen.
        /// </summary>
        public ScreenSnapshot Show(bool deep)
        {
            var clock = Stopwatch.StartNew();
            var limit = TimeSpan.FromSeconds(deep ? 60 : 15);
            for (var round = 0; round < 20; round++)
            {
                WaitQuiet(TimeSpan.FromMilliseconds(deep ? 1000 : 300), deep, clock, limit);
                var changed = Ui.Invoke(() =>
                {
                    var appeared = TextScreen.UpdateAppearing();
                    TextScreen.AttachWebViews();
                    return appeared;
                });
                if (!changed && !WebViewLoader.IsLoading && Ui.IdleMilliseconds > 0)
                    break;
                if (clock.Elapsed > limit)
                    break;
            }
            _screen = Ui.Invoke(() => TextScreen.Render(IsLoading()));
            return _screen;
        }

        /// <summary>
        /// The app's loading indicator (UserInteractionService.ShowLoading/HideLoading) is on.
        /// </summary>
        bool IsLoading()
        {
            return Activity.Application?.Container.Resolve<IUserInteractionService>() is UserInteractionService interaction && interaction.IsLoading;
        }

        static void WaitQuiet(TimeSpan quiet, bool deep, Stopwatch clock, TimeSpan limit)
        {
            TimeSpan? quietSince = null;
            while (clock.Elapsed < limit)
            {
                var busy = WebViewLoader.IsLoading || (deep && (HttpActivity.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0));
                if (busy)
                    quietSince = null;
                else if (quietSince == null)
                    quietSince = clock.Elapsed;
                if (quietSince != null && clock.Elapsed - quietSince >= quiet && Ui.IdleMilliseconds >= quiet.TotalMilliseconds)
                    return;
                Thread.Sleep(20);
            }
        }
    }
}
