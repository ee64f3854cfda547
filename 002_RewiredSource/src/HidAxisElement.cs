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
			int num = (int)RawValue;
			if (HasNegativeRange)
			{
				if (useSignExtension && num > signExtendThreshold)
				{
					num += signExtendOffset;
				}
			}
			if (num == CenterValue)
			{
				return NeutralValue;
			}
			return (int)MapRange((float)num, (float)LogicalMin, (float)LogicalMax, (float)ValueMin, (float)ValueMax);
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
		if (logicalMin > logicalMax || (long)(logicalMax - logicalMin) < 2L)
		{
			if (logicalMin == 0 && logicalMax < 0 && physicalMin == 0 && physicalMax < 0)
			{
				HasNegativeRange = false;
			}
			if (bitSize > 1 && bitSize < 32)
			{
				int num = 1 << bitSize;
				if (!HasNegativeRange)
				{
					CenterValue = num >> 1;
					LogicalMin = 0;
					LogicalMax = num - 1;
				}
				else
				{
					CenterValue = 0;
					LogicalMin = num * -1;
					LogicalMax = num - 1;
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
			CenterValue = logicalMax + 1 + logicalMin;
		}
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
		float num = fromMax - fromMin;
		if (Rewired.Utils.MathTools.Approximately(num, 0f))
		{
			result = toMin;
		}
		else
		{
			float num2 = toMax - toMin;
			result = (value - fromMin) * num2 / num + toMin;
		}
		return result;
	}

	private static int MapRange(int value, int fromMin, int fromMax, int toMin, int toMax)
	{
		long num = toMin;
		int num2 = fromMax - fromMin;
		if (num2 != 0)
		{
			int num3 = toMax - toMin;
			num = (long)(value - fromMin) * (long)num3 / num2 + toMin;
		}
		return (int)num;
	}

	private void SetupSignExtension()
	{
		if (BitSize > 0)
		{
			if (BitSize < 32)
			{
				int num = 1 << BitSize;
				int num2 = num >> 1;
				signExtendThreshold = num2 - 1;
				signExtendOffset = num * -1;
				useSignExtension = true;
			}
		}
	}
}
