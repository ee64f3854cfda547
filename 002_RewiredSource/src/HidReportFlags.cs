/// <summary>
/// Report kind flags as distinct uint bits, so Input, Output, Feature and Wrap can combine.
/// </summary>
internal enum HidReportFlags : uint
{
	Input = 1u,
	Output = 2u,
	Feature = 4u,
	Wrap = 8u
}
