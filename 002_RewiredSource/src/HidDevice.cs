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
    CustomDriver = 1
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

    public string ProductName { get { return device.DisplayName; } }
    public string Manufacturer { get { return device.Manufacturer; } }
    public string SerialNumber { get { return device.SerialNumber; } }
    /// <summary>Hardware identifier: the vendor/product guid.</summary>
    public string HardwareIdentifier { get { return device.ProductGuid.ToString(); } }
    public int VendorId { get { return device.VendorId; } }
    public int ProductId { get { return device.ProductId; } }
    public long Version { get { return device.VersionNumber; } }
    public long LocationId { get { return device.LocationId; } }
    /// <summary>The logical device within its HID device (a joystick record's match version).</summary>
    public int LogicalDeviceIndex { get { return device.LogicalDeviceIndex; } }
    /// <summary>The IOService.</summary>
    public int SystemId { get { return (int)device.InstanceId; } }
    public Guid InstanceGuid { get { return device.InstanceGuid; } }
    /// <summary>Controller extension of the driver.</summary>
    public Controller.Extension Extension { get { return device.Extension; } }
    public InputSource InputManagerSource { get { return InputSource.Native; } }
    /// <summary>Active (not disposed).</summary>
    public bool IsActive { get { return !disposed; } }

    #endregion

    #region Elements

    public abstract JoystickKind Kind { get; }
    public abstract int AxisCount { get; }
    public abstract int ButtonCount { get; }
    public abstract int HatCount { get; }
    public abstract bool SupportsVibration { get; }
    public abstract int VibrationMotorCount { get; }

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
        if (ReferenceEquals(other, this) || (other.InstanceGuid == InstanceGuid && other.SystemId == SystemId)) return true;
        if (strict) return false;
        return other.VendorId == VendorId
            && other.ProductId == ProductId
            && other.ProductName == ProductName
            && other.LogicalDeviceIndex == LogicalDeviceIndex;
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
