/// <summary>
/// Names three states: centered, increasing and decreasing; Centered is zero, so it is the default
/// value.
/// </summary>
internal enum HidStateKind
{
	Centered,
	Increasing,
	Decreasing
}
