/*
 * Wraps one IOKit HID device for the input system. The constructor retains the service, creates
 * the device handle, reads its properties and element tree, and derives product and instance
 * GUIDs; Create turns any construction failure into null. StartListening opens the device and,
 * depending on Mode, either schedules a value queue whose changes go out through ValueQueueChanged
 * (Input) or starts an input-report reader whose reports go to the driver and raise InputReceived
 * (Output). Update lets the driver prepare, then polls the reader. Dispose tears down the driver,
 * the handler, the listening state and the native references, in that order.
 */
using Rewired;
using Rewired.HID;
using Rewired.HID.Drivers;
using Rewired.Utils;
using System;
using System.Collections.Generic;

/// <summary>
/// Instances come only from Create, because the constructor is private. Every descriptive property
/// (ids, names, usage) is read from the _properties dictionary, which is filled once during
/// construction.
/// </summary>
internal sealed class HidDevice2 : IDisposable, IInputDevice
{
    /// <summary>
    /// Selects what StartListening sets up: a value queue for Input, or an input-report reader for
    /// Output. Output mode is also required before any report can be written.
    /// </summary>
    public enum OperationMode
    {
        Input = 0,
        Output = 1
    }

    /// <summary>
    /// Depth passed to CreateValueQueue when poll mode sets up the value queue.
    /// </summary>
    private const uint ValueQueueDepth = 10u;
    /// <summary>
    /// Fallback for MaxInputReportSize when the device property is zero or below; it also sizes the
    /// input reader's buffer.
    /// </summary>
    private const int kDefaultInputReportBufferSize = 512;
    private const int kDefaultOutputReportBufferSize = 512;

    /// <summary>
    /// Retained in the constructor and released in Dispose. It also serves as InstanceId.
    /// </summary>
    private uint _serviceRef;

    /// <summary>
    /// Set only after the service is retained, so Dispose releases the service only when the retain
    /// was reached.
    /// </summary>
    private bool _usingIOHIDDeviceInterface;
    private IntPtr _hidDeviceRef;
    private Dictionary<string, object> _properties;

    // CFTypes
    private IntPtr _runLoop;

    private HidUsage _primaryUsage;
    private List<HidElement> _inputElements;
    private Dictionary<uint, HidElement> _uniqueIdToElementLookup;
    private bool _isAvailable;
    private HidValueQueue _valueQueue;
    /// <summary>
    /// Only stored and exposed through PendingReadCount; this class never changes it.
    /// </summary>
    private int _pendingReadCount;

    /// <summary>
    /// Part of the instance GUID hash and the second sort key in CompareDevices, after LocationId.
    /// </summary>
    private readonly int _logicalDeviceIndex;
    private int _elementCount;
    private List<HidElement> _outputElements;
    private OperationMode _mode = OperationMode.Input;
    /// <summary>
    /// Tracks whether IOHIDDeviceOpen succeeded, so TryOpen and Close are idempotent and Mode
    /// cannot change while the device is open.
    /// </summary>
    private bool _isOpen;
    private bool _isListening;
    private DeviceConnectionType _connectionType;
    private readonly Guid _hidProductGuid;
    private readonly Guid _instanceGuid;
    private HIDDeviceDriver _driver;
    private Controller.Extension _extension;
    private HidInputReader _inputReader;
    private HidOutputReportHandler _outputReportHandler;
    /// <summary>
    /// Stays at the default value unless the constructor's special-case check matches, in which
    /// case it becomes Increasing or Decreasing.
    /// </summary>
    private HidStateKind _gamepadPlatform;
    private bool _isDisposed;
    /// <summary>
    /// -1 means no index was parsed; CompareDevices sorts such devices after those with a known
    /// index of the same kind.
    /// </summary>
    private int _primaryGamepadIndex = -1;

    public event Action<HidValueQueue> ValueQueueChanged;
    public event Action InputReceived;

