/*
 * Watches for HID joysticks, gamepads and multi-axis controllers through an IOKit HID manager and
 * forwards each attach or detach event to a JoystickManager, which owns the device list and input
 * values. The constructor registers the instance with ObjectInstanceTracker and builds the
 * manager, whose native callbacks get the tracker id as their context so the static handlers can
 * find the right instance. Update polls values only when the monitor is not in async mode. Dispose
 * unregisters the id, disposes the listener, then closes and releases the native manager and run
 * loop.
 */
using System;
using System.Runtime.InteropServices;
using Rewired.Utils.Attributes;

internal sealed class HidDeviceMonitor : IDisposable {
    private const int kCFNumberIntType = 9;

    /// <summary>
    /// Static, so it is shared by every instance: each constructor overwrites it and IsUpdateAsync
    /// reports the value from the most recent one.
    /// </summary>
    private static bool _updateAsync;
    private bool _initialized = false;
    private JoystickManager _listener;
    private bool _useCustomDrivers;
    /// <summary>
    /// Tracker id passed to the native callbacks as their context pointer; it is narrowed through
    /// int so it fits an IntPtr on 32-bit as well.
    /// </summary>
    private readonly uint _instanceId;
    /// <summary>
    /// The delegates are kept in fields so the GC cannot collect them while native code holds the
    /// function pointers made from them.
    /// </summary>
    private DeviceMatchingCallback _deviceAddedCallback;
    private DeviceRemovalCallback _deviceRemovedCallback;
    private bool _isDisposed;

    public static bool IsUpdateAsync { get { return _updateAsync; } }
    public static bool Is64Bit { get { return IntPtr.Size == 8; } }

    private IntPtr _managerRef = IntPtr.Zero;
    private IntPtr _runLoop = IntPtr.Zero;

