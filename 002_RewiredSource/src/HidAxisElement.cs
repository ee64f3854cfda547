/// <summary>
/// Holds one HID axis's logical range and its latest raw report value, and turns that raw value
/// into a signed number from -65535 to 65535, or from 0 up for axis buttons. The constructor
/// rebuilds a missing or reversed logical range from the bit size, picks the center value and sets
/// up sign extension for axes with negative ranges. Value sign-extends the raw bits, returns
/// NeutralValue when they equal the center and otherwise maps them linearly. Clear resets the raw
/// value to the center. Example: for an 8-bit axis with range -128 to 127, raw 255 becomes -1 and
/// maps to -257, while raw 0 is the center and gives 0.
/// </summary>
internal class HidAxisElement : HidReportElement
{
	public readonly bool HasNegativeRange;

	private int signExtendThreshold;

	private int signExtendOffset;

	private bool useSignExtension;

	public readonly int LogicalMin;

	public readonly int LogicalMax;

	public readonly int CenterValue;

	public readonly int ValueMin;

	public readonly int ValueMax;

	public readonly int NeutralValue;

	public readonly uint Units;

	public readonly uint UnitsExponent;

	public readonly int ReportIndex;

	public uint RawValue;

	public virtual int Value
	{
		get
		{
			// RawValue holds the unsigned report bits; for signed axes any value above the
			// threshold is moved into the negative range here.
			int rawValue = (int)RawValue;
			if (HasNegativeRange)
			{
				if (useSignExtension && rawValue > signExtendThreshold)
				{
					rawValue += signExtendOffset;
				}
			}
			if (rawValue == CenterValue)
			{
				return NeutralValue;
			}
			return (int)MapRange((float)rawValue, (float)LogicalMin, (float)LogicalMax, (float)ValueMin, (float)ValueMax);
		}
	}

	public HidAxisElement(byte reportId, ushort usagePage, ushort usage, int dataIndex, int bitSize, int logicalMin, int logicalMax, int physicalMin, int physicalMax, uint units, uint unitsExp, int reportIndex, bool isAxisButton)
		: base(reportId, usagePage, usage, dataIndex, bitSize)
	{
		LogicalMin = logicalMin;
		LogicalMax = logicalMax;
		Units = units;
		UnitsExponent = unitsExp;
		ReportIndex = reportIndex;
		HasNegativeRange = (logicalMin < 0 || logicalMax < 0);
		// A reversed or too narrow range is treated as invalid; for example 0 to -1 on a 16-bit
		// axis with matching physical values becomes unsigned 0 to 65535 with center 32768.
		if (logicalMin > logicalMax || (long)(logicalMax - logicalMin) < 2L)
		{
			if (logicalMin == 0 && logicalMax < 0 && physicalMin == 0 && physicalMax < 0)
			{
				HasNegativeRange = false;
			}
			if (bitSize > 1 && bitSize < 32)
			{
				int valueCount = 1 << bitSize;
				if (!HasNegativeRange)
				{
					CenterValue = valueCount >> 1;
					LogicalMin = 0;
					LogicalMax = valueCount - 1;
				}
				else
				{
					CenterValue = 0;
					LogicalMin = valueCount * -1;
					LogicalMax = valueCount - 1;
				}
			}
			else if (HasNegativeRange)
			{
				CenterValue = 0;
				LogicalMin = -32768;
				LogicalMax = 32767;
			}
			else
			{
				CenterValue = 32768;
				LogicalMin = 0;
				LogicalMax = 65535;
			}
		}
		else
		{
			CenterValue = LogicalMin + (LogicalMax - LogicalMin) / 2;
		}
		NeutralValue = 0;
		ValueMin = -65535;
		ValueMax = 65535;
		if (HasNegativeRange)
		{
			SetupSignExtension();
			// Uses the descriptor's own limits, so -128 and 127 give a center of 0.
			CenterValue = logicalMax + 1 + logicalMin;
		}
		// Axis buttons rest at 0 and map 0 to LogicalMax onto 0 to 65535.
		if (isAxisButton)
		{
			LogicalMin = 0;
			CenterValue = 0;
			ValueMin = 0;
		}
		Clear();
	}

	public override void Clear()
	{
		RawValue = (uint)CenterValue;
	}

	private static float MapRange(float value, float fromMin, float fromMax, float toMin, float toMax)
	{
		float result;
		float fromRange = fromMax - fromMin;
		// A zero-width source range would divide by zero, so toMin is returned instead.
		if (Rewired.Utils.MathTools.Approximately(fromRange, 0f))
		{
			result = toMin;
		}
		else
		{
			float toRange = toMax - toMin;
			result = (value - fromMin) * toRange / fromRange + toMin;
		}
		return result;
	}

	private static int MapRange(int value, int fromMin, int fromMax, int toMin, int toMax)
	{
		long result = toMin;
		int fromRange = fromMax - fromMin;
		if (fromRange != 0)
		{
			int toRange = toMax - toMin;
			result = (long)(value - fromMin) * (long)toRange / fromRange + toMin;
		}
		return (int)result;
	}

	/// <summary>
	/// Example for 8 bits: a threshold of 127 and an offset of -256, so a raw 200 reads as -56;
	/// widths of 0 or 32 and above leave sign extension off.
	/// </summary>
	private void SetupSignExtension()
	{
		if (BitSize > 0)
		{
			if (BitSize < 32)
			{
				int valueCount = 1 << BitSize;
				int halfCount = valueCount >> 1;
				signExtendThreshold = halfCount - 1;
				signExtendOffset = valueCount * -1;
				useSignExtension = true;
			}
		}
	}
}
