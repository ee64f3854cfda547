/*
 * Declares the IOKit HID functions used through P/Invoke, grouped by the object they act on. The
 * manager matches devices and reports their arrival and removal; the device exposes properties,
 * elements, values and reports; elements have descriptive getters; the queue buffers element
 * values; values expose their element and integer. Every function binds with the Cdecl convention
 * to IOKit at its fixed framework path. Callbacks are passed as raw function pointers, except
 * input reports, which take a marshalled delegate.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// IOKit HID Manager, device, element, queue and value functions.
/// </summary>
internal static class HidNativeApi {
    internal const string IOKitLibrary = "/System/Library/Frameworks/IOKit.framework/IOKit";

    #region Types

    /// <summary>IOHIDElementCookie.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HidElementCookie {
        /// <summary>
        /// Mirrors the native 32-bit cookie, an element's id within its device; the sequential
        /// layout lets IOHIDElementGetCookie return it by value.
        /// </summary>
        public uint Value;

        public static explicit operator uint(HidElementCookie cookie) {
            return cookie.Value;
        }
    }

    /// <summary>
    /// Cdecl matches IOKit's C callback. An instance handed to native code must stay referenced
    /// from managed code while it is registered, or the collector may free it and the native call
    /// would fail.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void IOHIDReportCallback(IntPtr context, int result, IntPtr sender, HidPropertyKeys.IOHIDReportType type, uint reportID, IntPtr report, CFIndex reportLength);

    #endregion

    #region Manager

    /// <summary>
    /// Returns a manager that the caller owns under Core Foundation's Create rule and must release.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDManagerCreate(IntPtr allocator, uint options);

    /// <summary>
    /// multiple is a CFArray of matching dictionaries; null matches every HID device.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDManagerSetDeviceMatchingMultiple(IntPtr manager, IntPtr multiple);

    /// <summary>
    /// Callbacks are raw function pointers, so the caller marshals them itself; context is handed
    /// back on each call.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDManagerRegisterDeviceMatchingCallback(IntPtr manager, IntPtr callback, IntPtr context);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDManagerRegisterDeviceRemovalCallback(IntPtr manager, IntPtr callback, IntPtr context);

    /// <summary>
    /// Manager callbacks fire only after the manager is scheduled on a run loop, and they run on
    /// that run loop's thread.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDManagerScheduleWithRunLoop(IntPtr manager, IntPtr runLoop, IntPtr runLoopMode);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDManagerUnscheduleFromRunLoop(IntPtr manager, IntPtr runLoop, IntPtr runLoopMode);

    /// <summary>
    /// Returns an IOReturn code, zero on success; options can request exclusive (seize) access.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDManagerOpen(IntPtr manager, uint options);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDManagerClose(IntPtr manager, uint options);

    #endregion

    #region Device

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDDeviceCreate(IntPtr allocator, uint service);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeHandleValue IOHIDDeviceGetTypeID();

    /// <summary>
    /// Follows the Get rule: the returned property, looked up by a CFString key, is not owned by
    /// the caller and may be null.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDDeviceGetProperty(IntPtr device, IntPtr key);

    /// <summary>
    /// Returns a CFArray that the caller owns under the Copy rule; a null matching dictionary
    /// returns all elements.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDDeviceCopyMatchingElements(IntPtr device, IntPtr matching, uint options);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceOpen(IntPtr device, uint options);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceClose(IntPtr device, uint options);

    /// <summary>
    /// On success, which is zero, fills value with an IOHIDValueRef that follows the Get rule.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceGetValue(IntPtr device, IntPtr element, out IntPtr value);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceSetReport(IntPtr device, HidPropertyKeys.ReportType reportType, CFIndex reportID, byte[] report, CFIndex reportLength);

    /// <summary>
    /// report is the caller's buffer, which IOKit fills for each input report, so it must stay
    /// allocated and unmoved while the callback is registered.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDDeviceRegisterInputReportCallback(IntPtr device, IntPtr report, CFIndex reportLength, IOHIDReportCallback callback, IntPtr context);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDDeviceRegisterRemovalCallback(IntPtr device, IntPtr callback, IntPtr context);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDDeviceScheduleWithRunLoop(IntPtr device, IntPtr runLoop, IntPtr runLoopMode);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDDeviceUnscheduleFromRunLoop(IntPtr device, IntPtr runLoop, IntPtr runLoopMode);

    #endregion

    #region Element

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeHandleValue IOHIDElementGetTypeID();

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDElementGetParent(IntPtr element);

    /// <summary>
    /// Returns a CFArray of child element references that the caller does not own.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDElementGetChildren(IntPtr element);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint IOHIDElementGetUsagePage(IntPtr element);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint IOHIDElementGetUsage(IntPtr element);

    /// <summary>
    /// The cookie is the element's id within its device, the same id a queued value's element
    /// carries.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern HidElementCookie IOHIDElementGetCookie(IntPtr element);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDElementGetName(IntPtr element);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool IOHIDElementHasNullState(IntPtr element);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool IOHIDElementHasPreferredState(IntPtr element);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool IOHIDElementIsArray(IntPtr element);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool IOHIDElementIsRelative(IntPtr element);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool IOHIDElementIsWrapping(IntPtr element);

    /// <summary>
    /// Size in bits of one value of this element in its report, for example 1 for an ordinary
    /// on/off button.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint IOHIDElementGetReportSize(IntPtr element);

    /// <summary>
    /// Logical max and min bound the integers the device reports for this element, and are returned
    /// as CFIndex.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeHandleValue IOHIDElementGetLogicalMax(IntPtr element);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeHandleValue IOHIDElementGetLogicalMin(IntPtr element);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern HidPropertyKeys.IOHIDElementType IOHIDElementGetType(IntPtr element);

    #endregion

    #region Queue

    /// <summary>
    /// depth caps how many values the queue buffers; the returned queue is owned by the caller.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDQueueCreate(IntPtr allocator, IntPtr device, CFIndex depth, uint options);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDQueueAddElement(IntPtr queue, IntPtr element);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDQueueRegisterValueAvailableCallback(IntPtr queue, IntPtr callback, IntPtr context);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDQueueScheduleWithRunLoop(IntPtr queue, IntPtr runLoop, IntPtr runLoopMode);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDQueueUnscheduleFromRunLoop(IntPtr queue, IntPtr runLoop, IntPtr runLoopMode);

    /// <summary>
    /// A queue delivers values only after elements are added and it is started; its callback also
    /// needs the queue scheduled on a run loop.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDQueueStart(IntPtr queue);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDQueueStop(IntPtr queue);

    /// <summary>
    /// Returns the next value as a reference the caller owns under the Copy rule, or null when
    /// nothing arrives within timeout seconds.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDQueueCopyNextValueWithTimeout(IntPtr queue, double timeout);

    #endregion

    #region Value

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDValueGetElement(IntPtr value);

    /// <summary>
    /// The raw integer as reported by the device, before any scaling into a range.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern long IOHIDValueGetIntegerValue(IntPtr value);

    #endregion
}
