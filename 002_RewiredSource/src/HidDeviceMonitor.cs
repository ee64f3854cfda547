using System;
using System.Runtime.InteropServices;
using Rewired.Utils.Attributes;

internal sealed class HidDeviceMonitor : IDisposable {
    private const int kCFNumberIntType = 9;

    private static bool _updateAsync;
    private bool _initialized = false;
    private JoystickManager _listener;
    private bool _useCustomDrivers;
    private readonly uint _instanceId;
    private DeviceMatchingCallback _deviceAddedCallback;
    private DeviceRemovalCallback _deviceRemovedCallback;
    private bool _isDisposed;

    public static bool IsUpdateAsync { get { return _updateAsync; } }
    public static bool Is64Bit { get { return IntPtr.Size == 8; } }

    private IntPtr _managerRef = IntPtr.Zero;
    private IntPtr _runLoop = IntPtr.Zero;

    public HidDeviceMonitor(bool updateAsync, bool useCustomDrivers, ElementCallback elementChangedCallback,
        HidVoidAction attachedCallback, DetachCallback detachedCallback) {
        _instanceId = Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.Register(this);
        _useCustomDrivers = useCustomDrivers;
        _updateAsync = updateAsync;

        _listener = new JoystickManager(_useCustomDrivers, elementChangedCallback, attachedCallback, detachedCallback);
        SetupDeviceChangeCallback();
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing) {
        if (_isDisposed) return;

        if (disposing) {
            Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.Unregister(_instanceId);
        }

        if (_listener != null) {
            _listener.Dispose();
            _listener = null;
        }

        DestroyDeviceChangeCallback();

        _isDisposed = true;
    }

    ~HidDeviceMonitor() {
        Dispose(false);
    }

    public int RefreshAndCountDevices() {
        _listener.RefreshJoysticks();
        return GetDeviceCount();
    }

    public int GetDeviceCount() {
        return _listener == null ? 0 : _listener.ElementCount;
    }

    public HidDevice[] GetDevices() {
        return _listener.Elements ?? (new HidDevice[0]);
    }

    public void Update() {
        if(!IsUpdateAsync) PollDevices();
    }

    public void PollDevices() {
        _listener.UpdateValues();
    }

    private void SetupDeviceChangeCallback() {
        if (_initialized) return;

        // Create the USB HID device manager reference
        _managerRef = HidNativeApi.IOHIDManagerCreate(CoreFoundationNative2.kCFAllocatorDefault, 0u);

        IntPtr matchesList = CoreFoundationNative2.CFArrayCreateMutable(CoreFoundationNative2.kCFAllocatorDefault, (CFIndex)0, CoreFoundationNative2.kCFTypeArrayCallBacks);
        if (matchesList != IntPtr.Zero) {
            IntPtr joystickDevice = CreateDeviceMatchingCFType(1u, 4u);
            if (joystickDevice != IntPtr.Zero) {
                CoreFoundationNative2.CFArrayAppendValue(matchesList, joystickDevice);
                CoreFoundationNative2.CFRelease(joystickDevice);
            } else { Rewired.Logger.LogError("Failed to create joystick dictionary."); }

            IntPtr gamePadDevice = CreateDeviceMatchingCFType(1u, 5u);
            if (gamePadDevice != IntPtr.Zero) {
                CoreFoundationNative2.CFArrayAppendValue(matchesList, gamePadDevice);
                CoreFoundationNative2.CFRelease(gamePadDevice);
            } else { Rewired.Logger.LogError("Failed to create gamepad dictionary."); }

            IntPtr multiAxisDevice = CreateDeviceMatchingCFType(1u, 8u);
            if (multiAxisDevice != IntPtr.Zero) {
                CoreFoundationNative2.CFArrayAppendValue(matchesList, multiAxisDevice);
                CoreFoundationNative2.CFRelease(multiAxisDevice);
            } else { Rewired.Logger.LogError("Failed to create multi-axis controller dictionary."); }
            GC.KeepAlive(multiAxisDevice);
        } else {
            Rewired.Logger.LogError("Failed to create array.");
        }

        HidNativeApi.IOHIDManagerSetDeviceMatchingMultiple(_managerRef, matchesList);
        GC.KeepAlive(matchesList);
        CoreFoundationNative2.CFRelease(matchesList);

        // Add a callback for when a device is connected or disconnected
        _deviceAddedCallback = OnDeviceAdded;
        _deviceRemovedCallback = OnDeviceRemoved;
        HidNativeApi.IOHIDManagerRegisterDeviceMatchingCallback(_managerRef, Marshal.GetFunctionPointerForDelegate(_deviceAddedCallback), new IntPtr((int)_instanceId));
        HidNativeApi.IOHIDManagerRegisterDeviceRemovalCallback(_managerRef, Marshal.GetFunctionPointerForDelegate(_deviceRemovedCallback), new IntPtr((int)_instanceId));

        // Schedule the callback on a run loop
        _runLoop = CoreFoundationNative2.CFRetain(CoreFoundationNative2.CFRunLoopGetCurrent());
        HidNativeApi.IOHIDManagerScheduleWithRunLoop(_managerRef, _runLoop, CoreFoundationNative2.kCFRunLoopDefaultMode);

        // Open the manager
        HidNativeApi.IOHIDManagerOpen(_managerRef, 0u);

        _initialized = true;
    }

