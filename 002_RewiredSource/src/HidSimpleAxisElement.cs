/// <summary>
/// Axis element built only from a usage page and usage, with every other base setting zero or
/// false; Value returns RawValue as an int.
/// </summary>
internal class HidSimpleAxisElement : HidAxisElement
{
	public override int Value
	{
		get
		{
			return (int)RawValue;
		}
	}

	public HidSimpleAxisElement(Rewired.HID.HIDControllerElement.HIDInfo hidInfo)
		: base(0, hidInfo.usagePage, hidInfo.usage, 0, 0, 0, 0, 0, 0, 0u, 0u, 0, isAxisButton: false)
	{
	}
}