    public HidDeviceMonitor(bool updateAsync, bool useCustomDrivers, ElementCallback elementChangedCallback,
        HidVoidAction attachedCallback, DetachCallback detachedCallback) {
        // Registration must come before SetupDeviceChangeCallback, because the id it returns
        // becomes the callback context.
        _instanceId = Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.Register(this);
        _useCustomDrivers = useCustomDrivers;
        _updateAsync = updateAsync;

        // Created before the native callbacks are registered, since both handlers dereference
        // _listener.
        _listener = new JoystickManager(_useCustomDrivers, elementChangedCallback, attachedCallback, detachedCallback);
        SetupDeviceChangeCallback();
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The tracker is touched only on the disposing path, while the listener and the native manager
    /// are released on both paths; _isDisposed makes a second call a no-op.
    /// </summary>
    private void Dispose(bool disposing) {
        if (_isDisposed) return;

        if (disposing) {
            // After this, any late native callback carrying this id finds no instance and is
            // ignored.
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
        // Returns 0 once Dispose has nulled the listener.
        return _listener == null ? 0 : _listener.JoystickCount;
    }

    public HidDevice[] GetDevices() {
        // Callers get an empty array instead of null when the listener has no joystick array.
        return _listener.Joysticks ?? (new HidDevice[0]);
    }

    public void Update() {
        // In async mode this does nothing, and values are read only through direct PollDevices
        // calls.
        if(!IsUpdateAsync) PollDevices();
    }

    public void PollDevices() {
        _listener.UpdateValues();
    }

    private void SetupDeviceChangeCallback() {
        if (_initialized) return;

        // Create the USB HID device manager reference
        _managerRef = HidNativeApi.IOHIDManagerCreate(CoreFoundationNative.kCFAllocatorDefault, 0u);

        // kCFTypeArrayCallBacks makes the array retain each appended value, so each dictionary can
        // be released right after it is appended.
        IntPtr matchesList = CoreFoundationNative.CFArrayCreateMutable(CoreFoundationNative.kCFAllocatorDefault, (CFIndex)0, CoreFoundationNative.kCFTypeArrayCallBacks);
        if (matchesList != IntPtr.Zero) {
            // Generic Desktop usages 4, 5 and 8 are matched, as the error messages below name
            // them: joystick, gamepad and multi-axis controller.
            IntPtr joystickDevice = CreateDeviceMatchingCFType(HidUsageRouter.GenericDesktopPage, 4u);
            if (joystickDevice != IntPtr.Zero) {
                CoreFoundationNative.CFArrayAppendValue(matchesList, joystickDevice);
                CoreFoundationNative.CFRelease(joystickDevice);
            } else { Rewired.Logger.LogError("Failed to create joystick dictionary."); }

            IntPtr gamePadDevice = CreateDeviceMatchingCFType(HidUsageRouter.GenericDesktopPage, 5u);
            if (gamePadDevice != IntPtr.Zero) {
                CoreFoundationNative.CFArrayAppendValue(matchesList, gamePadDevice);
                CoreFoundationNative.CFRelease(gamePadDevice);
            } else { Rewired.Logger.LogError("Failed to create gamepad dictionary."); }

            IntPtr multiAxisDevice = CreateDeviceMatchingCFType(HidUsageRouter.GenericDesktopPage, 8u);
            if (multiAxisDevice != IntPtr.Zero) {
                CoreFoundationNative.CFArrayAppendValue(matchesList, multiAxisDevice);
                CoreFoundationNative.CFRelease(multiAxisDevice);
            } else { Rewired.Logger.LogError("Failed to create multi-axis controller dictionary."); }
            GC.KeepAlive(multiAxisDevice);
        } else {
            Rewired.Logger.LogError("Failed to create array.");
        }

        // The manager matches a device that fits any one of the dictionaries; the local array
        // reference is released once it has been handed over.
        HidNativeApi.IOHIDManagerSetDeviceMatchingMultiple(_managerRef, matchesList);
        GC.KeepAlive(matchesList);
        CoreFoundationNative.CFRelease(matchesList);

        // Add a callback for when a device is connected or disconnected
        _deviceAddedCallback = OnDeviceAdded;
        _deviceRemovedCallback = OnDeviceRemoved;
        // The context is the tracker id, not a handle to this object, so a callback arriving after
        // disposal cannot reach a freed instance.
        HidNativeApi.IOHIDManagerRegisterDeviceMatchingCallback(_managerRef, Marshal.GetFunctionPointerForDelegate(_deviceAddedCallback), new IntPtr((int)_instanceId));
        HidNativeApi.IOHIDManagerRegisterDeviceRemovalCallback(_managerRef, Marshal.GetFunctionPointerForDelegate(_deviceRemovedCallback), new IntPtr((int)_instanceId));

        // Schedule the callback on a run loop
        _runLoop = CoreFoundationNative.CFRetain(CoreFoundationNative.CFRunLoopGetCurrent());
        HidNativeApi.IOHIDManagerScheduleWithRunLoop(_managerRef, _runLoop, CoreFoundationNative.kCFRunLoopDefaultMode);

        // Open the manager
        HidNativeApi.IOHIDManagerOpen(_managerRef, 0u);

        _initialized = true;
    }

    private void DestroyDeviceChangeCallback() {
        if (!_initialized) return;
        // Teardown runs in reverse of setup: close, clear both callbacks, unschedule, then release
        // the run loop and the manager.
        HidNativeApi.IOHIDManagerClose(_managerRef, 0u);
        HidNativeApi.IOHIDManagerRegisterDeviceMatchingCallback(_managerRef, IntPtr.Zero, IntPtr.Zero);
        HidNativeApi.IOHIDManagerRegisterDeviceRemovalCallback(_managerRef, IntPtr.Zero, IntPtr.Zero);
        HidNativeApi.IOHIDManagerUnscheduleFromRunLoop(_managerRef, _runLoop, CoreFoundationNative.kCFRunLoopDefaultMode);
        CoreFoundationNative.CFRelease(_runLoop);
        CoreFoundationNative.CFRelease(_managerRef);
        _managerRef = IntPtr.Zero;
        _initialized = false;
    }

    [MonoPInvokeCallback(typeof(DeviceMatchingCallback))]
    private static void OnDeviceAdded(IntPtr context, int result, IntPtr sender, IntPtr inIOHIDDeviceRef) {
        HidDeviceMonitor controllerDetector;
        // The context is converted back to the uint id; the device reference is not used, and the
        // listener only receives a notice that something attached.
        if (Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.TryGetInstance<HidDeviceMonitor>((uint)context.ToInt32(), out controllerDetector)) controllerDetector._listener.OnJoystickAttached();
    }

    [MonoPInvokeCallback(typeof(DeviceRemovalCallback))]
    private static void OnDeviceRemoved(IntPtr context, int result, IntPtr sender, IntPtr inIOHIDDeviceRef) {
        HidDeviceMonitor controllerDetector;
        if (Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.TryGetInstance<HidDeviceMonitor>((uint)context.ToInt32(), out controllerDetector)) controllerDetector._listener.OnJoystickDetached(); // call instance method
    }

    // Add a HID device usagePage and usage to a dictionary so it can be used for matching when device is connected
    private IntPtr CreateDeviceMatchingCFType(uint usagePage, uint usage) {
        // Example: (GenericDesktopPage, 5) yields a dictionary holding both the usage page and
        // usage keys. A zero page leaves the dictionary empty, and a zero usage adds only the
        // page. The caller owns the result and must CFRelease it.
        IntPtr dictionary = CoreFoundationNative.CFDictionaryCreateMutable(CoreFoundationNative.kCFAllocatorDefault, (CFIndex)0, CoreFoundationNative.kCFTypeDictionaryKeyCallBacks, CoreFoundationNative.kCFTypeDictionaryValueCallBacks);
        // Pinning gives CFNumberCreate a stable address to read each uint from.
        GCHandle intPtrForUsagePage = GCHandle.Alloc(usagePage, GCHandleType.Pinned);
        GCHandle intPtrForUsage = GCHandle.Alloc(usage, GCHandleType.Pinned);
        IntPtr addrUsagePage = intPtrForUsagePage.AddrOfPinnedObject();
        IntPtr addrUsage = intPtrForUsage.AddrOfPinnedObject();

        if (dictionary == IntPtr.Zero) {
            Rewired.Logger.LogError("CFDictionaryCreateMutable failed.");
        } else if (usagePage > 0) {
            IntPtr number = CoreFoundationNative.CFNumberCreate(CoreFoundationNative.kCFAllocatorDefault, kCFNumberIntType, addrUsagePage);
            if (number != IntPtr.Zero) {
                CoreFoundationNative.CFDictionarySetValue(dictionary, (IntPtr)HidPropertyKeys.kIOHIDDeviceUsagePageKey, number);
                // The dictionary's value callbacks retain the number, so the local reference can
                // be dropped.
                CoreFoundationNative.CFRelease(number);

                if (usage > 0) {
                    IntPtr usageNumber = CoreFoundationNative.CFNumberCreate(CoreFoundationNative.kCFAllocatorDefault, kCFNumberIntType, addrUsage);
                    if (usageNumber != IntPtr.Zero) {
                        CoreFoundationNative.CFDictionarySetValue(dictionary, (IntPtr)HidPropertyKeys.kIOHIDDeviceUsageKey, usageNumber);
                        CoreFoundationNative.CFRelease(usageNumber);
                    } else {
                        Rewired.Logger.LogError("CFNumberCreate(usage) failed.");
                    }
                }
            } else {
                Rewired.Logger.LogError("CFNumberCreate(usage page) failed.");
            }
        }

        // Both handles are freed on every path, including the failure branches.
        intPtrForUsagePage.Free();
        intPtrForUsage.Free();
        GC.KeepAlive(addrUsagePage);
        GC.KeepAlive(addrUsage);

        return dictionary;
    }

    /// <summary>
    /// Both signatures take the context, result, sender and device reference, and use the Cdecl
    /// convention for native callbacks.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void DeviceRemovalCallback(IntPtr inContext, int inResult, IntPtr inSender, IntPtr inIOHIDDeviceRef);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void DeviceMatchingCallback(IntPtr inContext, int inResult, IntPtr inSender, IntPtr inIOHIDDeviceRef);
}
