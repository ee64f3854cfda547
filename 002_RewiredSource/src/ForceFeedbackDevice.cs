/*
 * Drives a single constant-force effect from per-motor vibration levels. SetVibration stores a
 * clamped level and flags a pending commit. Commit then releases any existing effect and creates,
 * downloads and starts a new one from the level stored for motor 0. StopVibration zeroes the
 * levels and stops and releases the effect at once. Each native effect call reports false instead
 * of throwing, and does nothing unless the device is initialized and acquired.
 */
using System;
using System.Runtime.InteropServices;

internal class ForceFeedbackDevice : ForceFeedbackDeviceBase, IForceFeedbackDevice
{
    public ForceFeedbackDevice(IntPtr deviceRef, HidDeviceDescriptor capabilities) : base(deviceRef, capabilities) {}

    protected override void Commit() {
        UpdateForceFeedback();
        base.Commit();
    }

    protected override bool ReleaseFFDevice() {
        // Releases the current effect before the base class releases the device.
        ffEffectDestroy();
        return base.ReleaseFFDevice();
    }

    #region IForceFeedbackDevice Members

    public void SetVibration(int motorIndex, float motorLevel, bool stopPrevious)
    {
        if (motorIndex < 0) return;
        if (motorIndex >= axisCount) return;
        if (!isInitialized) return;
        if (stopPrevious)
        {
            // With stopPrevious, every other motor's level drops to zero, so only motorIndex keeps
            // a level.
            Array.Clear(axisMagnitudes, 0, axisMagnitudes.Length);
        }
        // Levels are stored in 0..1, so 1.7 becomes 1 and -0.2 becomes 0.
        axisMagnitudes[motorIndex] = Rewired.Utils.MathTools.Clamp01(motorLevel);
        needsCommit = true;
    }

    public void StopVibration()
    {
        if (!isInitialized) return;
        if (axisCount == 0) return;
        Array.Clear(axisMagnitudes, 0, axisMagnitudes.Length);
        ffEffectStop();
        ffEffectDestroy();
    }

    #endregion

    private void UpdateForceFeedback()
    {
        // Update FF effect if necessary
        if (isInitialized && axisCount != 0) {
            // The old effect is released first, so each commit replaces the effect rather than
            // adding another.
            ffEffectDestroy();
            EffectDescriptor effect = new EffectDescriptor();
            ConstantForceParams delta = new ConstantForceParams();

            effect.size = (uint)Marshal.SizeOf(effect);
            effect.gain = uint.MaxValue;
            // Only motor 0's level feeds the magnitude, scaled to 0..10000; for example, 0.25
            // gives 2500.
            delta.magnitude = Rewired.Utils.MathTools.Clamp((int)(axisMagnitudes[0] * 10000), 0, 10000);
            // Pinned so its address stays fixed while the native create call reads it, and freed
            // in the finally below.
            GCHandle handle = GCHandle.Alloc(delta, GCHandleType.Pinned);

            effect.axesData = handle.AddrOfPinnedObject();

            effect.typeSpecificParamsSize = (uint)Marshal.SizeOf(delta);

            try
            {
                // A non-zero result or a zero handle counts as failure, and the catch then
                // releases any partial effect and returns before download and start.
                if (api.FFDeviceCreateEffect(deviceHandle, IoControlConstants.UuidSlot1, ref effect, ref effectHandle) != 0 || effectHandle == IntPtr.Zero)
                {
                    throw new Exception();
                }
            }
            catch
            {
                ffEffectDestroy();
                return;
            }
            finally
            {
                GC.KeepAlive(handle);
                handle.Free();
            }

            ffEffectDownload();
            ffEffectStart(1, EffectFlags.None);
        }
    }

    private bool ffEffectStart(uint iterations, EffectFlags flags)
    {
        if (!isInitialized || !isAcquired) return false;
        try {
            return api.FFEffectStart(effectHandle, iterations, flags) == ResultCode.Success;
        } catch {}
        return false;
    }

    private bool ffEffectStop()
    {
        if (!isInitialized || !isAcquired) return false;
        try {
            return api.FFEffectStop(effectHandle) == ResultCode.Success;
        } catch {}
        return false;
    }

    private bool ffEffectUnload()
    {
        if (!isInitialized || !isAcquired) return false;
        try {
            return api.FFEffectUnload(effectHandle) == ResultCode.Success;
        } catch {}
        return false;
    }

    private bool ffEffectDownload()
    {
        if (!isInitialized || !isAcquired) return false;
        try {
            return api.FFEffectDownload(effectHandle) == ResultCode.Success;
        } catch {}
        return false;
    }

    private bool ffEffectDestroy()
    {
        if (!isInitialized || !isAcquired) return false;
        // Unloading runs before release, and effectHandle is reset to zero in the finally whether
        // release succeeds, fails or throws.
        ffEffectUnload();
        try {
            return api.FFDeviceReleaseEffect(deviceHandle, effectHandle) == ResultCode.Success;
        } catch {
        } finally {
            effectHandle = IntPtr.Zero;
        }
        return false;
    }
}
