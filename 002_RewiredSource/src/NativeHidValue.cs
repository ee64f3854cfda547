/*
 * Holds an IOKit HID value reference together with the cookie of its element, read once at Capture
 * time; native calls are wrapped so that failures yield 0 or a null pointer instead of throwing.
 */
using System;

using OSXIOHIDElementRef = System.IntPtr;
using OSXIOHIDValueRef = System.IntPtr;

internal struct NativeHidValue {
    private OSXIOHIDValueRef _hidValuePtr;
    private uint _elementCookie;

    public void Capture(OSXIOHIDValueRef val) {
        _hidValuePtr = val;
        // Reset first so that a null value or a failed lookup leaves the cookie at 0.
        _elementCookie = 0;
        if (_hidValuePtr == System.IntPtr.Zero) return;
        OSXIOHIDElementRef element = Element;
        if (element != System.IntPtr.Zero) {
            try {
                _elementCookie = (uint)HidNativeApi.IOHIDElementGetCookie(element);
            } catch { }
        }
    }
    public void Release() {
        if (_hidValuePtr != System.IntPtr.Zero) {
            try { CoreFoundationNative.CFRelease(_hidValuePtr); } catch { }
            // Zeroing the pointer makes a second Release on this copy do nothing.
            _hidValuePtr = System.IntPtr.Zero;
        }
    }

    public uint ElementCookie { get { return _elementCookie; } }

    public int IntegerValue { get { try { return (int)HidNativeApi.IOHIDValueGetIntegerValue(_hidValuePtr); } catch { return default(int); } } }
    public OSXIOHIDElementRef Element {
        get {
            OSXIOHIDElementRef element;
            try { element = HidNativeApi.IOHIDValueGetElement(_hidValuePtr); } catch { element = System.IntPtr.Zero; }
            return element;
        }
    }
}
