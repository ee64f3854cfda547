using Rewired.HID;
using Rewired.HID.Drivers;

/// <summary>
/// A joystick read by a core HID driver from the device's raw input reports; vibrates through the driver's output reports.
/// </summary>
internal sealed class DriverBinding : HidDevice {
    private readonly HIDDeviceDriver driver;

    private DriverBinding(HidDevice2 device, HIDDeviceDriver driver) : base(device) {
        this.driver = driver;
    }

    public static HidDevice Create(HidDevice2 device, HIDDeviceDriver driver, HidOutputReportHandler outputReportHandler) {
        if (device == null || driver == null) return null;
        device.SetDriver(outputReportHandler, driver);
        return new DriverBinding(device, driver);
    }

    #region Elements

    public override JoystickKind Kind { get { return JoystickKind.CustomDriver; } }
    public override int AxisCount { get { return driver.axisCount; } }
    public override int ButtonCount { get { return driver.buttonCount; } }
    public override int HatCount { get { return driver.hatCount; } }

    /// <summary>Axis value in [-1, 1].</summary>
    public float GetAxis(int index) {
        return Rewired.Utils.MathTools.Clamp(driver.GetAxis(index) / 65535f, -1f, 1f);
    }

    /// <summary>Raw axis value.</summary>
    public int GetAxisRaw(int index) {
        return driver.GetAxis(index);
    }

    /// <summary>Hat value in hundredths of a degree, -1 when centered.</summary>
    public int GetHat(int index) {
        return driver.GetHat(index);
    }

    /// <summary>Button pressed.</summary>
    public bool GetButton(int index) {
        return driver.GetButton(index);
    }

    #endregion

    #region Vibration

    public override bool SupportsVibration { get { return driver.motorCount > 0; } }
    public override int VibrationMotorCount { get { return driver.motorCount; } }

    public override void SetVibration(int motorIndex, float motorLevel, bool stopPrevious) {
        if (stopPrevious) driver.StopVibration();
        driver.SetVibration(motorIndex, motorLevel);
    }

    public override void StopVibration() {
        driver.StopVibration();
    }

    #endregion
}
