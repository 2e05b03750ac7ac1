/*
 * Checks that a WINDOWPLACEMENT survives conversion to a hex string and back, and that a string of
 * the wrong length is refused.
 */
using System.Runtime.Serialization;
using Xunit;

namespace Honbaco.Tests {
    public class WindowPlacementTests {
        [Fact]
        public void HexStringRoundTripsEveryField() {
            var place = new WindowPlacement.WINDOWPLACEMENT();
            place.length = 44;
            place.flags = 2;
            place.showCmd = 3;
            // Negative coordinates make the round trip cover signed values.
            place.minPosition = new WindowPlacement.POINT(-1, -2);
            place.maxPosition = new WindowPlacement.POINT(5, 6);
            place.normalPosition = new WindowPlacement.RECT(10, 20, 810, 620);

            var back = WindowPlacement.WINDOWPLACEMENT.SetString(place.ToHexString());

            Assert.Equal(place, back);
        }

        [Fact]
        public void SetStringRejectsAWrongLength() {
            string hex = new WindowPlacement.WINDOWPLACEMENT().ToHexString();

            // Bytes in the string are joined by dashes, so dropping three characters removes one
            // byte and appending "-00" adds one; neither length matches the struct.
            Assert.Throws<SerializationException>(() => WindowPlacement.WINDOWPLACEMENT.SetString(hex.Substring(3)));
            Assert.Throws<SerializationException>(() => WindowPlacement.WINDOWPLACEMENT.SetString(hex + "-00"));
        }
    }
}
