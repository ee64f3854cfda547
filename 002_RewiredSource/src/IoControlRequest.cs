/*
 * Sequentially laid-out record of a size, a command, and input and output buffer pointers with
 * their byte counts, shaped for native calls; ToString prints one field per line.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct IoControlRequest {
    public uint Size; // 4
    public uint Command; // 4
    /// <summary>
    /// IntPtr is pointer-sized, so this field is 8 bytes only in a 64-bit process and 4 in a 32-bit
    /// one.
    /// </summary>
    public IntPtr InBuffer; // 8
    public uint InBufferSize; // 4
    public IntPtr OutBuffer;
    public uint OutBufferSize;

    public override string ToString() {
        var str = "";
        str += "dwSize = " + this.Size + "\n";
        str += "dwCommand = " + this.Command + "\n";
        str += "lpvInBuffer = " + this.InBuffer + "\n";
        str += "cbInBuffer = " + this.InBufferSize + "\n";
        str += "lpvOutBuffer = " + this.OutBuffer + "\n";
        str += "cbOutBuffer = " + this.OutBufferSize;
        return str;
    }
}
