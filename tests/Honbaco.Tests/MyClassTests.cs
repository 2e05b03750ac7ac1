/*
 * Checks MyClass's path, extension and Base64 helpers against fixed inputs.
 */
using System;
using Xunit;

namespace Honbaco.Tests {
    public class MyClassTests {
        [Fact]
        public void GetParentPrefersForwardSlashAndIsEmptyWithoutSeparator() {
            // The last forward slash wins over a later backslash: cutting at "a\b/" leaves "a\b".
            Assert.Equal(@"a\b", MyClass.getParent(@"a\b/c\d.jpg"));
            Assert.Equal(@"C:\book", MyClass.getParent(@"C:\book\01.jpg"));
            // A name with no separator has no parent and gives an empty string.
            Assert.Equal("", MyClass.getParent("01.jpg"));
        }

        [Fact]
        public void CheckImageFileMatchesCaseInsensitivelyAndOnlyTiff() {
            Assert.Equal(1, MyClass.checkImageFile(@"C:\book\01.JPG"));
            Assert.Equal(1, MyClass.checkImageFile("a.tiff"));
            // Only the four-letter ".tiff" counts; ".tif" gives 0.
            Assert.Equal(0, MyClass.checkImageFile("a.tif"));
            Assert.Equal(0, MyClass.checkImageFile("a.pdf"));
        }

        [Fact]
        public void CheckCompressFileKnowsTheArchiveKinds() {
            foreach (string name in new[] { "a.zip", "a.RAR", "a.7z", "a.gz", "a.tar", "a.cbz" }) {
                Assert.Equal(1, MyClass.checkCompressFile(name));
            }
            Assert.Equal(0, MyClass.checkCompressFile("a.pdf"));
        }

        [Fact]
        public void Base64RoundTripsUtf8AndTakesNullAsEmpty() {
            Assert.Equal("本箱", MyClass.Base64Decode(MyClass.Base64Encode("本箱")));
            // Null goes both ways as an empty string rather than throwing.
            Assert.Equal("", MyClass.Base64Encode(null));
            Assert.Equal("", MyClass.Base64Decode(null));
            // "#" is not a Base64 character, so decoding throws instead of returning empty.
            Assert.Throws<FormatException>(() => MyClass.Base64Decode("#"));
        }
    }
}