    /// <summary>
    /// Any failure in the guarded block logs a warning, disposes whatever was acquired and
    /// rethrows, and Create turns that rethrow into a null result.
    /// </summary>
    private HidDevice2(UInt32 deviceSvc, int logicalDeviceIndex)
    {
        _serviceRef = deviceSvc;
        _logicalDeviceIndex = logicalDeviceIndex;
        try
        {
            // The service is retained here and released in Dispose, so the caller keeps ownership
            // of its own reference.
            IoKit.IOObjectRetain(deviceSvc);

            _usingIOHIDDeviceInterface = true;

            _hidDeviceRef = HidNativeApi.IOHIDDeviceCreate(CoreFoundationNative.kCFAllocatorDefault, deviceSvc);
            if (_hidDeviceRef == IntPtr.Zero) throw new Exception();

            // CreateProperties also builds the element list, so a device whose element array
            // cannot be read also fails construction.
            if (!CreateProperties()) throw new Exception();

            // Must follow CreateProperties, because it reads Transport from the properties
            // dictionary.
            SetConnectionType();
        }
        catch
        {
            Logger.LogWarning("Error creating HID device!");
            Dispose();
            throw;
        }

        _isAvailable = false;
        _valueQueue = null;
        _pendingReadCount = 0;

        // check for Steam Controller
        if (LocationId == 0L && VendorId == 1118 && ProductId == 0x028E && string.Equals(Manufacturer, "Microsoft", StringComparison.OrdinalIgnoreCase))
        {
            HidStateKind platform = HidStateKind.Centered;
            // The kind comes from the product name's prefix; a name matching neither prefix leaves
            // the kind at its default, and nothing further is changed.
            if (DisplayName.StartsWith("GamePad-", StringComparison.OrdinalIgnoreCase)) platform = HidStateKind.Increasing;
            else if (DisplayName.StartsWith("StreamingGamePad-", StringComparison.OrdinalIgnoreCase)) platform = HidStateKind.Decreasing;

            // parse index
            if (platform != HidStateKind.Centered)
            {
                int index;
                // Parses the text after the first '-': for example "GamePad-3" yields the
                // substring "3" and index 3, while "GamePad-x" fails to parse and leaves both the
                // index and the kind unchanged.
                if (Int32.TryParse(DisplayName.Substring(DisplayName.IndexOf('-') + 1), out index))
                {
                    _primaryGamepadIndex = index;
                    _gamepadPlatform = platform;

                    // change the properties
                    if (_properties.ContainsKey("Product")) _properties.Remove("Product");
                    // Each key is removed before Add because Dictionary.Add throws on a duplicate
                    // key. The rewritten values feed the ProductGuid and InstanceGuid computed
                    // below.
                    _properties.Add("Product", "Steam Controller " + index);
                    if (_properties.ContainsKey("VendorID")) _properties.Remove("VendorID");
                    _properties.Add("VendorID", 10462L);
                    if (_properties.ContainsKey("ProductID")) _properties.Remove("ProductID");
                    _properties.Add("ProductID", (long)0x11FC);
                    if (_properties.ContainsKey("Manufacturer")) _properties.Remove("Manufacturer");
                    _properties.Add("Manufacturer", "Valve Corporation");
                }
            }
        }

        _hidProductGuid = MiscTools.CreateHIDProductGuid(VendorId, ProductId);
        // The logical index is part of the hashed string, so two logical devices that share every
        // other property still get different instance GUIDs. Null strings are replaced with empty
        // ones before concatenation.
        _instanceGuid = MiscTools.CreateGuidHashSHA1(string.Concat(Manufacturer ?? string.Empty, DisplayName ?? string.Empty, VendorId, ProductId, SerialNumber ?? string.Empty, VersionNumber.ToString(), Transport ?? string.Empty, logicalDeviceIndex));
    }

    public OperationMode Mode
    {
        get
        {
            return _mode;
        }
        // The setter is ignored, with a warning, while the device is open or listening, because
        // StartListening and StopListening pick their setup and teardown paths from the current
        // mode.
        set
        {
            if (_mode == value) return;
            if (_isListening || _isOpen)
            {
                Logger.LogWarning("Mode cannot be changed while device is open!");
                return;
            }
            _mode = value;
        }
    }

    public int ElementCount
    {
        get
        {
            return _elementCount;
        }
    }

    public int LogicalDeviceIndex
    {
        get
        {
            return _logicalDeviceIndex;
        }
    }

    // Public properties

    public Dictionary<string, object> Properties { get { return _properties; } }

