/*
 * Keeps a macOS display from idle-sleeping while controller input keeps arriving. Callers report
 * input through HadInput and call Update regularly. On 10.7 or later, Update creates an IOKit
 * power assertion after fresh input and releases it once 30 seconds pass without input. Older
 * systems instead call UpdateSystemActivity at most every 30 seconds. Both paths compare
 * lastInputTime with lastActivityTime on the global stopwatch, and Dispose releases a held
 * assertion and turns later calls into no-ops.
 */
using System;
using System.Runtime.InteropServices;
using Rewired.Utils.Classes.Utility;

namespace Rewired.OSX
{
    public class SystemSleepHelper : IDisposable
    {
        private const uint kIOPMAssertionLevelOff = 0;
        private const uint kIOPMAssertionLevelOn = 255;

        private enum ActivityLevel : byte
        {
            Overall = 0,
            Low = 1,
            Medium = 2,
            High = 3,
            Maximum = 4,
        }

        [DllImport("/System/Library/Frameworks/CoreServices.framework/Frameworks/OSServices.framework/OSServices",
            CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "UpdateSystemActivity")]
        [CustomObfuscation(rename = false)]
        static extern short UpdateSystemActivity(byte OverallAct);

        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit",
            CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "IOPMAssertionRelease")]
        [CustomObfuscation(rename = false)]
        static extern IntPtr IOPMAssertionRelease(uint AssertionID);

        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit",
            CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "IOPMAssertionCreateWithDescription")]
        [CustomObfuscation(rename = false)]
        static extern IntPtr IOPMAssertionCreateWithDescription(IntPtr AssertionType, IntPtr Name, IntPtr Details, IntPtr HumanReadableReason, IntPtr LocalizationBundlePath, double Timeout, IntPtr TimeoutAction, out uint AssertionID);

        static readonly CFString assertionName;
        static readonly CFString assertionType;
        static readonly bool isSupported;
        /// <summary>
        /// Results from both IOKit calls are compared with this zero value to detect success.
        /// </summary>
        static IntPtr returnSuccess;

        double lastInputTime;
        double lastActivityTime;
        bool assertionActive;
        uint assertionId;

        bool disposed = false;

        static SystemSleepHelper() {
            returnSuccess = IntPtr.Zero;

            assertionName = new CFString("Controller Input");

            var version = Environment.OSVersion.Version;
            // Version 10.6 gives false and selects the legacy path, while 10.7 or 11.0 gives true.
            isSupported = version.Major > 10 || (version.Major == 10 && version.Minor >= 7);
            if (!isSupported) return;

            assertionType = new CFString("PreventUserIdleDisplaySleep");
        }

        public void HadInput()
        {
            if (disposed == true) return;
            lastInputTime = Stopwatch.Global.elapsedSeconds;
        }

        public void Update()
        {
            if (disposed) return;
            if (isSupported) UpdateAssertion();
            else UpdateLegacyActivity();
        }

        private void UpdateLegacyActivity()
        {
            var now = Stopwatch.Global.elapsedSeconds;
            // With input at 12s after a call at 0s, the call waits until now reaches 30s and then
            // sets lastActivityTime to 30.
            if (lastInputTime > lastActivityTime)
            {
                if (now - lastActivityTime >= 30)
                {
                    lastActivityTime = now;
                    UpdateSystemActivity((byte)ActivityLevel.Overall);
                }
            }
        }

        void UpdateAssertion()
        {
            if (assertionActive)
            {
                // With the last input at 100s, the assertion is held until an Update at 130s or
                // later.
                if (Stopwatch.Global.elapsedSeconds - lastInputTime >= 30) ReleaseAssertion();
            }
            else if (lastInputTime > lastActivityTime)
            {
                // Only input newer than the last release creates a new assertion.
                CreateAssertion();
            }
        }

        void CreateAssertion()
        {
            if (assertionActive) return;

            // The id written here is the one ReleaseAssertion later passes back.
            var result = IOPMAssertionCreateWithDescription((IntPtr)assertionType, (IntPtr)assertionName, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero, out assertionId);
            if (result != returnSuccess) return;

            assertionActive = true;
        }

        void ReleaseAssertion()
        {
            if (!assertionActive) return;

            var result = IOPMAssertionRelease(assertionId);
            // On failure the assertion stays marked active, so the next Update or Dispose tries
            // the release again.
            if (result != returnSuccess) return;

            assertionActive = false;
            // Recording the release time keeps UpdateAssertion from recreating the assertion until
            // newer input arrives.
            lastActivityTime = Stopwatch.Global.elapsedSeconds;
            assertionId = 0;
        }

        ~SystemSleepHelper()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposeManaged)
        {
            if (disposed) return;

            // From the finalizer, a held assertion is still released.
            if (disposeManaged || assertionActive)
            {
                if (isSupported) ReleaseAssertion();
            }

            disposed = true;
        }
    }
}
