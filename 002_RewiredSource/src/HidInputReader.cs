/*
 * Receives HID input reports from a native device and passes each valid one to subscribers of the
 * InputReport event, along with the current real-time value. Start allocates a native report
 * buffer, registers a callback delegate with the device, then schedules the device on the calling
 * thread's run loop. Stop undoes these steps in reverse order. The native callback is static, so
 * it finds its reader through an instance id that is registered with ObjectInstanceTracker and
 * passed as the callback context. Dispose stops the reader and unregisters that id.
 */
using System;
using System.Collections.Generic;
using Rewired.Utils;
using Rewired.Utils.Classes.Utility;

internal sealed class HidInputReader : IDisposable {

    private readonly IntPtr deviceRef;
    private readonly int reportBufferSize;
    /// <summary>
    /// Id from ObjectInstanceTracker, handed to native code as the callback context in place of a
    /// reference to this object.
    /// </summary>
    private readonly uint instanceId;

    /// <summary>
    /// Retained in ScheduleWithRunLoop and released in UnscheduleFromRunLoop.
    /// </summary>
    private IntPtr runLoop;
    private Rewired.Utils.Classes.Data.NativeBuffer reportBuffer;
    /// <summary>
    /// Kept in a field so the delegate stays reachable while native code holds a pointer to it.
    /// </summary>
    private HidNativeApi.IOHIDReportCallback nativeCallback;
    private bool isRunning;
    private InputReportCallback inputReportHandler;

    public event InputReportCallback InputReport {
        add {
            InputReportCallback a, b;
            // Lock-free update: if another thread replaced the handler between the read and the
            // swap, CompareExchange returns that newer value and the combine is retried against
            // it.
            do {
                a = inputReportHandler;
                b = (InputReportCallback)Delegate.Combine(a, value);
            } while(System.Threading.Interlocked.CompareExchange(ref inputReportHandler, b, a) != a);
        }
        remove {
            InputReportCallback a, b;
            do {
                a = inputReportHandler;
                b = (InputReportCallback)Delegate.Remove(a, value);
            } while(System.Threading.Interlocked.CompareExchange(ref inputReportHandler, b, a) != a);
        }
    }

    public HidInputReader(IntPtr deviceRef, int maxInputReportSize) {
        this.deviceRef = deviceRef;
        this.reportBufferSize = maxInputReportSize;
        this.instanceId = ObjectInstanceTracker.Default.Register(this);
    }

    /// <summary>
    /// Does nothing; reports arrive through the run-loop callback.
    /// </summary>
    public void Poll() { }

    /// <summary>
    /// Does nothing if there is no device or it is already running. isRunning becomes true only if
    /// buffer creation, registration and scheduling all return true without throwing.
    /// </summary>
    public void Start() {
        if(this.deviceRef == IntPtr.Zero) return;
        if(this.isRunning) return;
        try {
            if(!CreateBuffers()) return;
            if(!RegisterCallback()) return;
            if(!ScheduleWithRunLoop()) return;
        } catch(Exception) {
            return;
        }
        this.isRunning = true;
    }

    /// <summary>
    /// Tears down in the reverse order of Start. isRunning is cleared even if a step throws.
    /// </summary>
    public void Stop() {
        if(this.deviceRef == IntPtr.Zero) return;
        if(!this.isRunning) return;
        try {
            UnscheduleFromRunLoop();
            UnregisterCallback();
            FreeBuffers();
        } catch(Exception) { }
        this.isRunning = false;
    }

    private bool CreateBuffers() {
        try {
            if(this.reportBuffer == null) {
                this.reportBuffer = new Rewired.Utils.Classes.Data.NativeBuffer(this.reportBufferSize);
            }

            // Reuses an existing delegate, so a restart does not allocate a new one.
            if(this.nativeCallback == null) {
                this.nativeCallback = OnInputReport;
            }
            return true;
        } catch(Exception) {
            return false;
        }
    }

    private bool FreeBuffers() {
        try {
            if(this.reportBuffer != null) {
                this.reportBuffer.Dispose();
                this.reportBuffer = null;
            }

            if(this.nativeCallback != null) {
                this.nativeCallback = null;
            }
        } catch(Exception) {
            return false;
        }

        return true;
    }