    public int MaxInputReportSize
    {
        get
        {
            // A stored value of zero or below falls back to the 512-byte default. For example, 64
            // gives 64, and 0 gives 512.
            int max = (int)CollectionTools.GetDictionaryValueSafe<long>(_properties, "MaxInputReportSize");
            if (max <= 0) max = kDefaultInputReportBufferSize;
            return max;
        }
    }

    public int MaxOutputReportSize
    {
        get
        {
            int max = (int)CollectionTools.GetDictionaryValueSafe<long>(_properties, "MaxOutputReportSize");
            if (max <= 0) max = kDefaultOutputReportBufferSize;
            return max;
        }
    }

    public List<HidElement> Elements { get { return _inputElements; } }

    /// <summary>
    /// Looks up elements by cookie anywhere in the element tree, including nested children.
    /// </summary>
    public HidElement GetElement(uint uniqueId)
    {
        return CollectionTools.GetDictionaryValueSafe<uint, HidElement>(_uniqueIdToElementLookup, uniqueId);
    }

    public HidUsage PrimaryUsage { get { return _primaryUsage; } }

    public HidValueQueue ValueQueue { get { return _valueQueue; } }

    /// <summary>
    /// Returns false after disposal even though the element list is not cleared.
    /// </summary>
    public bool HasElements
    {
        get
        {
            if (_isDisposed) return false;
            if (_inputElements == null || _inputElements.Count == 0) return false;
            return true;
        }
    }

    public IntPtr DeviceHandle { get { return _hidDeviceRef; } }

    public bool IsAvailable
    {
        get
        {
            return _isAvailable;
        }
        set
        {
            _isAvailable = value;
        }
    }

    public bool IsListening
    {
        get
        {
            return _isListening;
        }
    }

    public int PendingReadCount
    {
        get
        {
            return _pendingReadCount;
        }
        set
        {
            _pendingReadCount = value;
        }
    }

    public HidStateKind DeviceKind
    {
        get
        {
            return _gamepadPlatform;
        }
    }

    public int ProductIndex
    {
        get
        {
            return _primaryGamepadIndex;
        }
    }

    /// <summary>
    /// Reads the element's current value synchronously from the device. A null element, or any
    /// exception from the native calls, yields 0, so 0 cannot tell a failure from a real zero.
    /// </summary>
    public int GetElementValue(HidElement element)
    {
        if (element == null) return 0;
        try
        {
            IntPtr value;
            HidNativeApi.IOHIDDeviceGetValue(_hidDeviceRef, element.ElementRef, out value);
            return (int)HidNativeApi.IOHIDValueGetIntegerValue(value);
        }
        catch
        {
            return 0;
        }
    }

    public void SetOutputElements(List<HidElement> elements)
    {
        _outputElements = elements;
    }

    /// <summary>
    /// Does nothing unless updates are asynchronous and a queue exists. Once SetOutputElements has
    /// supplied a list, that list replaces the full input element list as the queue's contents.
    /// </summary>
    public void SyncValueQueue()
    {
        if (!HidDeviceMonitor.IsUpdateAsync) return;
        if (_valueQueue == null) return;
        if (_outputElements == null)
        {
            _valueQueue.AddElements(Elements, true);
        }
        else
        {
            _valueQueue.AddElements(_outputElements);
        }
    }

    /// <summary>
    /// The driver must be non-null, because its controller extension is created right away.
    /// </summary>
    public void SetDriver(HidOutputReportHandler outputReportHandler, HIDDeviceDriver driver)
    {
        _outputReportHandler = outputReportHandler;
        _driver = driver;
        _extension = driver.CreateControllerExtension();
    }

    /// <summary>
    /// If the device is closed, it is opened just for this write and closed again afterwards. A
    /// device that was already open stays open.
    /// </summary>
    public bool WriteOutputReport(OutputReport report)
    {
        if (_mode != OperationMode.Output)
        {
            Logger.LogWarning("Cannot write output report in the current device mode.");
            return false;
        }

        bool closeAfterWrite = false;
        if (!_isOpen)
        {
            // closeAfterWrite is set only when this call did the opening, so a device opened by
            // StartListening is never closed here.
            if (TryOpen()) closeAfterWrite = true;
            if (!_isOpen) return false;
        }

        bool result = WriteReport(ref report);
        if (closeAfterWrite) Close();
        return result;
    }

