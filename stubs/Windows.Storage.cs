// Stand-in for the Windows Runtime API Windows.Storage (StorageFile and InMemoryRandomAccessStream).
// The package that gives .NET Framework this API is not served, so this small replacement holds
// only what the program calls. Its methods finish their work before they return.
using System.IO;
using System.Threading.Tasks;

namespace Windows.Storage {
    /// <summary>
    /// A file on disk, found by its full path.
    /// </summary>
    public sealed class StorageFile {
        public string Path { get; private set; }

        /// <summary>
        /// Throws FileNotFoundException when the file does not exist.
        /// </summary>
        public static Task<StorageFile> GetFileFromPathAsync(string path) {
            if (!File.Exists(path)) {
                throw new FileNotFoundException(path);
            }
            return Task.FromResult(new StorageFile { Path = path });
        }
    }
}

namespace Windows.Storage.Streams {
    /// <summary>
    /// A stream in memory that PdfPage.RenderToStreamAsync fills with one page as PNG.
    /// </summary>
    public sealed class InMemoryRandomAccessStream : MemoryStream {
    }
}
