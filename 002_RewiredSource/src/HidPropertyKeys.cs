/// <summary>
/// IOKit HID property keys and enums.
/// </summary>
internal static class HidPropertyKeys {
    #region Matching Keys

    public static readonly CFString kIOHIDDeviceUsagePageKey = new CFString("DeviceUsagePage");
    public static readonly CFString kIOHIDDeviceUsageKey = new CFString("DeviceUsage");

    #endregion

    #region Device Property Keys

    public static readonly CFString hTCJgMqnVefmpseQXlnaJsTdJDX = new CFString("Product");
    public static readonly CFString uUlCaIvOVFGpZcCKitkAlIWbdGZ = new CFString("Manufacturer");
    public static readonly CFString TWJDuuPGuJgAzJDBFfuTAQKBJsXj = new CFString("SerialNumber");
    public static readonly CFString klBcPyPkfLTmgqEigSpHIDUzWsr = new CFString("Transport");
    public static readonly CFString qFwCHiEeStbVYBIxdEpUhzzADMAo = new CFString("VendorID");
    public static readonly CFString tTzJZzeMZZhQvbJybhcpwKVIaVG = new CFString("ProductID");
    public static readonly CFString wsvxQnRTjQRhNkwGwURYAAGvnNY = new CFString("VersionNumber");
    public static readonly CFString QqVCnGGICTUNWrbpybvcGGnBmfoO = new CFString("LocationID");
    public static readonly CFString CVbklkIFnhiNywQUmajKBBZJQBi = new CFString("PrimaryUsagePage");
    public static readonly CFString OWsQurihZPptDUNdfFzBWkXZScT = new CFString("PrimaryUsage");
    public static readonly CFString MxzSLXIIWEBLZnrVvsCIfQbJgRnH = new CFString("MaxInputReportSize");
    public static readonly CFString njTJCBNZEtREORCWyMdAhdGSGJj = new CFString("MaxOutputReportSize");

    #endregion

    #region Enums

    /// <summary>IOHIDElementType.</summary>
    public enum iBdKpkSvlixmeawIldEfxRaGbVZ {
        ZXSoKkxutEIbMJtOSxoWkTuJQKO = 513
    }

    /// <summary>IOHIDReportType, as written.</summary>
    public enum ReportType {
        Output = 1
    }

    /// <summary>IOHIDReportType, as read.</summary>
    public enum IOHIDReportType {
        kIOHIDReportTypeInput = 0
    }

    #endregion
}
