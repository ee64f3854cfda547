/*
 * P/Invoke bindings for walking the IOKit registry: IOServiceMatching builds a matching dictionary
 * for a class name, IOServiceGetMatchingServices turns it into an iterator, IOIteratorNext yields
 * services until it returns 0, and IOObjectRetain and IOObjectRelease count references on those
 * handles.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// IOKit registry: service matching, iterators and object references.
/// </summary>
internal static class IoKit {
    private const string IOKitLibrary = HidNativeApi.IOKitLibrary;

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOServiceMatching([MarshalAs(UnmanagedType.LPUTF8Str)] string name);

    /// <summary>
    /// IOKit consumes one reference to the matching dictionary here, so the caller must not release
    /// it again afterwards.
    /// </summary>
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOServiceGetMatchingServices(uint masterPort, IntPtr matching, out uint existing);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint IOIteratorNext(uint iterator);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOObjectRetain(uint obj);

    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOObjectRelease(uint obj);
}
