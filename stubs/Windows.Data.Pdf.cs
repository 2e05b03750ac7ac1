// Stand-in for the Windows Runtime API Windows.Data.Pdf (PdfDocument, PdfPage). The package that
// gives .NET Framework this API is not served, so this small replacement counts and renders the
// pages through the PDFtoImage package (PDFium). Its methods finish their work before they return.
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Windows.Data.Pdf {
    public sealed class PdfDocument {
        private byte[] data;
        public uint PageCount { get; private set; }

        /// <summary>
        /// Reads the whole file. A file that is not a readable PDF throws.
        /// </summary>
        public static Task<PdfDocument> LoadFromFileAsync(StorageFile file) {
            PdfDocument document = new PdfDocument();
            document.data = File.ReadAllBytes(file.Path);
            document.PageCount = (uint)PDFtoImage.Conversion.GetPageCount(document.data);
            return Task.FromResult(document);
        }

        /// <summary>
        /// index starts at 0.
        /// </summary>
        public PdfPage GetPage(uint index) {
            return new PdfPage(data, index);
        }
    }

    public sealed class PdfPage {
        private readonly byte[] data;
        private readonly uint index;

        internal PdfPage(byte[] data, uint index) {
            this.data = data;
            this.index = index;
        }

        /// <summary>
        /// Writes the page as PNG into the stream and leaves the stream at its start.
        /// </summary>
        public Task RenderToStreamAsync(InMemoryRandomAccessStream outputStream) {
            PDFtoImage.Conversion.SavePng(outputStream, data, null, (int)index);
            outputStream.Position = 0;
            return Task.CompletedTask;
        }
    }
}
