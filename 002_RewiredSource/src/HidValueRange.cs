/// <summary>
/// Mutable value type holding a begin and end value, a stride, flags, a mask and an offset.
/// </summary>
internal struct HidValueRange
{
	public int ValueBegin;

	public int ValueEnd;

	public int Stride;

	public uint Flags;

	public uint Mask;

	public int Offset;
}
