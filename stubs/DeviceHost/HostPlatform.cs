// Stand-in for the Android platform of Xamarin.Forms (what Forms.Init installs on a device): the platform services,
// the UI thread with its message queue, the device info (a phone) and the application's isolated storage.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceHost
{
    /// <summary>
    /// Installs the platform once per process. After Install, Device.BeginInvokeOnMainThread queues work on
    /// <see cref="Ui"/>, and code running there sees IsInvokeRequired false and a SynchronizationContext that
    /// brings awaits back to it.
    /// </summary>
    public static class HostPlatform
    {
        static readonly object Sync = new object();

        public static UiThread Ui { get; private set; }

        /// <summary>
        /// Raised when the app asks the platform to quit (Application.Quit / QuitApplication).
        /// </summary>
        public static event EventHandler QuitRequested;

        /// <summary>
        /// Installs the platform services; <paramref name="dataDirectory"/> holds the isolated storage (by default a
        /// folder under the temporary directory).
        /// </summary>
        public static void Install(string dataDirectory = null)
        {
            lock (Sync)
            {
                if (Ui != null)
                    return;
                var storage = Path.Combine(dataDirectory ?? Path.Combine(Path.GetTempPath(), "WELTANEX.DeviceHost"), "IsolatedStorage");
                Ui = new UiThread();
                Device.PlatformServices = new HostPlatformServices(Ui, storage);
                Device.Info = new HostDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
            }
        }

        internal static void OnQuitRequested()
        {
            QuitRequested?.Invoke(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The single UI thread: runs queued work one item at a time, in order.
    /// </summary>
    public sealed class UiThread
    {
        readonly Queue<Action> _queue = new Queue<Action>();
        readonly object _lock = new object();
        readonly Thread _thread;
        readonly Stopwatch _clock = Stopwatch.StartNew();
        bool _running;
        long _lastActivity;

        /// <summary>
        /// An exception that escaped a work item (on a device, it would end the app). Without a handler it is
        /// written to standard error and the loop goes on.
        /// </summary>
        public event EventHandler<Exception> UnhandledException;

        public UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public void Post(Action action)
        {
            lock (_lock)
            {
                _queue.Enqueue(action);
                _lastActivity = _clock.ElapsedMilliseconds;
                Monitor.Pulse(_lock);
            }
        }

        /// <summary>
        /// Runs <paramref name="func"/> on the UI thread and waits for its result (inline when already there).
        /// </summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action)
        {
            Invoke(() =>
            {
                action();
                return true;
            });
        }

        public Task<T> InvokeAsync<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }

        /// <summary>
        /// How long the queue has been empty with nothing running; 0 while work is queued or running.
        /// </summary>
        public long IdleMilliseconds
        {
            get
            {
                lock (_lock)
                    return _queue.Count > 0 || _running ? 0 : Math.Max(1, _clock.ElapsedMilliseconds - _lastActivity);
            }
        }

        /// <summary>
        /// Waits until the queue has been empty, with nothing running, for <paramref name="quiet"/>, or until
        /// <paramref name="timeout"/> has passed; false on timeout.
        /// </summary>
        public bool WaitForIdle(TimeSpan quiet, TimeSpan timeout)
        {
            var start = _clock.ElapsedMilliseconds;
            while (true)
            {
                lock (_lock)
                {
                    if (_queue.Count == 0 && !_running && _clock.ElapsedMilliseconds - _lastActivity >= quiet.TotalMilliseconds)
                        return true;
                }
                if (_clock.ElapsedMilliseconds - start >= timeout.TotalMilliseconds)
                    return false;
                Thread.Sleep(20);
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext(this));
            while (true)
            {
                Action action;
                lock (_lock)
                {
                    while (_queue.Count == 0)
                        Monitor.Wait(_lock);
                    action = _queue.Dequeue();
                    _running = true;
                }
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    var handler = UnhandledException;
                    if (handler != null)
                        handler(this, ex);
                    else
                        Console.Error.WriteLine("unhandled exception on the UI thread: " + ex);
                }
                finally
                {
                    lock (_lock)
                    {
                        _running = false;
                        _lastActivity = _clock.ElapsedMilliseconds;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The UI thread's synchronization context: awaits that start on the UI thread continue there.
    /// </summary>
    sealed class UiSynchronizationContext : SynchronizationContext
    {
        readonly UiThread _ui;

        public UiSynchronizationContext(UiThread ui)
        {
            _ui = ui;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _ui.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            _ui.Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    sealed class HostPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        readonly UiThread _ui;
        readonly string _storage;

        public HostPlatformServices(UiThread ui, string storage)
        {
            _ui = ui;
            _storage = storage;
        }

        public bool IsInvokeRequired => !_ui.IsCurrent;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            _ui.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new HostTicker(_ui);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var sb = new StringBuilder();
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 18;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(100, 20));
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new HostIsolatedStorage(_storage);
        }

        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("open " + uri);
        }

        public void QuitApplication()
        {
            HostPlatform.OnQuitRequested();
        }

        /// <summary>
        /// Calls back on the UI thread every <paramref name="interval"/> until the callback returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _ui.Post(() =>
            {
                if (!callback())
                    timer.Dispose();
                else
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
            }), null, interval, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>
    /// Animation ticker: a 16 ms frame timer whose signals run on the UI thread.
    /// </summary>
    sealed class HostTicker : Ticker
    {
        readonly UiThread _ui;
        Timer _timer;

        public HostTicker(UiThread ui)
        {
            _ui = ui;
        }

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => _ui.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    sealed class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }

    /// <summary>
    /// A 1080x1920 phone at 3x.
    /// </summary>
    sealed class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// The application's isolated storage: a folder on this machine.
    /// </summary>
    sealed class HostIsolatedStorage : IIsolatedStorageFile
    {
        readonly string _root;

        public HostIsolatedStorage(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path)
        {
            return Path.Combine(_root, path);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Full(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(File.Open(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }
    }
}