    private bool RegisterCallback() {
        try {
            // The instance id is widened to a pointer and returned as context on each report,
            // letting OnInputReport find this reader.
            HidNativeApi.IOHIDDeviceRegisterInputReportCallback(this.deviceRef, this.reportBuffer, (CFIndex)this.reportBuffer.Length, this.nativeCallback, new IntPtr((int)this.instanceId));
            return true;
        } catch {
            return false;
        }
    }

    private bool UnregisterCallback() {
        try {
            // Registering a zero buffer and a null callback detaches the earlier callback from the
            // device.
            HidNativeApi.IOHIDDeviceRegisterInputReportCallback(this.deviceRef, IntPtr.Zero, (CFIndex)0, null, IntPtr.Zero);
            return true;
        } catch {
            return false;
        }
    }

    private bool ScheduleWithRunLoop() {
        if (this.deviceRef == IntPtr.Zero) return false;
        IntPtr currentRunLoop;
        try {
            currentRunLoop = CoreFoundationNative.CFRunLoopGetCurrent();
        } catch {
            return false;
        }
        try {
            // Retained so the run-loop reference stays valid until unscheduling releases it.
            this.runLoop = CoreFoundationNative.CFRetain(currentRunLoop);
        } catch {
            return false;
        }
        try {
            HidNativeApi.IOHIDDeviceScheduleWithRunLoop(this.deviceRef, this.runLoop, CoreFoundationNative.kCFRunLoopDefaultMode);
        } catch {
            // Releases the retain from the step above, because a failed schedule means Unschedule
            // will never run.
            if(this.runLoop != IntPtr.Zero) {
                CoreFoundationNative.CFRelease(this.runLoop);
            }
            return false;
        }
        return true;
    }

    private bool UnscheduleFromRunLoop() {
        if(this.deviceRef == IntPtr.Zero) return false;
        if(this.runLoop == IntPtr.Zero) return false;
        try {
            HidNativeApi.IOHIDDeviceUnscheduleFromRunLoop(this.deviceRef, this.runLoop, CoreFoundationNative.kCFRunLoopDefaultMode);
        } catch {
            return false;
        }
        try {
            CoreFoundationNative.CFRelease(this.runLoop);
        } catch {
            return false;
        }
        return true;
    }

    [Rewired.Utils.Attributes.MonoPInvokeCallback(typeof(HidNativeApi.IOHIDReportCallback))]
    private static void OnInputReport(IntPtr context, int result, IntPtr sender, HidPropertyKeys.IOHIDReportType type, uint reportId, IntPtr report, CFIndex reportLength) {
        // Drops reports that have a nonzero result, no data, a null pointer or a non-input type.
        if(result != 0) return;
        if((int)reportLength <= 0) return;
        if(report == IntPtr.Zero) return;
        if(type != HidPropertyKeys.IOHIDReportType.kIOHIDReportTypeInput) return;
        HidInputReader handler;
        // Fails once the reader has been unregistered by Dispose, so late reports are ignored.
        if(!ObjectInstanceTracker.Default.TryGetInstance<HidInputReader>((uint)context.ToInt32(), out handler)) return;
        // Copied to a local so that an unsubscribe on another thread cannot clear it between the
        // null check and the call.
        InputReportCallback callback = handler.inputReportHandler;
        if(callback == null) return;
        callback(reportId, report, (int)reportLength, Rewired.ReInput.realTime);
    }

    #region IDisposable
    ~HidInputReader() {
        Dispose(false);
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private bool isDisposed;

    /// <summary>
    /// Only the explicit Dispose path stops the device and unregisters the id. The finalizer path
    /// only marks the object as disposed.
    /// </summary>
    private void Dispose(bool disposing) {
        if(this.isDisposed) return;
        if(disposing) {
            this.Stop();
            ObjectInstanceTracker.Default.Unregister(this.instanceId);
        }
        this.isDisposed = true;
    }

    #endregion

    public delegate void InputReportCallback(uint reportId, IntPtr report, int reportLength, double timestamp);
}
