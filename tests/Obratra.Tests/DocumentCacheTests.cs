/*
 * Tests DocumentCache<Document> against a fake delegate. The delegate supplies a per-test temp
 * folder, an offline switch and generated file contents, and it records every fetch. The cache
 * asks the delegate for a stream only when a file is not already on disk, and the Fetched list
 * lets tests count those requests. Dispose deletes the folder after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obratra.Mobile.DocumentCache;
using Xunit;

namespace Obratra.Tests
{
    public class DocumentCacheTests : IDisposable
    {
        class FakeDelegate : IDocumentCacheDelegate<Document>
        {
            public string Folder;
            public bool Offline;
            /// <summary>
            /// Each FileId passed to GetDocumentStreamAsync, in call order.
            /// </summary>
            public List<Guid> Fetched = new List<Guid>();
            /// <summary>
            /// Each fetched file is this many bytes long, because ASCII encodes one byte per
            /// character; the size-bound test relies on this.
            /// </summary>
            public int FileSize = 100;

            public bool IsOffline() => Offline;
            public string GetCacheFolderPath() => Folder;

            public Task<Stream> GetDocumentStreamAsync(Document document)
            {
                Fetched.Add(document.FileId);
                // The content is the 32-character hex FileId padded with dots to FileSize, so a
                // reader can tell which document a file holds.
                var bytes = Encoding.ASCII.GetBytes(document.FileId.ToString("N").PadRight(FileSize, '.'));
                return Task.FromResult<Stream>(new MemoryStream(bytes));
            }
        }

        /// <summary>
        /// A new instance per test means each test gets its own cache folder.
        /// </summary>
        readonly FakeDelegate _delegate = new FakeDelegate { Folder = Path.Combine(Path.GetTempPath(), "obratra-cache-" + Guid.NewGuid().ToString("N")) };

        public void Dispose()
        {
            if (Directory.Exists(_delegate.Folder))
                Directory.Delete(_delegate.Folder, true);
        }

        static Document NewDocument() => new Document { FileId = Guid.NewGuid(), Extension = "pdf" };

        [Fact]
        public async Task FirstReadFetchesThroughDelegate_LaterReadsComeFromDisk()
        {
            var cache = new DocumentCache<Document>(_delegate, new DocumentCacheOptions());
            var doc = NewDocument();

            Assert.False(await cache.IsFileCached(doc));
            var path = await cache.GetFilePathAsync(doc);
            // The cached file is named FileId (hyphenated form) plus "." plus Extension, inside
            // the delegate's folder.
            Assert.Equal(Path.Combine(_delegate.Folder, doc.FileId + ".pdf"), path);
            Assert.True(await cache.IsFileCached(doc));

            using (var stream = await cache.GetFileStreamAsync(doc))
            using (var reader = new StreamReader(stream))
                Assert.StartsWith(doc.FileId.ToString("N"), reader.ReadToEnd());
            // Only one fetch happened, so the stream read was served from disk.
            Assert.Equal(new[] { doc.FileId }, _delegate.Fetched);
        }

        [Fact]
        public async Task Offline_UncachedRaisesDocumentNotCached_CachedIsStillServed()
        {
            var cache = new DocumentCache<Document>(_delegate, new DocumentCacheOptions());
            var cached = NewDocument();
            await cache.GetFilePathAsync(cached);
            // The delegate goes offline only after one document has been cached.
            _delegate.Offline = true;

            // An uncached document requested while offline raises the exception instead of calling
            // the delegate.
            await Assert.ThrowsAsync<DocumentNotCachedException>(() => cache.GetFileStreamAsync(NewDocument()));
            Assert.True(File.Exists(await cache.GetFilePathAsync(cached)));
            // The only fetch is the one from before going offline.
            Assert.Single(_delegate.Fetched);
        }

        [Fact]
        public async Task PastSizeBound_LeastRecentlyAccessedFileIsRemoved()
        {
            // Each file is 100 bytes. Two files fit in 250 bytes, but a third makes 300, so one
            // file must be removed.
            var cache = new DocumentCache<Document>(_delegate, new DocumentCacheOptions { MaxCacheSizeInBytes = 250 });
            Document a = NewDocument(), b = NewDocument(), c = NewDocument();

            await cache.GetFilePathAsync(a);
            Thread.Sleep(20);
            await cache.GetFilePathAsync(b);
            Thread.Sleep(20);
            // Reading a again makes b the least recently accessed file; the sleeps keep the access
            // times apart.
            await cache.GetFilePathAsync(a);
            Thread.Sleep(20);
            await cache.GetFilePathAsync(c);

            Assert.True(await cache.IsFileCached(a));
            // The cache evicts b, because a was read after it and c was just added.
            Assert.False(await cache.IsFileCached(b));
            Assert.True(await cache.IsFileCached(c));
        }
    }
}
