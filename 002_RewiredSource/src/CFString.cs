/*
 * Wraps a Core Foundation string built from a managed string, keeping the managed text next to the
 * native CFStringRef and releasing that reference from the finalizer. The static helper copies a
 * CFStringRef's UTF-16 characters back into a managed string.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// A CFStringRef made from a managed string; released when collected.
/// </summary>
internal sealed class CFString {
    private const string CoreFoundationLibrary = CoreFoundationNative.CoreFoundationLibrary;

    private IntPtr handle;
    public readonly string value;

    public CFString(string value) {
        this.value = value;
        // IntPtr.Zero selects Core Foundation's default allocator, and the length is counted in
        // UTF-16 code units, matching string.Length.
        handle = CFStringCreateWithCharacters(IntPtr.Zero, value, (CFIndex)value.Length);
    }

    ~CFString() {
        // The reference came from a Create function, so this object owns it and releases it here.
        if (handle != IntPtr.Zero) CoreFoundationNative.CFRelease(handle);
    }

    public static explicit operator IntPtr(CFString s) {
        // A null wrapper converts to a null pointer instead of throwing.
        return s == null ? IntPtr.Zero : s.handle;
    }

    #region Static

    public static string GetStringFromCFString(IntPtr cfString) {
        if (cfString == IntPtr.Zero) return null;
        int length = (int)CFStringGetLength(cfString);
        var chars = new char[length];
        // Copies the whole range from 0 to length in one call; CFRange fields are CFIndex-sized,
        // hence IntPtr.
        CFStringGetCharacters(cfString, new CFRange { location = IntPtr.Zero, length = new IntPtr(length) }, chars);
        return new string(chars);
    }

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeHandleValue CFStringGetTypeID();

    #endregion

    #region Native

    [StructLayout(LayoutKind.Sequential)]
    private struct CFRange {
        public IntPtr location;
        public IntPtr length;
    }

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern IntPtr CFStringCreateWithCharacters(IntPtr allocator, string chars, CFIndex numChars);

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    private static extern CFIndex CFStringGetLength(IntPtr theString);

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private static extern void CFStringGetCharacters(IntPtr theString, CFRange range, [Out] char[] buffer);

    #endregion
}
