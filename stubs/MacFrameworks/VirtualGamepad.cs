// Stand-in for the macOS frameworks: the host's controls of the virtual gamepads behind the IOKit HID stand-in.
using System;
using System.Runtime.InteropServices;

namespace MacFrameworks
{
    public readonly record struct ForceFeedbackState(bool Playing, int EffectsCreated, int Magnitude, uint Gain);

    public static class VirtualGamepad
    {
        public const int AxisMax = 255;
        public const int HatCentered = 8;
        private static readonly int[] axisUsages = { 0x30, 0x31, 0x33, 0x34, 0x32, 0x35, 0x36, 0x37 };

        static VirtualGamepad()
        {
            MacFrameworksLibrary.MapFrameworkPaths(typeof(VirtualGamepad).Assembly);
        }

        /// <summary>Unplugs every pad silently, drops pending callbacks, clears the power and activity records.</summary>
        public static void Reset() => vhid_reset();

        /// <summary>Plugs a pad in (X, Y, Rx, Ry, Z, Rz... axes, page-9 buttons, a hat); returns its IOKit service id.</summary>
        public static uint PlugIn(string product = "Virtual Gamepad", string manufacturer = "Football Drama", string serial = "",
            int vendorId = 0x1209, int productId = 0x0001, int locationId = 0, int buttons = 12, int axes = 4, bool hat = true)
            => vhid_plug(product, manufacturer, serial, vendorId, productId, locationId, buttons, axes, hat ? 1 : 0);

        public static bool Unplug(uint id) => vhid_unplug(id) != 0;

        /// <summary>Sets an input element by usage page / usage; false if the pad or element is unknown.</summary>
        public static bool SetValue(uint id, int usagePage, int usage, long value) => vhid_set_value(id, (uint)usagePage, (uint)usage, value) != 0;

        public static bool SetButton(uint id, int index, bool down) => SetValue(id, 9, index + 1, down ? 1 : 0);

        /// <summary>Axis by index (0 X, 1 Y, 2 Rx, 3 Ry, ...), value -1..1.</summary>
        public static bool SetAxis(uint id, int index, float value)
            => SetAxisRaw(id, index, (int)MathF.Round((Math.Clamp(value, -1f, 1f) + 1f) * 0.5f * AxisMax));

        public static bool SetAxisRaw(uint id, int index, int raw)
            => index >= 0 && index < axisUsages.Length && SetValue(id, 1, axisUsages[index], raw);

        /// <summary>Hat direction 0 (up) .. 7 clockwise, -1 centred.</summary>
        public static bool SetHat(uint id, int direction) => SetValue(id, 1, 0x39, direction is >= 0 and <= 7 ? direction : HatCentered);

        /// <summary>Queues an input report to the pad's open, scheduled report readers; returns how many.</summary>
        public static int SendInputReport(uint id, uint reportId, byte[] report) => vhid_send_input_report(id, reportId, report, report.Length);

        /// <summary>Delivers the queued run-loop callbacks now, on this thread; returns how many ran.</summary>
        public static int Pump() => vhid_pump();

        /// <summary>The last report written with IOHIDDeviceSetReport, or null.</summary>
        public static byte[] LastOutputReport(uint id, out uint reportId)
        {
            long n = vhid_output_report(id, out reportId, null, 0);
            if (n < 0) return null;
            var bytes = new byte[n];
            vhid_output_report(id, out reportId, bytes, n);
            return bytes;
        }

        public static ForceFeedbackState ForceFeedback(uint id)
        {
            int playing = vhid_ff_state(id, out int created, out int magnitude, out uint gain);
            return new ForceFeedbackState(playing > 0, created, magnitude, gain);
        }

        public static int SystemActivityCount => vhid_activity_count();

        #region native
        private const string Lib = MacFrameworksLibrary.Name;
        [DllImport(Lib)] private static extern void vhid_reset();
        [DllImport(Lib)] private static extern uint vhid_plug([MarshalAs(UnmanagedType.LPUTF8Str)] string product,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string manufacturer, [MarshalAs(UnmanagedType.LPUTF8Str)] string serial,
            int vendorId, int productId, int locationId, int buttons, int axes, int hasHat);
        [DllImport(Lib)] private static extern int vhid_unplug(uint id);
        [DllImport(Lib)] private static extern int vhid_set_value(uint id, uint page, uint usage, long value);
        [DllImport(Lib)] private static extern int vhid_send_input_report(uint id, uint reportId, byte[] bytes, long len);
        [DllImport(Lib)] private static extern int vhid_pump();
        [DllImport(Lib)] private static extern long vhid_output_report(uint id, out uint reportId, byte[] buf, long size);
        [DllImport(Lib)] private static extern int vhid_ff_state(uint id, out int created, out int magnitude, out uint gain);
        [DllImport(Lib)] private static extern int vhid_activity_count();
        #endregion
    }
}
