using System;
using System.Collections.Generic;

internal sealed partial class JoystickManager {
    #region Device Matching

    /// <summary>
    /// The logical devices of every IOHIDDevice service whose top-level collection has the usage page and usage.
    /// </summary>
    private List<HidDevice2> GetMatchingDeviceRecords(uint page, uint usage, bool ignoreUsage) {
        IntPtr matchingDict = IoKit.IOServiceMatching("IOHIDDevice");
        if (matchingDict == IntPtr.Zero) return new List<HidDevice2>();
        return GetMatchingDeviceRecordsFromDictionary(matchingDict, page, usage, ignoreUsage);
    }

    #endregion
}
