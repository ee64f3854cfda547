/// <summary>
/// Receives new element values split by kind: X and Y axes by stick, other axes and POVs by stick
/// and index, and buttons by index only.
/// </summary>
internal interface IHidElementValueListener
{
	void ElementValueChanged_XAxis(JoystickElement element, int stickIndex, int value);

	void ElementValueChanged_YAxis(JoystickElement element, int stickIndex, int value);

	void ElementValueChanged_OtherAxis(JoystickElement element, int stickIndex, int index, int value);

	void ElementValueChanged_Pov(JoystickElement element, int stickIndex, int index, int value);

	void ElementValueChanged_Button(JoystickElement element, int index, int value);
}
