internal interface IHidElementValueListener
{
	void ElementValueChanged_XAxis(JoystickElement element, int arg1, int arg2);

	void ElementValueChanged_YAxis(JoystickElement element, int arg1, int arg2);

	void ElementValueChanged_OtherAxis(JoystickElement element, int arg1, int arg2, int arg3);

	void ElementValueChanged_Pov(JoystickElement element, int arg1, int arg2, int arg3);

	void ElementValueChanged_Button(JoystickElement element, int arg1, int arg2);
}
