/*
 * Declares the Core Foundation function that returns a constant CFUUIDRef built from sixteen
 * bytes, passed one byte per argument to match its C signature.
 */
using Rewired;
using System.Runtime.InteropServices;

internal static partial class CoreFoundationNative
{
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFUUIDGetConstantUUIDWithBytes")]
	[CustomObfuscation(rename = false)]
	public static extern System.IntPtr CFUUIDGetConstantUUIDWithBytes(System.IntPtr alloc, byte byte0, byte byte1, byte byte2, byte byte3, byte byte4, byte byte5, byte byte6, byte byte7, byte byte8, byte byte9, byte byte10, byte byte11, byte byte12, byte byte13, byte byte14, byte byte15);
}
