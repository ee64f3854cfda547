/*
 * Stores an int in a pointer-sized IntPtr. The value converts implicitly to and from int and out
 * to long, and equality and hashing use the stored IntPtr.
 */
using System;

internal struct NativeHandleValue {

    private IntPtr value;

    public int IntValue { get { return this.value.ToInt32(); } }
    public long LongValue { get { return this.value.ToInt64(); } }

    private NativeHandleValue(IntPtr value) {
        this.value = value;
    }

    public static implicit operator int(NativeHandleValue index) {
        return index.value.ToInt32();
    }

    public static implicit operator NativeHandleValue(int value) {
        return new NativeHandleValue(new IntPtr(value));
    }

    /// <summary>
    /// Values only enter through the int conversion, so this always matches the int; for example,
    /// -5 stays -5.
    /// </summary>
    public static implicit operator Int64(NativeHandleValue index) {
        return index.value.ToInt64();
    }

    public override bool Equals(object obj) {
        if(obj == null) return false;
        // Boxed values of other types are rejected, so a boxed int 5 never equals this.
        if(!(obj is NativeHandleValue)) return false;
        NativeHandleValue index = (NativeHandleValue)obj;
        return this.value == index.value;
    }

    public bool IsSameAs(NativeHandleValue obj) {
        return this.value == obj.value;
    }

    public override int GetHashCode() {
        return this.value.GetHashCode();
    }
}