    /// <summary>
    /// Builds a multi-line diagnostic string, printing the usage page and usage in both decimal and
    /// hex.
    /// </summary>
    public string DescribeDevice()
    {
        string s = "";
        s += "Device Primary Usage Page = " + PrimaryUsage.UsagePage + " (0x" + PrimaryUsage.UsagePage.ToString("x") + ")\n";
        s += "Device Primary Usage = " + PrimaryUsage.Usage + " (0x" + PrimaryUsage.Usage.ToString("x") + ")\n";
        s += "Device Ref = " + _hidDeviceRef + "\n";
        s += "Device Service = " + _serviceRef + "\n";
        s += "Logical Device Number = " + _logicalDeviceIndex + "\n";
        return s;
    }

    public uint InstanceId
    {
        get
        {
            return _serviceRef;
        }
    }

    public DeviceConnectionType ConnectionType
    {
        get
        {
            return _connectionType;
        }
    }

    public string DisplayName
    {
        get
        {
            var value = CollectionTools.GetDictionaryValueSafe<string>(_properties, "Product");
            return StringTools.SanitizeDeviceString(value);
        }
    }

    public string Manufacturer
    {
        get
        {
            return StringTools.SanitizeDeviceString(CollectionTools.GetDictionaryValueSafe<string>(_properties, "Manufacturer"));
        }
    }

    public int VendorId
    {
        get
        {
            return (int)CollectionTools.GetDictionaryValueSafe<long>(_properties, "VendorID");
        }
    }

    public int ProductId
    {
        get
        {
            return (int)CollectionTools.GetDictionaryValueSafe<long>(_properties, "ProductID");
        }
    }

    public Guid ProductGuid
    {
        get
        {
            return _hidProductGuid;
        }
    }

    public Guid InstanceGuid
    {
        get
        {
            return _instanceGuid;
        }
    }

    public HIDDeviceDriver HidDriver
    {
        get
        {
            return _driver;
        }
        set
        {
            _driver = value;
        }
    }

    public Controller.Extension Extension
    {
        get
        {
            return _extension;
        }
        set
        {
            _extension = value;
        }
    }

    /// <summary>
    /// First sort key in CompareDevices. A value of 0 is one of the conditions for the
    /// constructor's special case.
    /// </summary>
    public long LocationId
    {
        get
        {
            return CollectionTools.GetDictionaryValueSafe<long>(_properties, "LocationID");
        }
    }

    public string SerialNumber
    {
        get
        {
            return StringTools.SanitizeDeviceString(CollectionTools.GetDictionaryValueSafe<string>(_properties, "SerialNumber"));
        }
    }

    public string Transport
    {
        get
        {
            return StringTools.SanitizeDeviceString(CollectionTools.GetDictionaryValueSafe<string>(_properties, "Transport"));
        }
    }

    public long VersionNumber
    {
        get
        {
            return CollectionTools.GetDictionaryValueSafe<long>(_properties, "VersionNumber");
        }
    }

    public ushort UsagePage
    {
        get
        {
            return (ushort)CollectionTools.GetDictionaryValueSafe<long>(_properties, "PrimaryUsagePage");
        }
    }

    public ushort Usage
    {
        get
        {
            return (ushort)CollectionTools.GetDictionaryValueSafe<long>(_properties, "PrimaryUsage");
        }
    }

    // Read

    public void Update()
    {
        // Uses the update loop that is currently running in ReInput.
        Update(ReInput.currentUpdateLoop);
    }

    public void Update(UpdateLoopType updateLoop)
    {
        // This is called before parsing input reports so the driver can prepare for input reports.
        if (_driver != null)
        {
            // The driver is updated before the reader is polled, so reports delivered during Poll
            // reach a driver that is already prepared for this loop.
            _driver.Update(updateLoop);
        }

        if (_inputReader != null)
        {
            _inputReader.Poll();
        }
    }

    public void UpdateFinished()
    {
    }

    public void StartListening()
    {
        if (_isListening) return;

        // The IOHIDDeviceOpen options are 1 when IsAvailable is set and 0 otherwise.
        uint options = _isAvailable ? 1u : 0u;
        if (!TryOpen(options))
        {
            Logger.LogError("Error opening HID device! This device will not function.");
            return;
        }

        // In Input mode the setup method does not set _isListening, so it is set below. In Output
        // mode the setup method sets it itself.
        switch (_mode)
        {
            case OperationMode.Input:
                {
                    IOKit_SetupPollMode();
                }
                break;

            case OperationMode.Output:
                {
                    IOKit_SetupAsyncMode();
                }
                break;
        }

        // Poll-mode setup closes the device when the value queue cannot be created, and this check
        // then leaves the device not listening.
        if (!_isOpen) return;
        _isListening = true;
    }

