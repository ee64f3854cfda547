/// <summary>
/// Mutable value type pairing a usage id and index with a bit offset and bit count.
/// </summary>
internal struct HidUsageInfo
{
	public uint UsageId;

	public int Index;

	public uint BitOffset;

	public uint BitCount;
}
