/// <summary>
/// Abstract base for an element of a HID report, fixing its report id, usage page, usage, data
/// index and bit size once at construction; subclasses must define how Clear resets them.
/// </summary>
internal abstract class HidReportElement
{
	public readonly ushort UsagePage;

	public readonly ushort Usage;

	public readonly int DataIndex;

	public readonly int BitSize;

	public readonly byte ReportId;

	public abstract void Clear();

	public HidReportElement(byte reportId, ushort usagePage, ushort usage, int dataIndex, int bitSize)
	{
		ReportId = reportId;
		UsagePage = usagePage;
		Usage = usage;
		DataIndex = dataIndex;
		BitSize = bitSize;
	}
}