    public void StopListening()
    {
        if (!_isListening) return;

        // The teardown path is chosen from the current mode, which cannot have changed since
        // StartListening because the Mode setter refuses changes while listening.
        switch (_mode)
        {
            case OperationMode.Input:
                {
                    IOKit_StopPollMode();
                }
                break;

            case OperationMode.Output:
                {
                    IOKit_StopAsyncMode();
                }
                break;
        }

        // Close runs after the mode-specific teardown, and _isListening is cleared last, because
        // the stop methods return early unless it is still true.
        Close();
        _isListening = false;
    }

    // Communication

    private bool CreateProperties()
    {
        try
        {
            // A fresh dictionary is filled from the device. Any exception here, including from
            // CreateElementList, is logged and reported as false.
            _properties = new Dictionary<string, object>();
            HidDeviceInfo.AddDeviceProperties(_hidDeviceRef, _properties);
            CreateElementList();
            return true;
        }
        catch (Exception e)
        {
            string s = "An exception was thrown while trying to communicate with HID devices.\n";
            s += "If this is a Mac App Store application, you must request the correct entitlements to allow the application to communicate with HID devices. See Troubleshooting in the documentation for more information.\n\n";
            s += e;
            Logger.LogError(s);
            return false;
        }
    }

    private void CreateElementList()
    {
        // Copies all elements, with no matching dictionary. The result must be a CFArray, or
        // construction fails.
        IntPtr elementRefs = HidNativeApi.IOHIDDeviceCopyMatchingElements(_hidDeviceRef, IntPtr.Zero, 0u);
        if (elementRefs == IntPtr.Zero) throw new Exception("Error creating all device elements array!");
        if ((int)CoreFoundationNative.CFGetTypeID(elementRefs) != CfTypeIds.GetArrayTypeId()) throw new Exception("Error creating all device elements array!");
        CFIndex count = CoreFoundationNative.CFArrayGetCount(elementRefs);
        IntPtr[] cfArray = new IntPtr[(int)count];
        for (int i = 0; i < (int)count; i++)
        {
            cfArray[i] = CoreFoundationNative.CFArrayGetValueAtIndex(elementRefs, (CFIndex)i);
        }
        // The array entries are copied into a managed array first, because the CF array is
        // released before the element list is built.
        CoreFoundationNative.CFRelease(elementRefs);

        List<object> elements = HidDeviceInfo.BuildElementList(cfArray, true);
        if (elements == null) throw new Exception("No elements found in device.");

        _inputElements = HidElement.CreateChildren(elements);
        _elementCount = _inputElements.Count;

        // Indexes the dictionary directly and unboxes as long, so a missing key or a differently
        // typed value throws. CreateProperties then catches that and returns false.
        var pageId = (ushort)(long)_properties["PrimaryUsagePage"];
        var usageId = (ushort)(long)_properties["PrimaryUsage"];
        _primaryUsage = new HidUsage(pageId, usageId);

        _uniqueIdToElementLookup = new Dictionary<uint, HidElement>();
        ConstructUniqueIdToElementLookup(_inputElements);
    }

    /// <summary>
    /// Walks the tree depth-first. If two elements share a cookie, the one visited later replaces
    /// the earlier entry.
    /// </summary>
    private void ConstructUniqueIdToElementLookup(List<HidElement> elements)
    {
        for (int i = 0; i < elements.Count; i++)
        {
            var element = elements[i];
            _uniqueIdToElementLookup[element.Cookie] = element;
            var children = element.Children;
            if (children != null)
            {
                ConstructUniqueIdToElementLookup(children);
            }
        }
    }

