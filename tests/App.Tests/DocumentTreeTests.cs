/*
 * Drives the app through the Device helper to check the document tree: the enterprise list, a
 * folder's rows and breadcrumbs, refresh and filter, opening documents in their viewers, document
 * details, and a virtual container's refresh. Most tests sign in, tap down by row text through
 * enterprise, site, project and folder, and call Settle after each tap so background loads finish
 * before the next screen is read. Assertions read either the screen snapshot's item texts or the
 * page's binding context. App services are resolved from the running Prism container to change
 * data behind the screen. Loss of network is simulated through Connectivity.NetworkAccess, which
 * is always restored in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Repositories;
using CALVINO.DataAccess.Services;
using DeviceHost;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Syncfusion.SfPdfViewer.XForms;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Services;
using WELTANEX.Mobile.Application.ViewModels;
using WELTANEX.Mobile.Application.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace App.Tests
{
    public class DocumentTreeTests
    {
        /// <summary>
        /// Container ids handed straight to the services; Drawings is the folder that OpenDrawings
        /// reaches, since a document created under it shows there after a pull.
        /// </summary>
        static readonly Guid Drawings = new Guid("40000000-0000-0000-0000-000000000001");
        static readonly Guid ReviewPack = new Guid("40000000-0000-0000-0000-000000000004");

        /// <summary>
        /// Resolves from the running Prism application's container, so data written through the
        /// result lands in the stores the app itself reads.
        /// </summary>
        static T Resolve<T>() => PrismApplicationBase.Current.Container.Resolve<T>();

        /// <summary>
        /// Expected bytes come from data/files beside the tests, inside the same data folder that
        /// Device starts the server on.
        /// </summary>
        static byte[] DataFile(string name) => File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "files", name));

        /// <summary>
        /// Keeps only grid row items and strips the 10-character "grid row: " prefix, so "grid row:
        /// Riverside Site - - -" yields "Riverside Site - - -".
        /// </summary>
        static string[] Rows(ScreenSnapshot screen) =>
            screen.Items.Where(i => i.Text.StartsWith("grid row: ")).Select(i => i.Text.Substring(10)).ToArray();

        /// <summary>
        /// Each line is tapped by its text, then Settle waits, because the next line only appears
        /// once the tapped container has loaded.
        /// </summary>
        static void Open(Device device, params string[] lines)
        {
            foreach (var line in lines)
            {
                device.Do("tap", line);
                device.Settle();
            }
        }

        /// <summary>
        /// Signs in, then walks from the enterprise list down to the Drawings folder, where the
        /// later tests start.
        /// </summary>
        static void OpenDrawings(Device device)
        {
            device.SignIn();
            Open(device, "Northwind Construction", "Riverside Site", "Riverside Tower", "Drawings");
        }

        /// <summary>
        /// On a fresh cache the enterprise list comes from the server through the sync queue and the reload; a cached
        /// list shows at once (offline nothing is asked), and the server's list replaces it; tapping one opens its tree.
        /// </summary>
        [Fact]
        public void EnterprisesShowTheCacheAtOnceThenTheServersListAndOpenTheTree()
        {
            using (var device = new Device())
            {
                var screen = device.SignIn();
                Assert.Contains("Harbor Estates", screen.Text);
                // Writes an enterprise straight into the local container cache under the
                // enterprise parent id, so it exists in the cache but not on the server.
                Resolve<IContainerRepository>().InsertOrUpdateAsync(new ContainerModel
                {
                    ID = Guid.NewGuid(), ParentContainerID = Resolve<IContainerService>().EnterpriseParentId,
                    Name = "Gone Holdings", ContainerType = ContainerType.Enterprise
                }).Wait();
                try
                {
                    // With the network off, Change enterprise can only show the cache, so the
                    // cache-only enterprise must appear.
                    Connectivity.NetworkAccess = NetworkAccess.None;
                    device.Do("menu");
                    Assert.Contains("Gone Holdings", device.Do("tap", "row: Change enterprise").Text);
                }
                finally
                {
                    Connectivity.NetworkAccess = NetworkAccess.Internet;
                }
                // Back online, the cached list shows first and Settle lets the server's list
                // replace it, which drops the cache-only entry.
                device.Do("menu");
                device.Do("tap", "row: Change enterprise");
                screen = device.Settle();
                Assert.DoesNotContain("Gone Holdings", screen.Text);
                Assert.Contains("Northwind Construction", screen.Text);

                // An enterprise opens the phone tree page; its only row is the site, with dashes
                // where a document would show revision, date and size.
                Assert.IsType<DocumentTreePhone>(device.Do("tap", "Northwind Construction").Page);
                Assert.Equal(new[] { "Riverside Site - - -" }, Rows(device.Settle()));
            }
        }

        /// <summary>
        /// A folder's rows: folders by name, then documents newest first, with revision, date and size; breadcrumbs
        /// from the enterprise down; pull to refresh shows what the server has since; the filter narrows the rows; a
        /// breadcrumb goes up and back comes back.
        /// </summary>
        [Fact]
        public void TreeListsSortsFiltersRefreshesAndGoesUpAndBack()
        {
            using (var device = new Device())
            {
                OpenDrawings(device);
                // The view model is read to check order and fields that the rows do not show.
                var tree = (DocumentTreeViewModel)device.Screen.Page.BindingContext;
                Assert.Equal(new[] { "Archive", "Superseded", "Meeting minutes", "Site photo", "Ground floor plan", "Door schedule" },
                    tree.Children.Select(c => c.Name));
                // Index 4 is Ground floor plan in the order asserted just above.
                var plan = tree.Children[4];
                Assert.Equal(("B", "600 B", "For review", "Sam Site"), (plan.Revision, plan.Size, plan.Status, plan.Author));
                // A document row joins name, revision, revised date and size with spaces; the date
                // is taken from the item so the test does not fix a date format.
                Assert.Equal("Ground floor plan B " + plan.DateRevised + " 600 B", Rows(device.Screen)[4]);
                // Breadcrumbs are the "tap: " items; here the enterprise name is shortened to its
                // first 17 characters followed by "...".
                Assert.Equal(new[] { "Northwind Constru...", "Riverside Site", "Riverside Tower", "Drawings" },
                    device.Screen.Items.Where(i => i.Text.StartsWith("tap: ")).Select(i => i.Text.Substring(5)));

                // Creates the document on the server through the data service, not through the
                // screen; a plain Settle does not reload it, so it stays hidden until the pull.
                Resolve<IDocumentDataService>().CreateDocument(Drawings, new CreateDocumentModel { Name = "Pour record" }, CancellationToken.None).Wait();
                Assert.DoesNotContain("Pour record", device.Settle().Text);
                device.Do("pull");
                Assert.Contains("Pour record", device.Settle().Text);

                // The search icon reveals the filter entry, which is then found by its "search:"
                // prefix and typed into by its number.
                device.Do("tap", "search.svg");
                var search = device.Screen.Items.First(i => i.Text.StartsWith("search:")).Number;
                device.Do("type " + search + " photo");
                // Only the first 10 characters, the length of "Site photo", are compared, so the
                // revision, date and size after the name do not matter.
                Assert.Equal(new[] { "Site photo" }, Rows(device.Screen).Select(r => r.Substring(0, 10)));

                // The breadcrumb is tapped by its full "tap: " text so the match cannot hit a row
                // that also contains "Riverside Site".
                device.Do("tap", "tap: Riverside Site");
                Assert.Equal(new[] { "Riverside Tower - - -" }, Rows(device.Settle()));
                device.Do("back");
                Assert.Contains("label: Drawings", device.Settle().Text);
            }
        }

        /// <summary>
        /// Tapping a row opens the document, fetched into the document cache once: the PDF is loaded into the PDF
        /// viewer, the image is shown from the cached file (again offline), the text file goes to the device viewer;
        /// a long press offers the external viewer, which opens the PDF there.
        /// </summary>
        [Fact]
        public void DocumentsOpenInTheirViewersFromTheDocumentCache()
        {
            // Display.Out is swapped for a writer the test can read, since the device viewer
            // reports the file it was handed there; Synchronized keeps writes from several threads
            // from interleaving inside the writer.
            var display = new StringWriter();
            var console = Display.Out;
            Display.Out = TextWriter.Synchronized(display);
            try
            {
                using (var device = new Device())
                {
                    OpenDrawings(device);
                    var page = device.Do("tap", "Ground floor plan").Page;
                    device.Settle();
                    // The PDF viewer's loaded document must equal the shipped file byte for byte.
                    Assert.Equal(DataFile("ground-floor-plan.pdf"), page.FindByName<SfPdfViewer>("pdfViewerControl").LoadedDocument.ToArray());
                    device.Do("back");

                    page = device.Do("tap", "Site photo").Page;
                    device.Settle();
                    var image = ((FileWebViewViewModel)page.BindingContext).CurrentImage;
                    // The image path must lie under DocumentCache in the app data folder, which
                    // shows the file was cached to disk before it was shown.
                    Assert.StartsWith(Path.Combine(FileSystem.AppDataDirectory, "DocumentCache"), image);
                    Assert.Equal(DataFile("site-photo.png"), File.ReadAllBytes(image));
                    Assert.Contains("image viewer: (image from a stream)", device.Screen.Text);
                    device.Do("back");

                    device.Do("tap", "Meeting minutes");
                    device.Settle();
                    // The text document reaches the device viewer as its cached path with the
                    // text/plain MIME type.
                    Assert.Contains("device viewer: " + Path.Combine(FileSystem.AppDataDirectory, "DocumentCache", "62000000-0000-0000-0000-000000000005.txt") + " (text/plain)", display.ToString());

                    device.Do("hold", "Ground floor plan");
                    Assert.Contains("choose 1: Information", device.Screen.Text);
                    device.Do("choose 2");
                    device.Settle();
                    // Only the tail of the cached file name is matched, leaving the rest of the id
                    // open.
                    Assert.Contains("-0000-000000000002.pdf (application/pdf)", display.ToString());

                    try
                    {
                        Connectivity.NetworkAccess = NetworkAccess.None;
                        page = device.Do("tap", "Site photo").Page;
                        // Offline, the image opens from the same cached path, so no fetch is
                        // needed.
                        Assert.Equal(image, ((FileWebViewViewModel)page.BindingContext).CurrentImage);
                    }
                    finally
                    {
                        Connectivity.NetworkAccess = NetworkAccess.Internet;
                    }
                }
            }
            finally
            {
                // Restores the host's writer even when a step above throws.
                Display.Out = console;
            }
        }

        /// <summary>
        /// Information from a document's long press shows that document's details: name, dates, size, workflows.
        /// </summary>
        [Fact]
        public void InformationShowsTheDocumentsDetails()
        {
            using (var device = new Device())
            {
                OpenDrawings(device);
                device.Do("hold", "Ground floor plan");
                var page = device.Do("choose 1").Page;
                var screen = device.Settle();
                Assert.IsType<DocumentDetails>(page);
                var details = (DocumentDetailsViewModel)page.BindingContext;
                Assert.Equal("Ground floor plan", details.DocumentName);
                // Only the start is compared, the short date for that day in the current culture,
                // so anything after it does not matter.
                Assert.StartsWith(new DateTime(2024, 3, 14).ToString("d"), details.DateCreated);
                Assert.StartsWith(new DateTime(2024, 3, 14).ToString("d"), details.DateRevised);
                Assert.Equal("600 B", details.Size);
                Assert.Contains("label: Design review", screen.Text);
            }
        }

        /// <summary>
        /// A document with no file id gave the device viewer an EmptyFileIdException, which crashed the app; it now
        /// gives the EmptyFileId message.
        /// </summary>
        [Fact]
        public void DocumentWithoutAFileGivesTheEmptyFileIdMessage()
        {
            using (var device = new Device())
            {
                OpenDrawings(device);
                // Do also asserts that no crash was recorded, so this checks both the message and
                // that the app stayed up.
                Assert.Contains("alert: Information - This document has no file.", device.Do("tap", "Door schedule").Text);
            }
        }
    
        /// <summary>
        /// The review pack's (a dynamic virtual container's) contents are asked for, then a folder's, before the queue
        /// runs: the pack's refresh still caches its documents as attachments.
        /// </summary>
        [Fact]
        public void VirtualContainerRefreshCachesItsAttachmentsWhenAFolderWasAskedForAfterIt()
        {
            using (var device = new Device())
            {
                device.SignIn();
                // Holds queued requests so the test fixes their order: both contents requests are
                // queued before either callback runs.
                var queue = new HeldSyncService();
                // A separate ContainerService built from the app's own services, with only the
                // sync queue swapped for the held one.
                var service = new ContainerService(Resolve<IContainerDataService>(), Resolve<IContainerRepository>(), Resolve<IDocumentSummaryRepository>(),
                    Resolve<IAttachmentSummaryRepository>(), Resolve<IFavouriteRepository>(), queue, Resolve<IEventAggregator>());
                service.GetContainerContentsWithNetworkUpdateAsync(ReviewPack, ContainerType.DynamicVirtualContainer, CancellationToken.None).Wait();
                service.GetContainerContentsWithNetworkUpdateAsync(Drawings, ContainerType.DocumentFolder, CancellationToken.None).Wait();
                // Runs the held requests in the order they were added, each finishing before the
                // next starts.
                foreach (var request in queue.Requests)
                    request().Wait();

                // After both callbacks, the pack's cached contents must still hold its two
                // documents.
                Assert.Equal(2, service.GetContainerContentsAsync(ReviewPack, ContainerType.DynamicVirtualContainer, CancellationToken.None).Result.Documents.Count());
            }
        }

        /// <summary>A sync queue that holds its requests until the test runs them.</summary>
        sealed class HeldSyncService : ISyncService
        {
            public readonly List<Func<Task>> Requests = new List<Func<Task>>();

            /// <summary>
            /// Each entry fetches the data, then passes it with the container id to the callback;
            /// the token is captured when queued and used when the test runs the entry.
            /// </summary>
            public void AddContainerRequest<T>(Guid containerId, Func<CancellationToken, Task<T>> dataRequest, Func<Guid, T, Task> updatedDataCallback, CancellationToken cancellationToken) =>
                Requests.Add(async () => await updatedDataCallback(containerId, await dataRequest(cancellationToken)));

            /// <summary>
            /// Nothing to clear or process on its own: the test runs Requests itself.
            /// </summary>
            public Task ClearAllRequests() => Task.CompletedTask;

            public Task ProcessSingleRequest() => Task.CompletedTask;

            /// <summary>
            /// No listener is started, so nothing in the queue ever runs unless the test runs it.
            /// </summary>
            public void StartRequestStackListener()
            {
            }
        }
    }
}
