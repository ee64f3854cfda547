/*
 * Tracks the joystick-class HID devices on the system and forwards their input changes to
 * callbacks. RefreshJoysticks enumerates IOKit services for the generic desktop usages 4, 5 and 8
 * and drops duplicate service and logical-index pairs. Each remaining device either reuses a
 * matching entry already in _DeviceRecords or is turned into a new HidDevice through a custom
 * driver or the fallback factory. New devices register this manager as their element listener and
 * start listening, and devices that are gone are disposed. The ElementValueChanged_* methods pass
 * each element change to one callback with a kind code, and Dispose disposes every recorded
 * device.
 */
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.HID;
using Rewired.HID.Drivers;

/// <summary>
/// Discovers joysticks of the HID (Human Interface Device) protocol through the I/O Kit, keeps the list of connected joysticks current and forwards their element value changes and connection events.
/// </summary>
internal sealed partial class JoystickManager : IDisposable, IHidElementValueListener
{
    /// <summary>
    /// Current device array, sorted by HidDevice.CompareDevices. It is null before the first
    /// refresh and after ClearDeviceRecords, and _DeviceRecordsCount is kept equal to its length (0
    /// when null).
    /// </summary>
    private HidDevice[] _DeviceRecords;
    private int _DeviceRecordsCount;
    /// <summary>
    /// Read by CreateJoystick: it decides whether a driver is looked up by vendor and product id,
    /// and whether devices without a joystick usage can be accepted at all.
    /// </summary>
    private readonly bool UseCustomDrivers;
    private ElementCallback _joystickElementChangedCallback;
    private HidVoidAction _joystickAttachedCallback;
    private DetachCallback _joystickDetachedCallback;
    private bool _disposed;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the object which manages the joysticks of the HID (Human Interface Device) protocol.
    /// </summary>
    /// <param name="useCustomDrivers">If set to <c>true</c> use custom drivers where one exists for the device, else use the fallback driver.</param>
    /// <param name="joystickElementChangedCallback">The joystick element changed callback.</param>
    /// <param name="joystickAttachedCallback">The joystick attached callback.</param>
    /// <param name="joystickDetachedCallback">The joystick detached callback.</param>
    public JoystickManager(bool useCustomDrivers,
                           ElementCallback joystickElementChangedCallback,
                           HidVoidAction joystickAttachedCallback,
                           DetachCallback joystickDetachedCallback)
    {
        UseCustomDrivers = useCustomDrivers;
        _joystickElementChangedCallback = joystickElementChangedCallback;
        _joystickAttachedCallback = joystickAttachedCallback;
        _joystickDetachedCallback = joystickDetachedCallback;
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="JoystickManager"/> class.
    /// </summary>
    ~JoystickManager()
    {
        Dispose(false);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns the internal array itself, which may be null before the first refresh.
    /// </summary>
    public HidDevice[] Joysticks
    {
        get { return _DeviceRecords; }
    }

    public int JoystickCount
    {
        get { return _DeviceRecordsCount; }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Refreshs any connections of the HID (Human Interface Device) protocol.
    /// </summary>
    public void RefreshJoysticks()
    {
        // Any exception is only logged. If it happens before UpdateDeviceRecords, the previous
        // records stay as they were.
        try
        {
            List<HidDevice> connected = GetConnectedJoysticks();

            // An empty array stands in for null so that both loops below still run.
            HidDevice[] prev       = _DeviceRecords ?? new HidDevice[0];
            List<HidDevice> result = new List<HidDevice>();

            foreach (HidDevice c in connected)
            {
                result.Add(c);

                // Uses an identity check. GetConnectedJoysticks returns the existing instance for
                // a device that is already known, so only newly created devices get the listener
                // and StartListening; known devices keep listening.
                bool isNew = true;
                foreach (HidDevice d in prev)
                {
                    if (!ReferenceEquals(d, c)) continue;

                    isNew = false;
                    break;
                }

                if (!isNew) continue;

                c.SetElementChangedDelegate(this);
                c.StartListening();
            }

            // Previous devices that are no longer in the result by reference are disposed.
            // Example: prev [A, B] and connected [A, C] gives C starting to listen, B being
            // disposed, and the records becoming [A, C] in sorted order.
            for (int i = 0; i < prev.Length; i++)
            {
                HidDevice device = prev[i];

                if (device == null) continue;

                bool exists = false;
                foreach (HidDevice c in result)
                {
                    if (!ReferenceEquals(c, device)) continue;
                    exists = true;
                    break;
                }

                if (exists) continue;
                device.Dispose();
            }

            result.Sort(HidDevice.CompareDevices);
            UpdateDeviceRecords(result.ToArray());
        }
        catch
        {
            Logger.LogError("Encountered an exception during joystick refresh!");
        }
    }

    /// <summary>
    /// Refreshs any values apart of active connections of the HID (Human Interface Device) protocol.
    /// </summary>
    public void UpdateValues()
    {
        // The loop is bounded by the count, which is 0 while the array is null, so indexing never
        // reaches a null array.
        for (int i = 0; i < _DeviceRecordsCount; i++)
        {
            HidDevice device = _DeviceRecords[i];
            if (device == null) continue;

            device.UpdateValueOfAllElements();
        }
    }

    public void OnJoystickAttached()
    {
        if (_joystickAttachedCallback != null)
            _joystickAttachedCallback();
    }

    public void OnJoystickDetached()
    {
        if (_joystickDetachedCallback != null)
        {
            _joystickDetachedCallback();
        }
    }

    /// <summary>
    /// All five forwarders call the same callback, with a kind code as the second argument: 0 for X
    /// axis, 1 for Y axis, 2 for other axis, 3 for POV and 4 for button. X and Y pass 0 as the
    /// index, and buttons pass 0 as the stick index.
    /// </summary>
    public void ElementValueChanged_XAxis(JoystickElement joystick, int stickIndex, int value)
    {
        _joystickElementChangedCallback?.Invoke(joystick, 0, stickIndex, 0, value);
    }

    public void ElementValueChanged_YAxis(JoystickElement joystick, int stickIndex, int value)
    {
        _joystickElementChangedCallback?.Invoke(joystick, 1, stickIndex, 0, value);
    }

    public void ElementValueChanged_OtherAxis(JoystickElement joystick, int stickIndex, int index, int value)
    {
        _joystickElementChangedCallback?.Invoke(joystick, 2, stickIndex, index, value);
    }

    public void ElementValueChanged_Pov(JoystickElement joystick, int stickIndex, int index, int value)
    {
        _joystickElementChangedCallback?.Invoke(joystick, 3, stickIndex, index, value);
    }

    public void ElementValueChanged_Button(JoystickElement joystick, int index, int value)
    {
        _joystickElementChangedCallback?.Invoke(joystick, 4, 0, index, value);
    }

    /// <summary>
    /// Suppressing finalization after a full dispose keeps the finalizer from running
    /// Dispose(false) later.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Walks backward so that RemoveAt never shifts entries still to be visited. A fresh HidDevice2
    /// that matches a recorded device is disposed and the recorded instance is reused. A HidDevice2
    /// that CreateJoystick accepts is handed to the new object and not disposed here.
    /// </summary>
    private List<HidDevice> GetConnectedJoysticks()
    {
        List<HidDevice2> connected = GetConnectedHidDevices();
        List<HidDevice> result = new List<HidDevice>();

        for (int i = connected.Count - 1; i >= 0; i--)
        {
            HidDevice2 device = connected[i];
            if (device == null) continue;

            // A match needs the same InstanceGuid and a SystemId equal to the service id cast to
            // int.
            int j = FindJoystickIndex(_DeviceRecords, device.InstanceGuid, device.InstanceId);
            if (j >= 0)
            {
                device.Dispose();
                connected.RemoveAt(i);
                result.Add(_DeviceRecords[j]);
                continue;
            }

            HidDevice joystick = CreateJoystick(device);
            if (joystick != null)
            {
                result.Add(joystick);
            }
            else
            {
                device.Dispose();
                connected.RemoveAt(i);
            }
        }

        result.Sort(HidDevice.CompareDevices);
        return result;
    }

    private List<HidDevice2> GetConnectedHidDevices()
    {
        // The filter is initialized first because GetMatchingDeviceRecordFromPtr asks it whether a
        // vendor and product pair is ignored.
        ControllerDeviceFilter.EnsureInitialized();

        // Joystick
        List<HidDevice2> joysticks = GetMatchingDeviceRecords(HidUsageRouter.GenericDesktopPage, 4u, false);
        // Game pad
        List<HidDevice2> gamepads = GetMatchingDeviceRecords(HidUsageRouter.GenericDesktopPage, 5u, false);
        // Multi-axis controller
        List<HidDevice2> multiAxisControllers = GetMatchingDeviceRecords(HidUsageRouter.GenericDesktopPage, 8u, false);

        // One shared entry list means that a device matching several usages stays only in the
        // first list checked, in the order joysticks, then gamepads, then multi-axis. Example: the
        // same service and logical index found as both joystick and gamepad leaves the gamepad
        // copy disposed and removed.
        List<DeviceEntry> entries = new List<DeviceEntry>();
        RemoveDuplicateDevices(joysticks, entries);
        RemoveDuplicateDevices(gamepads, entries);
        RemoveDuplicateDevices(multiAxisControllers, entries);

        // Capacity covers all three lists; null slots are skipped when copying.
        List<HidDevice2> result = new List<HidDevice2>(joysticks.Count + gamepads.Count + multiAxisControllers.Count);

        for (int i = 0; i < joysticks.Count; i++)
        {
            if (joysticks[i] == null) continue;
            result.Add(joysticks[i]);
        }

        for (int i = 0; i < gamepads.Count; i++)
        {
            if (gamepads[i] == null) continue;
            result.Add(gamepads[i]);
        }

        for (int i = 0; i < multiAxisControllers.Count; i++)
        {
            if (multiAxisControllers[i] == null) continue;
            result.Add(multiAxisControllers[i]);
        }

        result.Sort(HidDevice2.CompareDevices);
        return result;
    }

    /// <summary>
    /// The key is (InstanceId, LogicalDeviceIndex), searched linearly. Iterating backward means
    /// that within one list the copy with the highest index is the one kept.
    /// </summary>
    private static void RemoveDuplicateDevices(List<HidDevice2> devices, List<DeviceEntry> entries)
    {
        for (int i = devices.Count - 1; i >= 0; i--)
        {
            HidDevice2 device = devices[i];
            if (device == null) continue;

            if (entries.FindIndex(e => e.Service == device.InstanceId && e.LogicalIndex == device.LogicalDeviceIndex) < 0)
            {
                entries.Add(new DeviceEntry(device.InstanceId, device.LogicalDeviceIndex));
            }
            else
            {
                device.Dispose();
                devices.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// IOServiceGetMatchingServices returns an iterator handle, 0 meaning nothing matched, and
    /// consumes one reference to matchingDict. Each service object is released after it is
    /// processed, and an exception from one device is swallowed so the rest are still enumerated.
    /// The iterator itself is released in the outer finally.
    /// </summary>
    private List<HidDevice2> GetMatchingDeviceRecordsFromDictionary(IntPtr matchingDict, uint page, uint usage, bool ignoreUsage)
    {
        uint existing = 0u;
        List<HidDevice2> result = new List<HidDevice2>();
        try
        {
            IoKit.IOServiceGetMatchingServices(0u, matchingDict, out existing);

            // This return is inside the try, but the finally releases nothing because existing is
            // 0.
            if (existing == 0) return new List<HidDevice2>();

            uint io_hid_device_ref;
            while ((io_hid_device_ref = IoKit.IOIteratorNext(existing)) != 0)
            {
                try
                {
                    this.GetMatchingDeviceRecordFromPtr(io_hid_device_ref, page, usage, ignoreUsage, result);
                }
                catch { }
                finally
                {
                    IoKit.IOObjectRelease(io_hid_device_ref);
                }
            }
            result.Sort(HidDevice2.CompareDevices);
        }
        finally
        {
            if (existing != 0)
            {
                IoKit.IOObjectRelease(existing);
            }
        }

        return result;
    }

    /// <summary>
    /// The whole device is opened with index -1 only to check filters and list its elements. One
    /// logical device is made for each element whose usage page and usage match. The whole-device
    /// object is always disposed in the finally, and logical devices that are not added are
    /// disposed as well.
    /// </summary>
    private void GetMatchingDeviceRecordFromPtr(uint ptr, uint page, uint usage, bool ignoreUsage, List<HidDevice2> result)
    {
        if (result == null)
            result = new List<HidDevice2>();

        HidDevice2 match = HidDevice2.Create(ptr, -1);
        if (match == null) return;

        try
        {
            // The ignore checks apply only to devices of kind Centered. With ignoreUsage set, such
            // a device with LocationId 0 is skipped.
            if (match.DeviceKind == HidStateKind.Centered)
            {
                if (ignoreUsage && match.LocationId == 0L) return;
                if (ControllerDeviceFilter.IsDeviceIgnored((ushort)match.VendorId, (ushort)match.ProductId)) return;
            }

            bool hasElements = false;
            List<HidDevice2> candidates = new List<HidDevice2>();

            // Example: matching elements at indices 3 and 7 give two logical devices. If only the
            // one at 3 has elements, it is added and the one at 7 is disposed. If neither has
            // elements, both are disposed and nothing is added.
            for (int m = 0; m < match.ElementCount; m++)
            {
                HidElement element = match.Elements[m];
                if (element.Usage.UsagePage != page || element.Usage.Usage != usage) continue;

                HidDevice2 logicalDevice = HidDevice2.Create(ptr, m);
                if (logicalDevice == null) continue;

                candidates.Add(logicalDevice);
                hasElements |= logicalDevice.HasElements;
            }

            if (hasElements)
            {
                foreach (HidDevice2 device in candidates)
                {
                    if (device.HasElements)
                        result.Add(device);
                    else
                        device.Dispose();
                }
                return;
            }

            foreach (HidDevice2 device in candidates)
            {
                device.Dispose();
            }
        }
        finally
        {
            match.Dispose();
        }
    }

    /// <summary>
    /// Without custom drivers, a device lacking a generic desktop joystick usage is rejected. With
    /// custom drivers, such a device is kept only if a driver exists and DriverBinding succeeds.
    /// When no driver is found, when DriverBinding returns null, or when an exception occurs, a
    /// joystick-usage device falls through to the fallback factory.
    /// </summary>
    private HidDevice CreateJoystick(HidDevice2 device)
    {
        if (device == null) return null;

        bool isNotJoystick = device.UsagePage != HidUsageRouter.GenericDesktopPage || !HidUsageRouter.GenericDesktop.IsJoystick(device.Usage);
        if (isNotJoystick && !UseCustomDrivers) return null;

        try
        {
            if (UseCustomDrivers)
            {
                HIDDeviceDriver driver = null;
                HidOutputReportHandler reportHandler = null;

                int driverId = HIDDeviceDriver.FindDriverId(device.VendorId, device.ProductId);
                if (driverId >= 0)
                {
                    reportHandler = new HidOutputReportHandler(new HidOutputReportHandler.WriteReportDelegate(device.WriteOutputReport));
                    // Output mode is set before the driver is built, since the driver is given the
                    // device's output-report writers.
                    device.Mode = HidDevice2.OperationMode.Output;
                    driver = HIDDeviceDriver.GetDriver(driverId, new HIDDeviceDriver.InitArgs(
                        ReInput.configVars.updateLoop,
                        device.ConnectionType,
                        65535,
                        -65535,
                        -1,
                        4500,
                        device.MaxInputReportSize,
                        device.MaxOutputReportSize,
                        new Func<OutputReport, bool>(device.WriteOutputReport),
                        new Action<OutputReport>(reportHandler.WriteReport)));
                }

                if (driver != null)
                {
                    HidDevice binding = DriverBinding.Create(device, driver, reportHandler);
                    if (binding != null) return binding;
                }
                else if (isNotJoystick)
                {
                    return null;
                }
            }
        }
        catch { }

        // Resets the mode to Input, because a failed driver attempt may have left the device in
        // Output mode.
        if (device.Mode != HidDevice2.OperationMode.Input)
        {
            device.Mode = HidDevice2.OperationMode.Input;
        }

        return FallbackDriverFactory.Create(device);
    }

    /// <summary>
    /// The count is read through Joysticks, which returns the array that was just assigned.
    /// </summary>
    private void UpdateDeviceRecords(HidDevice[] devices)
    {
        if (_DeviceRecords == devices) return;

        _DeviceRecords = devices;
        _DeviceRecordsCount = Joysticks.Length;
    }

    /// <summary>
    /// Compares by reference with the recorded devices and returns -1 when there are no records or
    /// no match.
    /// </summary>
    private int IndexOfJoystick(JoystickElement joystick)
    {
        if (_DeviceRecords == null) return -1;

        for (int i = 0; i < _DeviceRecordsCount; i++)
        {
            if (ReferenceEquals(_DeviceRecords[i], joystick)) return i;
        }

        return -1;
    }

    /// <summary>
    /// Returns the first non-null device with the same GUID and system id, or -1.
    /// </summary>
    private int FindJoystickIndex(HidDevice[] devices, Guid instanceGuid, uint service)
    {
        if (devices == null) return -1;

        for (int i = 0; i < devices.Length; i++)
        {
            if (devices[i] == null) continue;
            if (devices[i].InstanceGuid == instanceGuid && devices[i].SystemId == (int)service) return i;
        }

        return -1;
    }

    /// <summary>
    /// Every record is disposed first, so the refresh finds no known devices and builds every
    /// device anew, each with its own listener.
    /// </summary>
    private void ReloadJoysticks()
    {
        ClearDeviceRecords();
        RefreshJoysticks();
    }

    private void ClearDeviceRecords()
    {
        for (int i = 0; i < _DeviceRecordsCount; i++)
        {
            if (_DeviceRecords[i] == null) continue;
            _DeviceRecords[i].Dispose();
        }

        _DeviceRecords = null;
        _DeviceRecordsCount = 0;
    }

    /// <summary>
    /// The finalizer path passes false and leaves the device objects alone. The _disposed flag
    /// makes repeated calls no-ops.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (_disposed) return;

        if (disposing)
        {
            ClearDeviceRecords();
        }

        _disposed = true;
    }

    #endregion

    /// <summary>
    /// Duplicate-detection key that pairs an IOKit service id with a logical device index.
    /// </summary>
    private struct DeviceEntry
    {
        public uint Service;
        public int LogicalIndex;

        public DeviceEntry(uint deviceSvc, int logicalDeviceIndex)
        {
            Service = deviceSvc;
            LogicalIndex = logicalDeviceIndex;
        }
    }
}