    /// <summary>
    /// Matches transport names without regard to case: "USB" maps to Wired, the two Bluetooth names
    /// map to Bluetooth, and anything else maps to Unknown.
    /// </summary>
    private void SetConnectionType()
    {
        string transport = Transport;
        if (transport.Equals("USB", StringComparison.OrdinalIgnoreCase))
        {
            _connectionType = DeviceConnectionType.Wired;
            return;
        }
        if (transport.Equals("Bluetooth", StringComparison.OrdinalIgnoreCase) || transport.Equals("BluetoothLowEnergy", StringComparison.OrdinalIgnoreCase))
        {
            _connectionType = DeviceConnectionType.Bluetooth;
            return;
        }
        _connectionType = DeviceConnectionType.Unknown;
    }

    private void IOKit_SetupPollMode()
    {
        if (_isListening) return;
        // When updates are not asynchronous, no queue is created and the device stays open with no
        // value source attached.
        if (!HidDeviceMonitor.IsUpdateAsync) return;

        _valueQueue = CreateValueQueue(ValueQueueDepth);
        if (_valueQueue == null)
        {
            Close();
            return;
        }

        // The callback is set and the queue is filled with elements before it is scheduled on the
        // run loop.
        _valueQueue.SetValueCallback(new Action<HidValueQueue>(OnValueQueueChanged));
        SyncValueQueue();
        _valueQueue.ScheduleOnCurrentRunLoop();
    }

    private void IOKit_StopPollMode()
    {
        if (!_isListening) return;
        if (HidDeviceMonitor.IsUpdateAsync && _valueQueue != null)
        {
            _valueQueue.Dispose();
            _valueQueue = null;
        }
    }

    /// <summary>
    /// The reader is created lazily, with a buffer of MaxInputReportSize bytes. A failure to create
    /// or start it returns without subscribing and leaves _isListening false; the device stays
    /// open, though StartListening still marks it as listening.
    /// </summary>
    private void IOKit_SetupAsyncMode()
    {
        if (_isListening) return;
        if (_inputReader == null)
        {
            try
            {
                _inputReader = new HidInputReader(_hidDeviceRef, MaxInputReportSize);
            }
            catch
            {
                return;
            }
        }

        try
        {
            _inputReader.Start();
        }
        catch
        {
            return;
        }

        // The handler is attached only after Start succeeds, and IOKit_StopAsyncMode detaches it
        // before disposing the reader.
        _inputReader.InputReport += IOKit_HandleAsyncIOThread_inputDataReceived;

        _isListening = true;
    }

    private void IOKit_StopAsyncMode()
    {
        if (!_isListening) return;
        if (_inputReader == null) return;

        // Failures in Stop and Dispose are swallowed so that the reader is always detached and
        // cleared and listening is always reset.
        try
        {
            _inputReader.Stop();
        }
        catch
        {
        }

        _inputReader.InputReport -= IOKit_HandleAsyncIOThread_inputDataReceived;

        try
        {
            _inputReader.Dispose();
        }
        catch
        {
        }
        _inputReader = null;

        _isListening = false;
    }

    private bool WriteReport(ref OutputReport report)
    {
        // These checks repeat WriteOutputReport's mode and open checks and also reject an invalid
        // report. A native result other than 0 counts as failure.
        if (!report.IsValid) return false;
        if (_mode != OperationMode.Output) return false;
        if (!_isOpen) return false;

        try
        {
            int result = HidNativeApi.IOHIDDeviceSetReport(_hidDeviceRef, HidPropertyKeys.ReportType.Output, (CFIndex)report.reportId, report.buffer, (CFIndex)report.reportLength);
            return result == 0;
        }
        catch
        {
            return false;
        }
    }

    private bool TryOpen()
    {
        return TryOpen(0u);
    }

    /// <summary>
    /// A no-op returning true if the device is already open. A nonzero native result or an
    /// exception returns false and leaves _isOpen unset.
    /// </summary>
    private bool TryOpen(uint options)
    {
        if (_isOpen) return true;

        try
        {
            var result = HidNativeApi.IOHIDDeviceOpen(_hidDeviceRef, options);
            if (result != 0) return false;
            _isOpen = true;
            return true;
        }
        catch
        {
            return false;
        }
    }

    private void Close()
    {
        if (!_isOpen) return;

        try
        {
            // Closes only if the handle's CF type is still an IOHIDDevice. _isOpen is cleared
            // whether or not the close ran or threw.
            if (HidNativeApi.IOHIDDeviceGetTypeID() == CoreFoundationNative.CFGetTypeID(_hidDeviceRef))
            {
                HidNativeApi.IOHIDDeviceClose(_hidDeviceRef, 0u);
            }
        }
        catch
        {
        }

        _isOpen = false;
    }

