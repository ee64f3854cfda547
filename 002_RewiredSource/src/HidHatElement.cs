/// <summary>
/// Holds one HID hat switch's logical range and raw report value and turns that value into a
/// direction in hundredths of a degree, in steps of 4500, or -1 when the value lies outside the
/// range. Clear sets the raw value to the out-of-range NullValue, so a cleared hat reads as
/// centered.
/// </summary>
internal class HidHatElement : HidReportElement
{
	public readonly int LogicalMin;

	public readonly int LogicalMax;

	public readonly int NullValue;

	public readonly int ValueMin;

	public readonly int ValueMax;

	public readonly int NeutralValue;

	public readonly uint Units;

	public readonly uint UnitsExponent;

	public readonly int ReportIndex;

	private readonly int stepSize;

	public uint RawValue;

	public int Value
	{
		get
		{
			if ((long)RawValue >= LogicalMin)
			{
				if ((long)RawValue <= LogicalMax)
				{
					// Example: for range 0 to 7 the step is 1, so raw 2 gives 9000, or 90 degrees;
					// a result of 36000 wraps to 0.
					int centidegrees = (int)((long)(RawValue - LogicalMin) / (long)stepSize * 4500L);
					if (centidegrees >= 36000)
					{
						centidegrees = 0;
					}
					return centidegrees;
				}
			}
			return -1;
		}
	}

	public HidHatElement(byte reportId, ushort usagePage, ushort usage, int dataIndex, int bitSize, int logicalMin, int logicalMax, int physicalMin, int physicalMax, uint units, uint unitsExp, int reportIndex)
		: base(reportId, usagePage, usage, dataIndex, bitSize)
	{
		LogicalMin = logicalMin;
		LogicalMax = logicalMax;
		Units = units;
		UnitsExponent = unitsExp;
		ReportIndex = reportIndex;
		// For range 0 to 7 this gives -1, so 8 is used instead; for range 1 to 8 it gives 0.
		NullValue = logicalMin - 1;
		if (NullValue < 0)
		{
			NullValue = logicalMax + 1;
		}
		NeutralValue = -1;
		int valueCount = logicalMax - logicalMin + 1;
		// Clamped to at least 1 so hats with fewer than eight values, such as 0 to 3, avoid a
		// division by zero.
		stepSize = Rewired.Utils.MathTools.Clamp(valueCount / 8, 1, 2147483647);
		Clear();
	}

	public override void Clear()
	{
		RawValue = (uint)NullValue;
	}
}
