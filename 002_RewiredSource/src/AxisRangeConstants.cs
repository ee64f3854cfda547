/// <summary>
/// Integer axis bounds shared as constants: ±65536 limits, a full range of 65536, and signed and
/// unsigned zeros.
/// </summary>
internal static class AxisRangeConstants
{
	public const int MinNegativeRange = -65536;

	public const int MaxRange = 65536;

	public const int ZeroValue = 0;

	public const int FullRange = 65536;

	public const uint ZeroUnsigned = 0u;
}
