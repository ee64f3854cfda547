/*
 * Shared numeric constants and index-to-offset helpers. They cover plain uint and int literals, a
 * consecutive run of codes from 0x30 to 0x4F, fixed negative codes, and twelve Core Foundation
 * UUID getters. Three functions turn a zero-based index into a position as a fixed base plus a
 * stride. The base helper and the Code constants line up, so GetBaseSlotOffset(i) equals the Code
 * constant at 0x30 plus i.
 */
using System;


internal static class IoControlConstants {

    /// <summary>
    /// Equal to uint.MaxValue, with all 32 bits set.
    /// </summary>
    public const uint MaxUInt32 = 0xFFFFFFFF;

    public const uint Hundred = 100U;

    public const uint TenThousand = 10000U;
    public const uint OneMillion = 1000000U;

    public const uint Two = 2U;
    public const uint Zero = 0U;
    public const uint Four = 4U;
    public const uint Eight = 8U;
    public const uint Twelve = 12U;
    public const uint Sixteen = 16U;
    public const uint Twenty = 20U;

    /// <summary>
    /// Base of the consecutive run: Code49 through Code79 equal this value plus 1 through 31, and
    /// GetBaseSlotOffset adds its index to this same base.
    /// </summary>
    public const uint Base48 = 0x30U;
    public const uint Code49 = 0x31U;
    public const uint Code50 = 0x32U;
    public const uint Code51 = 0x33U;
    public const uint Code52 = 0x34U;
    public const uint Code53 = 0x35U;
    public const uint Code54 = 0x36U;
    public const uint Code55 = 0x37U;
    public const uint Code56 = 0x38U;
    public const uint Code57 = 0x39U;
    public const uint Code58 = 0x3AU;
    public const uint Code59 = 0x3BU;
    public const uint Code60 = 0x3CU;
    public const uint Code61 = 0x3DU;
    public const uint Code62 = 0x3EU;
    public const uint Code63 = 0x3FU;
    public const uint Code64 = 0x40U;
    public const uint Code65 = 0x41U;
    public const uint Code66 = 0x42U;
    public const uint Code67 = 0x43U;
    public const uint Code68 = 0x44U;
    public const uint Code69 = 0x45U;
    public const uint Code70 = 0x46U;
    public const uint Code71 = 0x47U;
    public const uint Code72 = 0x48U;
    public const uint Code73 = 0x49U;
    public const uint Code74 = 0x4AU;
    public const uint Code75 = 0x4BU;
    public const uint Code76 = 0x4CU;
    public const uint Code77 = 0x4DU;
    public const uint Code78 = 0x4EU;
    public const uint Code79 = 0x4FU;

    public const int IntZero = 0;
    public const int IntOne = 1;
    public const int IntThree = 3;
    public const int IntFour = 4;
    public const int IntEight = 8;
    public const int IntTwelve = 12;
    /// <summary>
    /// Fixed negative values meant to be matched whole. They are not contiguous (ErrorH to ErrorN
    /// skips some values, while ErrorO to ErrorV runs without gaps), so arithmetic over the whole
    /// range does not hold.
    /// </summary>
    public const int ErrorA = -2147221164;
    public const int ErrorB = -2147483645;
    public const int ErrorC = -2147483644;
    public const int ErrorD = -2147483640;
    public const int ErrorE = -2147483646;
    public const int ErrorF = -2147483647;
    public const int ErrorG = -2147483638;
    public const int ErrorH = -2147220991;
    public const int ErrorI = -2147220990;
    public const int ErrorJ = -2147220989;
    public const int ErrorK = -2147220988;
    public const int ErrorL = -2147220986;
    public const int ErrorM = -2147220984;
    public const int ErrorN = -2147220983;
    public const int ErrorO = -2147220736;
    public const int ErrorP = -2147220735;
    public const int ErrorQ = -2147220734;
    public const int ErrorR = -2147220733;
    public const int ErrorS = -2147220732;
    public const int ErrorT = -2147220731;
    public const int ErrorU = -2147220730;
    public const int ErrorV = -2147220729;

    /// <summary>
    /// Each getter calls CFUUIDGetConstantUUIDWithBytes anew with a null allocator, which selects
    /// the default one. Core Foundation hands back the same constant object for the same bytes, and
    /// under its Get rule the caller does not own it and must not release it. The twelve byte lists
    /// differ only in the fourth byte, which rises by one from each slot to the next.
    /// </summary>
    public static IntPtr UuidSlot1 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x60, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }
    public static IntPtr UuidSlot2 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x61, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }
    public static IntPtr UuidSlot3 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x62, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }
    public static IntPtr UuidSlot4 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x63, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }
    public static IntPtr UuidSlot5 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x64, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }
    public static IntPtr UuidSlot6 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x65, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }
    public static IntPtr UuidSlot7 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x66, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }
    public static IntPtr UuidSlot8 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x67, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }
    public static IntPtr UuidSlot9 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x68, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }
    public static IntPtr UuidSlot10 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x69, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }
    public static IntPtr UuidSlot11 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x6A, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }
    public static IntPtr UuidSlot12 {
        get {
            return CoreFoundationNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x6B, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00);
        }
    }

    /// <summary>
    /// Slot positions start at 24 and step by 4 per index: index 0 gives 24, and index 3 gives 24 +
    /// 12 = 36. In the default unchecked context, a very large index wraps modulo 2^32 rather than
    /// throwing.
    /// </summary>
    public static uint GetSlotOffset(uint index) {
        return 24U + index * 4U;
    }

    /// <summary>
    /// Uses the same 4-byte stride as GetSlotOffset but starts at 32, so for the same index the
    /// result is 8 more; index 3 gives 32 + 12 = 44.
    /// </summary>
    public static uint GetAltSlotOffset(uint index) {
        return 32U + index * 4U;
    }

    /// <summary>
    /// The stride here is 1, not 4: index 5 gives 48 + 5 = 53 (0x35), which matches Code53, and
    /// indices 1 to 31 map onto Code49 to Code79.
    /// </summary>
    public static uint GetBaseSlotOffset(uint index) {
        return Base48 + index;
    }
}
