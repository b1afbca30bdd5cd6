// Stand-ins for the Android start's device services (WELTANEX.Mobile.Droid.Platform): NativeViewerService, Platform.BaseUrl,
// AndroidSupportedFileExtensions, SleepModeService, DeviceInfoServiceImplementation and CookieCutter, as plain
// versions for this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Prism.Navigation;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Services;

namespace DeviceHost
{
    /// <summary>
    /// Where the device would hand the document to another app, reports the file and its type on the screen:
    /// "device viewer: PATH (MIME)".
    /// </summary>
    public class NativeViewerService : INativeViewerService
    {
        static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "pdf", "application/pdf" },
            { "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" }, { "png", "image/png" }, { "gif", "image/gif" },
            { "bmp", "image/bmp" }, { "tif", "image/tiff" }, { "tiff", "image/tiff" },
            { "txt", "text/plain" }, { "csv", "text/csv" }, { "htm", "text/html" }, { "html", "text/html" },
            { "xml", "text/xml" }, { "json", "application/json" }, { "zip", "application/zip" },
            { "doc", "application/msword" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "ppt", "application/vnd.ms-powerpoint" },
            { "pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { "dwg", "image/vnd.dwg" }, { "dxf", "image/vnd.dxf" }
        };

        readonly INativeViewerFileHelper _fileHelper;

        public NativeViewerService(INativeViewerFileHelper fileHelper)
        {
            _fileHelper = fileHelper;
        }

        public async Task OpenDocumentAsync(INavigationParameters parameters)
        {
            var path = await _fileHelper.PrepareFileForOpeningAsync(parameters);
            Display.WriteLine("device viewer: " + path + " (" + MimeType(path) + ")");
        }

        public static string MimeType(string path)
        {
            var extension = Path.GetExtension(path ?? string.Empty).TrimStart('.');
            return MimeTypes.TryGetValue(extension, out var mime) ? mime : "application/octet-stream";
        }
    }

    /// <summary>
    /// The folder that holds the app's bundled pages (licences.html): the Assets folder beside this program, as a
    /// file URL ending in "/".
    /// </summary>
    public class BaseUrl : IBaseUrl
    {
        public string Get()
        {
            return new Uri(Path.Combine(AppContext.BaseDirectory, "Assets") + Path.DirectorySeparatorChar).AbsoluteUri;
        }
    }

    /// <summary>
    /// The same extensions as the shared defaults.
    /// </summary>
    public class DesktopSupportedFileExtensions : DefaultSupportedFileExtensions
    {
    }

    /// <summary>
    /// Nothing here goes to sleep: runs the task and hands back its result.
    /// </summary>
    public class SleepModeService : ISleepModeService
    {
        public Task<T> DoWithoutSleepAsync<T>(Func<Task<T>> task)
        {
            return task();
        }
    }

    /// <summary>
    /// The time in the current culture's short time format.
    /// </summary>
    public class DeviceInfoService : IDeviceInfoService
    {
        public string ConvertToDeviceTimeFormat(DateTime inputDateTime)
        {
            return inputDateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Clears the headless browser's cookies.
    /// </summary>
    public class CookieCutter : ICookieCutter
    {
        public void ClearCookies()
        {
            HeadlessBrowser.ClearCookies();
        }
    }
}
