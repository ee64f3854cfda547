// Stand-in for Rewired's HID driver API (Rewired.HID, Rewired.HID.Drivers): output reports and the core's device drivers.
using System;

namespace Rewired.HID {
    public abstract class HIDControllerElement {
        public struct HIDInfo {
            public ushort usagePage;
            public ushort usage;
        }
    }

    public struct OutputReport {
        public byte reportId;
        public byte[] buffer;
        public int reportLength;

        public OutputReport(byte reportId, byte[] buffer, int reportLength) {
            this.reportId = reportId;
            this.buffer = buffer;
            this.reportLength = reportLength;
        }

        public bool IsValid { get { return buffer != null && reportLength > 0 && reportLength <= buffer.Length; } }
    }

    /// <summary>Writes a driver's output reports to its device until disposed.</summary>
    public sealed class HidOutputReportHandler : IDisposable {
        public delegate bool WriteReportDelegate(OutputReport report);

        private WriteReportDelegate writeReport;

        public HidOutputReportHandler(WriteReportDelegate writeReport) { this.writeReport = writeReport; }

        public void WriteReport(OutputReport report) {
            WriteReportDelegate write = writeReport;
            if (write != null) write(report);
        }

        public void Dispose() { writeReport = null; }
    }
}

namespace Rewired.HID.Drivers {
    /// <summary>A core driver that reads a known device's raw input reports and writes its output reports.</summary>
    public abstract class HIDDeviceDriver : IDisposable {
        private static readonly int[][] supportedDevices = { new[] { 0x054C, 0x05C4 }, new[] { 0x054C, 0x09CC } };

        public sealed class InitArgs {
            public readonly UpdateLoopType updateLoop;
            public readonly DeviceConnectionType connectionType;
            public readonly int axisMax;
            public readonly int axisMin;
            public readonly int hatCenteredValue;
            public readonly int hatStep;
            public readonly int maxInputReportSize;
            public readonly int maxOutputReportSize;
            public readonly Func<OutputReport, bool> writeReport;
            public readonly Action<OutputReport> writeReportAsync;

            public InitArgs(UpdateLoopType updateLoop, DeviceConnectionType connectionType, int axisMax, int axisMin, int hatCenteredValue, int hatStep,
                int maxInputReportSize, int maxOutputReportSize, Func<OutputReport, bool> writeReport, Action<OutputReport> writeReportAsync) {
                this.updateLoop = updateLoop;
                this.connectionType = connectionType;
                this.axisMax = axisMax;
                this.axisMin = axisMin;
                this.hatCenteredValue = hatCenteredValue;
                this.hatStep = hatStep;
                this.maxInputReportSize = maxInputReportSize;
                this.maxOutputReportSize = maxOutputReportSize;
                this.writeReport = writeReport;
                this.writeReportAsync = writeReportAsync;
            }
        }

        protected readonly InitArgs args;

        protected HIDDeviceDriver(InitArgs args) { this.args = args; }

        /// <summary>The driver id for a device, or -1 when the core has no driver for it.</summary>
        public static int FindDriverId(int vendorId, int productId) {
            for (int i = 0; i < supportedDevices.Length; i++) {
                if (supportedDevices[i][0] == vendorId && supportedDevices[i][1] == productId) return i;
            }
            return -1;
        }

        public static HIDDeviceDriver GetDriver(int driverId, InitArgs args) {
            if (driverId < 0 || driverId >= supportedDevices.Length) return null;
            return new DualShock4Driver(args);
        }

        public abstract int axisCount { get; }
        public abstract int buttonCount { get; }
        public abstract int hatCount { get; }
        public abstract int motorCount { get; }

        /// <summary>Axis value between the init args' axisMin and axisMax.</summary>
        public abstract int GetAxis(int index);
        public abstract bool GetButton(int index);
        /// <summary>Hat angle in hundredths of a degree, or the centered value.</summary>
        public abstract int GetHat(int index);
        public abstract void SetVibration(int motorIndex, float value);
        public abstract void StopVibration();
        public abstract void ParseInputReport(IntPtr report, int length, double timestamp);

        public virtual Controller.Extension CreateControllerExtension() { return null; }
        public virtual void Update(UpdateLoopType updateLoop) { }
        public virtual void Dispose() { }
    }

    /// <summary>Sony DualShock 4 over USB: input report 0x01, output report 0x05 (rumble motors).</summary>
    internal sealed class DualShock4Driver : HIDDeviceDriver {
        // Cross, Circle, Square, Triangle, L1, R1, L2, R2, Share, Options, L3, R3, PS, touchpad: byte offset (after the id) and bit
        private static readonly int[] buttonBytes = { 5, 5, 5, 5, 6, 6, 6, 6, 6, 6, 6, 6, 7, 7 };
        private static readonly int[] buttonBits = { 0x20, 0x40, 0x10, 0x80, 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80, 0x01, 0x02 };

        private readonly byte[] input = new byte[10];
        private readonly float[] motors = new float[2];
        private bool motorsChanged;

        public DualShock4Driver(InitArgs args) : base(args) {
            input[1] = input[2] = input[3] = input[4] = 128;
            input[5] = 8;
        }

        public override int axisCount { get { return 6; } }
        public override int buttonCount { get { return buttonBits.Length; } }
        public override int hatCount { get { return 1; } }
        public override int motorCount { get { return 2; } }

        public override int GetAxis(int index) {
            if (index < 0 || index >= axisCount) return 0;
            if (index < 4) return (int)Math.Round((input[index + 1] - 127.5) / 127.5 * args.axisMax);
            return input[index + 4] * args.axisMax / 255;
        }

        public override bool GetButton(int index) {
            if (index < 0 || index >= buttonCount) return false;
            return (input[buttonBytes[index]] & buttonBits[index]) != 0;
        }

        public override int GetHat(int index) {
            int direction = input[5] & 0x0F;
            return index == 0 && direction < 8 ? direction * args.hatStep : args.hatCenteredValue;
        }

        public override void ParseInputReport(IntPtr report, int length, double timestamp) {
            if (length < input.Length || System.Runtime.InteropServices.Marshal.ReadByte(report) != 0x01) return;
            lock (input) System.Runtime.InteropServices.Marshal.Copy(report, input, 0, input.Length);
        }

        public override void SetVibration(int motorIndex, float value) {
            if (motorIndex < 0 || motorIndex >= motors.Length) return;
            motors[motorIndex] = Utils.MathTools.Clamp01(value);
            motorsChanged = true;
        }

        public override void StopVibration() {
            motors[0] = motors[1] = 0f;
            motorsChanged = true;
        }

        public override void Update(UpdateLoopType updateLoop) {
            if (!motorsChanged) return;
            motorsChanged = false;
            var buffer = new byte[32];
            buffer[0] = 0x05;
            buffer[1] = 0x01;
            buffer[4] = (byte)(motors[1] * 255f);
            buffer[5] = (byte)(motors[0] * 255f);
            args.writeReportAsync(new OutputReport(0x05, buffer, buffer.Length));
        }
    }
}
