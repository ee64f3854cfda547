/// <summary>
/// Bit flags for a HID element stored in a uint; each member is a distinct bit, so several can be
/// combined with bitwise OR.
/// </summary>
internal enum HidElementFlags : uint
{
	Constant = 0x1u,
	Variable = 0x2u,
	Relative = 0x4u,
	Linear = 0x10u,
	PreferredState = 0x20u,
	NullState = 0x40u,
	Volatile = 0x80u,
	BufferedBytes = 0x100u,
	Flag512 = 0x200u,
	Flag1024 = 0x400u,
	Flag2048 = 0x800u,
	HighBitFlag = 0x80000000u
}
