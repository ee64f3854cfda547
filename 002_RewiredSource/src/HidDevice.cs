using System;
using Rewired;

#region Delegates and Kinds

/// <summary>
/// A joystick as the sender of element value changes.
/// </summary>
internal abstract class JoystickElement {
}

/// <summary>
/// An element value change: component 0 X, 1 Y, 2 other axis, 3 hat, 4 button.
/// </summary>
internal delegate void ElementCallback(JoystickElement element, int component, int stickIndex, int index, int value);

internal delegate void DetachCallback();

internal enum JoystickKind {
    Fallback = 0,
    CzVCJpgpwgnJAIWBQiEIlZJGZQt = Fallback,
    CMrPTHIirpBkiiqGzfBgUgDoiNBI = 1
}

#endregion

/// <summary>
/// A joystick on one logical HID device: its identity, its elements' values and its vibration.
/// </summary>
internal abstract class HidDevice : JoystickElement, IDisposable {
    protected readonly HidDevice2 device;
    protected IHidElementValueListener listener;
    private bool disposed;

    protected HidDevice(HidDevice2 device) {
        this.device = device;
    }

    #region Identity

    /// <summary>Product name.</summary>
    public string CSvweQxHQPFWzBxoxQrXSBKSLXjE { get { return device.DisplayName; } }
    /// <summary>Manufacturer.</summary>
    public string RGMhkfkaKMzzGqLkyoezsvHvZcL { get { return device.Manufacturer; } }
    /// <summary>Serial number.</summary>
    public string LcxiRwdOkfScdaitLPshjHyRAHXH { get { return device.SerialNumber; } }
    /// <summary>Hardware identifier: the vendor/product guid.</summary>
    public string JvtWlWHooZjZvbrRxlsDsmmyQIo { get { return device.ProductGuid.ToString(); } }
    /// <summary>Vendor id.</summary>
    public int JUAqVOqyARhYNLoyKGORBcFAxfb { get { return device.VendorId; } }
    /// <summary>Product id.</summary>
    public int DnqFkukAdqHIQALhoRdLOABxkKUp { get { return device.ProductId; } }
    /// <summary>Version number.</summary>
    public long fEqdPSuxuuCoQAgcbwoLyeqzDQC { get { return device.VersionNumber; } }
    /// <summary>Location id.</summary>
    public long PaAXSzWpuTiOsQvlqjMLaXjyTSd { get { return device.LocationId; } }
    /// <summary>Match version: the logical device within its HID device.</summary>
    public int tIfbYvlHpVsUEQCLCvgqqujZnni { get { return device.LogicalDeviceIndex; } }
    /// <summary>System id: the IOService.</summary>
    public int rGifkpvXnuwqLJisRYLQgExHUjr { get { return (int)device.InstanceId; } }
    /// <summary>Instance guid.</summary>
    public Guid ifEzhMfJPoqYZMwkYICIcxLnGNA { get { return device.InstanceGuid; } }
    /// <summary>Controller extension of the driver.</summary>
    public Controller.Extension ypNADDciDLsxEGMisldNsLcEwod { get { return device.Extension; } }
    /// <summary>Input manager source.</summary>
    public InputSource uVKKWCKiHlWOaFtCGAIgpfAdvTf { get { return InputSource.Native; } }
    /// <summary>Active (not disposed).</summary>
    public bool brIjElJURKVHLDWMFBVLUqClGvs { get { return !disposed; } }

    public Guid ProductGuid { get { return device.InstanceGuid; } }

    #endregion

    #region Elements

    /// <summary>Kind.</summary>
    public abstract JoystickKind zPVlFmrKDYsgbTewpOMJFLYiySv { get; }
    /// <summary>Axis count.</summary>
    public abstract int yKCCuUVxXdAIQanuymUYsfqJuMG { get; }
    /// <summary>Button count.</summary>
    public abstract int bRVLUHGKmrCGYUXjKgsaDolahJr { get; }
    /// <summary>Hat count.</summary>
    public abstract int VDFRxyheppIqTPgjOeerIhGNsVs { get; }
    /// <summary>Supports vibration.</summary>
    public abstract bool qVJtHopCuSqGzYgncgGxOXnkvcp { get; }
    /// <summary>Vibration motor count.</summary>
    public abstract int EUSFerFwMBQvftGhIRFYLNKPfzsf { get; }

    public virtual bool IsButtonPressureSensitive(int index) {
        return false;
    }

    public void SetElementChangedDelegate(IHidElementValueListener listener) {
        this.listener = listener;
    }

    public virtual void StartListening() {
        device.StartListening();
    }

    /// <summary>Reads every element's current value (polling mode).</summary>
    public virtual void UpdateValueOfAllElements() {
    }

    #endregion

    #region Update

    public virtual void Update() {
        device.Update();
    }

    public void UpdateFinished() {
        device.UpdateFinished();
    }

    #endregion

    #region Vibration

    public abstract void SetVibration(int motorIndex, float motorLevel, bool stopPrevious);
    public abstract void StopVibration();

    #endregion

    /// <summary>Strict: the same device instance. Relaxed: the same vendor, product, name and logical device.</summary>
    public bool Matches(HidDevice other, bool strict) {
        if (other == null) return false;
        if (ReferenceEquals(other, this) || (other.ProductGuid == ProductGuid && other.rGifkpvXnuwqLJisRYLQgExHUjr == rGifkpvXnuwqLJisRYLQgExHUjr)) return true;
        if (strict) return false;
        return other.JUAqVOqyARhYNLoyKGORBcFAxfb == JUAqVOqyARhYNLoyKGORBcFAxfb
            && other.DnqFkukAdqHIQALhoRdLOABxkKUp == DnqFkukAdqHIQALhoRdLOABxkKUp
            && other.CSvweQxHQPFWzBxoxQrXSBKSLXjE == CSvweQxHQPFWzBxoxQrXSBKSLXjE
            && other.tIfbYvlHpVsUEQCLCvgqqujZnni == tIfbYvlHpVsUEQCLCvgqqujZnni;
    }

    public static int CompareDevices(HidDevice x, HidDevice y) {
        return HidDevice2.CompareDevices(x.device, y.device);
    }

    public virtual void Dispose() {
        if (disposed) return;
        disposed = true;
        listener = null;
        device.Dispose();
    }
}