    private HidValueQueue CreateValueQueue(uint depth)
    {
        return HidValueQueue.Create(_hidDeviceRef, depth);
    }

    private void OnValueQueueChanged(HidValueQueue queue)
    {
        if (ValueQueueChanged != null)
        {
            ValueQueueChanged(queue);
        }
    }

    /// <summary>
    /// Receives each report from the input reader. The raw buffer, length and timestamp go to the
    /// driver for parsing before InputReceived is raised.
    /// </summary>
    private void IOKit_HandleAsyncIOThread_inputDataReceived(uint reportId, IntPtr data, int length, double timestamp)
    {
        if (_driver != null)
        {
            _driver.ParseInputReport(data, length, timestamp);
        }
        if (InputReceived != null)
        {
            InputReceived();
        }
    }

    // Dispose

    ~HidDevice2()
    {
        // Finalization only marks the object disposed; the driver, handler and native references
        // are released only through Dispose().
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (_isDisposed) return;
        if (disposing)
        {
            // Dispose managed data

            if (_driver != null)
            {
                // The driver and the output report handler are disposed before StopListening, so
                // neither is still alive while the device is being closed.
                _driver.Dispose();
            }

            if (_outputReportHandler != null)
            {
                _outputReportHandler.Dispose();
            }

            StopListening();

            // Release CF objects

            if (_hidDeviceRef != IntPtr.Zero)
            {
                CoreFoundationNative.CFRelease(_hidDeviceRef);
                _hidDeviceRef = IntPtr.Zero;
            }

            // Releases the retain taken in the constructor, but only if that retain was reached.
            if (_serviceRef != 0 && _usingIOHIDDeviceInterface)
            {
                IoKit.IOObjectRelease(_serviceRef);
                _serviceRef = 0;
            }

            if (_runLoop != IntPtr.Zero)
            {
                CoreFoundationNative.CFRelease(_runLoop);
                _runLoop = IntPtr.Zero;
            }

            // Clearing the dictionary makes the descriptive properties unusable after disposal.
            _properties = null;
        }

        _isDisposed = true;
    }

    /// <summary>
    /// Returns null instead of throwing when construction fails, for example when the device handle
    /// cannot be created or its properties cannot be read.
    /// </summary>
    static public HidDevice2 Create(UInt32 deviceSvc, int logicalDeviceIndex)
    {
        try
        {
            return new HidDevice2(deviceSvc, logicalDeviceIndex);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Orders devices by LocationId, then LogicalDeviceIndex, then gamepad kind and index. Devices
    /// with a non-default kind sort before those with the default kind, and different non-default
    /// kinds follow enum order.
    /// </summary>
    public static int CompareDevices(HidDevice2 x, HidDevice2 y)
    {
        // Compare by location id
        if (x.LocationId > y.LocationId)
        {
            return 1;
        }
        else if (x.LocationId < y.LocationId)
        {
            return -1;
        }

        // Compare logical device index
        if (x.LogicalDeviceIndex > y.LogicalDeviceIndex)
        {
            return 1;
        }
        else if (x.LogicalDeviceIndex < y.LogicalDeviceIndex)
        {
            return -1;
        }

        // Compare gamepad index
        if (x._gamepadPlatform != HidStateKind.Centered)
        {
            if (x._gamepadPlatform == y._gamepadPlatform)
            {
                int index = x._primaryGamepadIndex;
                // For example, with the same kind, x index 2 and y index -1 returns -1, and x -1
                // with y 2 returns 1. When both indexes are known, or both are negative, CompareTo
                // decides.
                if (index >= 0 && y._primaryGamepadIndex < 0) return -1; // unknown index must be sorted last
                if (y._primaryGamepadIndex >= 0 && index < 0) return 1; // unknown index must be sorted last
                return index.CompareTo(y._primaryGamepadIndex);
            }
            else if (y._gamepadPlatform == HidStateKind.Centered)
            {
                return -1;
            }
            else
            {
                return x._gamepadPlatform.CompareTo(y._gamepadPlatform);
            }
        }
        // Reached only when x has the default kind, so a y with a special kind sorts first.
        if (y._gamepadPlatform != HidStateKind.Centered) return 1;
        return 0;
    }
}
