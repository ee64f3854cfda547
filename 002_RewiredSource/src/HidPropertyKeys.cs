/// <summary>
/// IOKit HID property keys and enums.
/// </summary>
internal static class HidPropertyKeys {
    #region Matching Keys

    /// <summary>
    /// Keys of a matching dictionary, used to select devices by usage page and usage; the
    /// PrimaryUsage keys below are instead read as properties of a device already found.
    /// </summary>
    public static readonly CFString kIOHIDDeviceUsagePageKey = new CFString("DeviceUsagePage");
    public static readonly CFString kIOHIDDeviceUsageKey = new CFString("DeviceUsage");

    #endregion

    #region Device Property Keys

    /// <summary>
    /// Names of IOKit registry properties read from a device; the first four hold strings, while
    /// the IDs, version, location and sizes hold numbers.
    /// </summary>
    public static readonly CFString kIOHIDProductKey = new CFString("Product");
    public static readonly CFString kIOHIDManufacturerKey = new CFString("Manufacturer");
    public static readonly CFString kIOHIDSerialNumberKey = new CFString("SerialNumber");
    public static readonly CFString kIOHIDTransportKey = new CFString("Transport");
    public static readonly CFString kIOHIDVendorIDKey = new CFString("VendorID");
    public static readonly CFString kIOHIDProductIDKey = new CFString("ProductID");
    public static readonly CFString kIOHIDVersionNumberKey = new CFString("VersionNumber");
    public static readonly CFString kIOHIDLocationIDKey = new CFString("LocationID");
    public static readonly CFString kIOHIDPrimaryUsagePageKey = new CFString("PrimaryUsagePage");
    public static readonly CFString kIOHIDPrimaryUsageKey = new CFString("PrimaryUsage");
    /// <summary>
    /// The largest input or output report the device uses, in bytes, read as a number.
    /// </summary>
    public static readonly CFString kIOHIDMaxInputReportSizeKey = new CFString("MaxInputReportSize");
    public static readonly CFString kIOHIDMaxOutputReportSizeKey = new CFString("MaxOutputReportSize");

    #endregion

    #region Enums

    /// <summary>
    /// Only the collection value is declared; 513 is the value IOKit gives
    /// kIOHIDElementTypeCollection, so element types read from the system compare to it directly.
    /// </summary>
    public enum IOHIDElementType {
        kIOHIDElementTypeCollection = 513
    }

    /// <summary>IOHIDReportType, as written.</summary>
    public enum ReportType {
        /// <summary>
        /// Both report enums carry IOKit's IOHIDReportType numbers (input 0, output 1), so either
        /// can be cast straight to the native integer.
        /// </summary>
        Output = 1
    }

    /// <summary>IOHIDReportType, as read.</summary>
    public enum IOHIDReportType {
        kIOHIDReportTypeInput = 0
    }

    #endregion
}
