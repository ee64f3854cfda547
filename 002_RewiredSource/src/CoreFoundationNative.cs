// CFIndex: a signed integer the size of a pointer, as NativeHandleValue already is.
global using CFIndex = NativeHandleValue;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Returns the CoreFoundation array type id as an int, so callers can compare it with CFGetTypeID
/// of an object.
/// </summary>
internal static class CfTypeIds {
    public static int GetArrayTypeId() {
        return CoreFoundationNative.CFArrayGetTypeID();
    }
}

/// <summary>
/// CoreFoundation types, collections, numbers and run loop.
/// </summary>
internal static partial class CoreFoundationNative {
    /// <summary>
    /// Absolute path of the framework binary, used both by every DllImport here and by GetSymbol.
    /// </summary>
    internal const string CoreFoundationLibrary = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

    /// <summary>
    /// CFNumberType codes for signed 32- and 64-bit integers, which tell CFNumberGetValue what
    /// width to convert to.
    /// </summary>
    private const long kCFNumberSInt32Type = 3;
    private const long kCFNumberSInt64Type = 4;

    #region Constants

    /// <summary>kCFAllocatorDefault (a CFAllocatorRef variable).</summary>
    public static IntPtr kCFAllocatorDefault { get { return Marshal.ReadIntPtr(GetSymbol("kCFAllocatorDefault")); } }

    /// <summary>kCFRunLoopDefaultMode (a CFStringRef variable).</summary>
    public static IntPtr kCFRunLoopDefaultMode { get { return Marshal.ReadIntPtr(GetSymbol("kCFRunLoopDefaultMode")); } }

    /// <summary>&amp;kCFTypeArrayCallBacks.</summary>
    public static IntPtr kCFTypeArrayCallBacks { get { return GetSymbol("kCFTypeArrayCallBacks"); } }

    /// <summary>&amp;kCFTypeDictionaryKeyCallBacks.</summary>
    public static IntPtr kCFTypeDictionaryKeyCallBacks { get { return GetSymbol("kCFTypeDictionaryKeyCallBacks"); } }

    /// <summary>&amp;kCFTypeDictionaryValueCallBacks.</summary>
    public static IntPtr kCFTypeDictionaryValueCallBacks { get { return GetSymbol("kCFTypeDictionaryValueCallBacks"); } }

    /// <summary>
    /// Loads the framework and returns the address of an exported data symbol. The allocator and
    /// run-loop-mode properties read the pointer stored at that address, while the callback-table
    /// properties pass the address itself, because the API expects a pointer to those structures.
    /// NativeLibrary.Load and GetExport throw if the library or symbol cannot be found.
    /// </summary>
    private static IntPtr GetSymbol(string name) {
        IntPtr library = NativeLibrary.Load(CoreFoundationLibrary, typeof(CoreFoundationNative).Assembly, null);
        return NativeLibrary.GetExport(library, name);
    }

    #endregion

    #region Types

    /// <summary>
    /// Each object returned by a Create function below is owned by the caller and needs one
    /// matching CFRelease; objects from Get functions are not owned.
    /// </summary>
    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CFRelease(IntPtr cf);

    /// <summary>
    /// Adds one reference and returns the same object, which must later be balanced by CFRelease.
    /// </summary>
    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr CFRetain(IntPtr cf);

    /// <summary>
    /// Compare the result with CFNumberGetTypeID, CFBooleanGetTypeID or CFArrayGetTypeID to learn
    /// an object's kind before reading it with a type-specific call.
    /// </summary>
    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeHandleValue CFGetTypeID(IntPtr cf);

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeHandleValue CFNumberGetTypeID();

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeHandleValue CFBooleanGetTypeID();

    /// <summary>
    /// Marshalled as one byte because the native Boolean result is a single byte.
    /// </summary>
    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool CFBooleanGetValue(IntPtr boolean);

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeHandleValue CFArrayGetTypeID();

    #endregion

    #region Run Loop

    /// <summary>
    /// Run loop of the calling thread; not owned, so it is not released.
    /// </summary>
    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr CFRunLoopGetCurrent();

    #endregion

    #region Array

    /// <summary>
    /// A capacity of 0 means no fixed limit; with kCFTypeArrayCallBacks the array retains appended
    /// values and releases them when it is freed.
    /// </summary>
    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr CFArrayCreateMutable(IntPtr allocator, CFIndex capacity, IntPtr callBacks);

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CFArrayAppendValue(IntPtr array, IntPtr value);

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern CFIndex CFArrayGetCount(IntPtr array);

    /// <summary>
    /// Index must lie in 0 to count minus one; the returned value is not retained for the caller.
    /// </summary>
    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr CFArrayGetValueAtIndex(IntPtr array, CFIndex index);

    #endregion

    #region Dictionary

    /// <summary>
    /// With the kCFType key and value callbacks the dictionary retains what it stores; the result
    /// is owned by the caller.
    /// </summary>
    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr CFDictionaryCreateMutable(IntPtr allocator, CFIndex capacity, IntPtr keyCallBacks, IntPtr valueCallBacks);

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CFDictionarySetValue(IntPtr dictionary, IntPtr key, IntPtr value);

    /// <summary>
    /// Returns NULL both for a missing key and for a stored NULL, so CFDictionaryContainsKey is the
    /// way to tell them apart.
    /// </summary>
    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr CFDictionaryGetValue(IntPtr dictionary, IntPtr key);

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool CFDictionaryContainsKey(IntPtr dictionary, IntPtr key);

    #endregion

    #region Number

    /// <summary>
    /// valuePtr must point to a value of the width named by theType; the number is copied and the
    /// result is owned by the caller.
    /// </summary>
    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr CFNumberCreate(IntPtr allocator, long theType, IntPtr valuePtr);

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern long CFNumberGetByteSize(IntPtr number);

    /// <summary>
    /// The bool result reports whether the conversion was exact; both wrappers below ignore it.
    /// </summary>
    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static extern bool CFNumberGetValue(IntPtr number, long theType, out long value);

    /// <summary>The number as a 32-bit integer.</summary>
    public static int CFNumberGetIntValue(IntPtr number) {
        long value;
        // Only four bytes are written for the 32-bit type, so the cast below keeps just the low
        // half of the long.
        CFNumberGetValue(number, kCFNumberSInt32Type, out value);
        return (int)value;
    }

    /// <summary>The number as a 64-bit integer.</summary>
    public static long CFNumberGetLongValue(IntPtr number) {
        long value;
        CFNumberGetValue(number, kCFNumberSInt64Type, out value);
        return value;
    }

    /// <summary>
    /// Reads as 64-bit and truncates; for example 4294967295 stays 4294967295, while -1 also
    /// becomes 4294967295.
    /// </summary>
    public static uint CFNumberGetUInt32Value(IntPtr number) {
        return (uint)CFNumberGetLongValue(number);
    }

    #endregion
}
