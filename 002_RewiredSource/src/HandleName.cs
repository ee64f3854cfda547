/*
 * Pairs a native pointer with a string in a read-only struct. Its implicit conversions let one
 * value stand in for either an IntPtr or a string.
 */
using System;

internal struct HandleName {

    private IntPtr handle;
    private string name;

    public IntPtr Handle { get { return this.handle; } }
    public string Name { get { return this.name; } }

    public HandleName(IntPtr handle, string csString) {
        this.handle = handle;
        this.name = csString;
    }

    public static implicit operator IntPtr(HandleName obj) {
        return obj.handle;
    }

    public static implicit operator string(HandleName obj) {
        return obj.name;
    }
}