    private void DestroyDeviceChangeCallback() {
        if (!_initialized) return;
        HidNativeApi.IOHIDManagerClose(_managerRef, 0u);
        HidNativeApi.IOHIDManagerRegisterDeviceMatchingCallback(_managerRef, IntPtr.Zero, IntPtr.Zero);
        HidNativeApi.IOHIDManagerRegisterDeviceRemovalCallback(_managerRef, IntPtr.Zero, IntPtr.Zero);
        HidNativeApi.IOHIDManagerUnscheduleFromRunLoop(_managerRef, _runLoop, CoreFoundationNative2.kCFRunLoopDefaultMode);
        CoreFoundationNative2.CFRelease(_runLoop);
        CoreFoundationNative2.CFRelease(_managerRef);
        _managerRef = IntPtr.Zero;
        _initialized = false;
    }

    [MonoPInvokeCallback(typeof(DeviceMatchingCallback))]
    private static void OnDeviceAdded(IntPtr context, int result, IntPtr sender, IntPtr inIOHIDDeviceRef) {
        HidDeviceMonitor controllerDetector;
        if (Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.TryGetInstance<HidDeviceMonitor>((uint)context.ToInt32(), out controllerDetector)) controllerDetector._listener.OnJoystickAttached();
    }

    [MonoPInvokeCallback(typeof(DeviceRemovalCallback))]
    private static void OnDeviceRemoved(IntPtr context, int result, IntPtr sender, IntPtr inIOHIDDeviceRef) {
        HidDeviceMonitor controllerDetector;
        if (Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.TryGetInstance<HidDeviceMonitor>((uint)context.ToInt32(), out controllerDetector)) controllerDetector._listener.OnJoystickDetached(); // call instance method
    }

    // Add a HID device usagePage and usage to a dictionary so it can be used for matching when device is connected
    private IntPtr CreateDeviceMatchingCFType(uint usagePage, uint usage) {
        IntPtr dictionary = CoreFoundationNative2.CFDictionaryCreateMutable(CoreFoundationNative2.kCFAllocatorDefault, (CFIndex)0, CoreFoundationNative2.kCFTypeDictionaryKeyCallBacks, CoreFoundationNative2.kCFTypeDictionaryValueCallBacks);
        GCHandle intPtrForUsagePage = GCHandle.Alloc(usagePage, GCHandleType.Pinned);
        GCHandle intPtrForUsage = GCHandle.Alloc(usage, GCHandleType.Pinned);
        IntPtr addrUsagePage = intPtrForUsagePage.AddrOfPinnedObject();
        IntPtr addrUsage = intPtrForUsage.AddrOfPinnedObject();

        if (dictionary == IntPtr.Zero) {
            Rewired.Logger.LogError("CFDictionaryCreateMutable failed.");
        } else if (usagePage > 0) {
            IntPtr number = CoreFoundationNative2.CFNumberCreate(CoreFoundationNative2.kCFAllocatorDefault, kCFNumberIntType, addrUsagePage);
            if (number != IntPtr.Zero) {
                CoreFoundationNative2.CFDictionarySetValue(dictionary, (IntPtr)HidPropertyKeys.kIOHIDDeviceUsagePageKey, number);
                CoreFoundationNative2.CFRelease(number);

                if (usage > 0) {
                    IntPtr usageNumber = CoreFoundationNative2.CFNumberCreate(CoreFoundationNative2.kCFAllocatorDefault, kCFNumberIntType, addrUsage);
                    if (usageNumber != IntPtr.Zero) {
                        CoreFoundationNative2.CFDictionarySetValue(dictionary, (IntPtr)HidPropertyKeys.kIOHIDDeviceUsageKey, usageNumber);
                        CoreFoundationNative2.CFRelease(usageNumber);
                    } else {
                        Rewired.Logger.LogError("CFNumberCreate(usage) failed.");
                    }
                }
            } else {
                Rewired.Logger.LogError("CFNumberCreate(usage page) failed.");
            }
        }

        intPtrForUsagePage.Free();
        intPtrForUsage.Free();
        GC.KeepAlive(addrUsagePage);
        GC.KeepAlive(addrUsage);

        return dictionary;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void DeviceRemovalCallback(IntPtr inContext, int inResult, IntPtr inSender, IntPtr inIOHIDDeviceRef);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void DeviceMatchingCallback(IntPtr inContext, int inResult, IntPtr inSender, IntPtr inIOHIDDeviceRef);
}
