/*
 * Checks rules of the OSX layer through virtual pads and element classes: a replugged pad regains
 * its Rewired id, axis readings scale to plus or minus 65535, hat readings are centidegrees or -1,
 * a diagonal hat maps to two direction buttons plus hat axes, and environment variables filter
 * devices by vendor and product.
 */
using System;
using System.Linq;
using MacFrameworks;
using Xunit;

namespace Rewired.Tests {
    public class RuleTests : PadTest {
        [Fact]
        public void ReplugGetsItsOldIdEvenWhenANewPadIsOrderedFirst() {
            Start();
            uint a = VirtualGamepad.PlugIn(serial: "A", locationId: 5);
            Step();
            VirtualGamepad.Unplug(a);
            Step();
            // Cleared so only the connects from the second plug-in batch are checked.
            connected.Clear();
            // C has the lower location id, yet A must still get back id 0 and C takes the next
            // free id, 1.
            VirtualGamepad.PlugIn(serial: "C", locationId: 1);
            VirtualGamepad.PlugIn(serial: "A", locationId: 5);
            Step();

            // Sorting by serial keeps the check independent of the order the connect events fire.
            Assert.Equal(new[] { ("A", 0), ("C", 1) }, connected.Select(c => (c.hw_serialNumber, c.sourceJoystick.rewiredId)).OrderBy(t => t.Item1));
        }

        /// <summary>
        /// For 0..255, raw 255 maps to 65535 and raw 127, just under the midpoint, maps to 0; for
        /// the signed 16-bit range, -32768 maps to -65535 and 0 stays 0.
        /// </summary>
        [Theory]
        [InlineData(0, 255, 8, 255, 65535)]
        [InlineData(0, 255, 8, 127, 0)]
        [InlineData(-32768, 32767, 16, -32768, -65535)]
        [InlineData(-32768, 32767, 16, 0, 0)]
        public void AxisValuesScaleToPlusMinus65535(int min, int max, int bits, int raw, int expected) {
            var axis = new HidAxisElement(0, 1, 0x30, 0, bits, min, max, 0, 0, 0u, 0u, 0, false);
            // A negative raw value passes through its two's-complement bits as a uint.
            axis.RawValue = (uint)raw;
            Assert.Equal(expected, axis.Value);
        }

        /// <summary>
        /// Range 0..7 gives 45-degree steps, so raw 3 is 135 degrees, 13500; raw 8 lies outside the
        /// range and reads as centred, -1.
        /// </summary>
        [Theory]
        [InlineData(3, 13500)]
        [InlineData(8, -1)]
        public void HatValuesAreCentidegreesOrMinusOneWhenCentred(int raw, int expected) {
            var hat = new HidHatElement(0, 1, 0x39, 0, 4, 0, 7, 0, 0, 0u, 0u, 0);
            hat.RawValue = (uint)raw;
            Assert.Equal(expected, hat.Value);
        }

        [Fact]
        public void MapTurnsADiagonalHatIntoTwoDirectionsAndHatAxes() {
            Start();
            uint id = VirtualGamepad.PlugIn(buttons: 2, axes: 2);
            Step();
            // Raw 3 is the 135-degree diagonal, which the map splits into Right and Down.
            VirtualGamepad.SetHat(id, 3);
            Step();

            ControllerDataUpdater data = Pull(connected[0]);
            string[] names = connected[0].gameHardwareMap.buttonNames;
            // Keeps only the names of pressed buttons, in the map's button order.
            Assert.Equal(new[] { "Hat 0 Right", "Hat 0 Down" }, names.Where((n, i) => data.buttonValues[i]));
            // The two stick axes stay at 0 and the two hat axes read 1 and -1; rounding to two
            // places absorbs float error.
            Assert.Equal(new[] { 0f, 0f, 1f, -1f }, data.axisValues.Select(v => (float)Math.Round(v, 2)));
        }

        [Fact]
        public void IgnoreListsFilterDevicesByVendorAndProduct() {
            try {
                // Entries are vendor/product hex pairs, separated by a comma and a space.
                Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES", "0x1209/0x0002, 0x045e/0x028e");
                ControllerDeviceFilter.LoadIgnoreListsFromEnvironment();
                Assert.True(ControllerDeviceFilter.IsDeviceIgnored(0x1209, 2) && ControllerDeviceFilter.IsDeviceIgnored(0x045E, 0x028E));
                Assert.False(ControllerDeviceFilter.IsDeviceIgnored(0x1209, 1));
                Start();
                // Relies on the virtual pad's default vendor being 0x1209, so only productId 2
                // matches the ignore list.
                VirtualGamepad.PlugIn(serial: "ignored", productId: 2);
                VirtualGamepad.PlugIn(serial: "kept", productId: 1);
                Step();
                Assert.Equal("kept", Assert.Single(connected).hw_serialNumber);

                // With an except list set, 0x1209/3 is ignored because it is not listed, while
                // 0x1209/1 is kept; the test also expects 0x28DE/0x1142 to be kept.
                Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT", "0x1209/0x0001");
                ControllerDeviceFilter.LoadIgnoreListsFromEnvironment();
                Assert.True(ControllerDeviceFilter.IsDeviceIgnored(0x1209, 3));
                Assert.False(ControllerDeviceFilter.IsDeviceIgnored(0x1209, 1) || ControllerDeviceFilter.IsDeviceIgnored(0x28DE, 0x1142));
            } finally {
                // Setting null removes each variable, and the reload then leaves later tests with
                // no filter lists.
                Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES", null);
                Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT", null);
                ControllerDeviceFilter.LoadIgnoreListsFromEnvironment();
            }
        }
    }
}
