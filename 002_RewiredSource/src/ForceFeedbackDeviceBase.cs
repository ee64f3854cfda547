/*
 * Declares the ForceFeedback framework's native types and entry points, plus a base class that
 * owns one force-feedback device reference. Create probes an IOService, opens its device and reads
 * its capabilities. The constructor then resets the device and switches its actuators on, and the
 * capability axis count becomes the motor count. Update calls Commit only while needsCommit is
 * set, and Dispose releases the device only while isInitialized is set.
 */
using System;
using System.Runtime.InteropServices;

#region Types

internal interface IForceFeedbackDevice {
    void SetVibration(int motorIndex, float motorLevel, bool stopPrevious);
    void StopVibration();
}

/// <summary>FFEFFECT (64-bit layout).</summary>
[StructLayout(LayoutKind.Explicit, Size = 80)]
internal struct EffectDescriptor {
    /// <summary>
    /// Explicit offsets place only the fields this code names inside the 80-byte block; the bytes
    /// between them are not named here.
    /// </summary>
    [FieldOffset(0)] public uint size;
    [FieldOffset(16)] public uint gain;
    [FieldOffset(56)] public uint typeSpecificParamsSize;
    [FieldOffset(64)] public IntPtr axesData;
}

/// <summary>FFCONSTANTFORCE.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ConstantForceParams {
    public int magnitude;
}

/// <summary>FFEffectStartFlag.</summary>
internal enum EffectFlags : uint {
    None = 0
}

/// <summary>HRESULT of the ForceFeedback framework.</summary>
internal enum ResultCode : int {
    Success = 0
}

/// <summary>FFCAPABILITIES.supportedEffects / emulatedEffects.</summary>
internal enum EffectTypeFlags : uint {
}

/// <summary>FFCAPABILITIES.subType.</summary>
internal enum ForceFeedbackSubType : uint {
}

#endregion

/// <summary>
/// A device of the ForceFeedback framework: acquired on creation, its effect committed on Update.
/// </summary>
internal abstract class ForceFeedbackDeviceBase : IDisposable {
    /// <summary>
    /// Command flags for FFDeviceSendForceFeedbackCommand, sent as reset first and then actuators
    /// on.
    /// </summary>
    private const uint FFSFFC_RESET = 0x01;
    private const uint FFSFFC_SETACTUATORSON = 0x10;

    protected IntPtr deviceHandle;
    protected IntPtr effectHandle;
    protected int axisCount;
    /// <summary>
    /// One level per force-feedback axis, sized from the capabilities' axis count.
    /// </summary>
    protected float[] axisMagnitudes;
    protected bool isInitialized;
    protected bool isAcquired;
    protected bool needsCommit;

    protected ForceFeedbackDeviceBase(IntPtr deviceRef, HidDeviceDescriptor capabilities) {
        deviceHandle = deviceRef;
        axisCount = (int)capabilities.AxisCount;
        axisMagnitudes = new float[axisCount];
        // Acquisition needs both commands to succeed, and && skips the second command if the reset
        // fails. The object counts as initialized either way, so Dispose still releases the
        // device.
        isAcquired = api.FFDeviceSendForceFeedbackCommand(deviceRef, FFSFFC_RESET) == ResultCode.Success
            && api.FFDeviceSendForceFeedbackCommand(deviceRef, FFSFFC_SETACTUATORSON) == ResultCode.Success;
        isInitialized = true;
    }

    public int MotorCount { get { return axisCount; } }

    /// <summary>Creates the force-feedback device of an IOService, or null when it has none.</summary>
    public static ForceFeedbackDevice Create(uint service) {
        try {
            // Returns null for a service without force feedback, a failed or null device, failed
            // capability reads, or any exception from the native calls, such as the framework
            // failing to load.
            if (api.FFIsForceFeedback(service) != ResultCode.Success) return null;
            IntPtr device;
            if (api.FFCreateDevice(service, out device) != ResultCode.Success || device == IntPtr.Zero) return null;
            HidDeviceDescriptor capabilities;
            if (api.FFDeviceGetForceFeedbackCapabilities(device, out capabilities) != ResultCode.Success) {
                // The device was already created, so it is released before returning null.
                api.FFReleaseDevice(device);
                return null;
            }
            return new ForceFeedbackDevice(device, capabilities);
        } catch (Exception) {
            return null;
        }
    }

    public void Update() {
        // Commit runs only while a change is pending, so an idle Update does nothing.
        if (needsCommit) Commit();
    }

    protected virtual void Commit() {
        // Overrides that call this base clear the pending flag, so the same change is not
        // committed again on the next Update.
        needsCommit = false;
    }

    protected virtual bool ReleaseFFDevice() {
        bool result = api.FFReleaseDevice(deviceHandle) == ResultCode.Success;
        // The fields are cleared whatever the native result, so later code sees a released device.
        deviceHandle = IntPtr.Zero;
        isInitialized = false;
        isAcquired = false;
        return result;
    }

    public void Dispose() {
        // Guarded by isInitialized, which the base ReleaseFFDevice clears, so a second Dispose
        // does nothing.
        if (isInitialized) ReleaseFFDevice();
    }

    #region Native

    /// <summary>
    /// Entry points of the ForceFeedback framework, loaded from its fixed system path.
    /// </summary>
    protected static class api {
        private const string ForceFeedbackLibrary = "/System/Library/Frameworks/ForceFeedback.framework/ForceFeedback";

        [DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultCode FFIsForceFeedback(uint hidDevice);

        [DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultCode FFCreateDevice(uint hidDevice, out IntPtr deviceReference);

        [DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultCode FFReleaseDevice(IntPtr deviceReference);

        [DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultCode FFDeviceGetForceFeedbackCapabilities(IntPtr deviceReference, out HidDeviceDescriptor capabilities);

        [DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultCode FFDeviceSendForceFeedbackCommand(IntPtr deviceReference, uint flags);

        [DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FFDeviceCreateEffect(IntPtr deviceReference, IntPtr uuidRef, ref EffectDescriptor effectDefinition, ref IntPtr effectReference);

        [DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultCode FFDeviceReleaseEffect(IntPtr deviceReference, IntPtr effectReference);

        [DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultCode FFEffectStart(IntPtr effectReference, uint iterations, EffectFlags flags);

        [DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultCode FFEffectStop(IntPtr effectReference);

        [DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultCode FFEffectDownload(IntPtr effectReference);

        [DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultCode FFEffectUnload(IntPtr effectReference);
    }

    #endregion
}
