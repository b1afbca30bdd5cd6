// Stand-in for the CALVINO server (web API) and its sign-in server: start-up, bound to 127.0.0.1.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace CalvinoServer
{
    public static class CalvinoServerHost
    {
        private static WebApplication _app;

        /// <summary>
        /// Starts the server on http://127.0.0.1:port, answering from the data folder (calvino.json
        /// and the files it names). Returns the base address.
        /// </summary>
        public static Uri Start(int port, string dataDir)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Logging.ClearProviders();
            var app = builder.Build();

            var store = new DataStore(dataDir);
            var tokens = new TokenStore(store);
            SignInRoutes.Map(app, store, tokens);
            ApiRoutes.Map(app, store, tokens);

            app.StartAsync().GetAwaiter().GetResult();
            _app = app;
            return new Uri("http://127.0.0.1:" + port + "/");
        }

        public static async Task StopAsync()
        {
            if (_app == null)
                return;
            await _app.StopAsync();
            await _app.DisposeAsync();
            _app = null;
        }

        public static async Task Main(string[] args)
        {
            int port = 5080;
            string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--data") dataDir = args[i + 1];
            }

            var address = Start(port, dataDir);
            Console.WriteLine("CALVINO stand-in server listening on " + address + " (Ctrl+C to stop)");
            await _app.WaitForShutdownAsync();
        }
    }
}
