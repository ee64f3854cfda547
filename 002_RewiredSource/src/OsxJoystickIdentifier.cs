/*
 * Shows, as on-screen text, the HID joysticks that are connected and the live element values of
 * one selected device. The HidDeviceMonitor created in Initialize passes element changes to
 * OnElementValueChanged, which sends them to the matching JoystickEntry. Its attach and detach
 * callbacks only set a dirty flag. Each Update rebuilds the device list when that flag is set,
 * moves the selection with +/- keys, builds a text block through AddToGui and assigns it to
 * guiText. Initialize must run before Update, and OnDestroy disposes the monitor.
 */
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.Interfaces;
using Rewired.Internal;

internal sealed class OsxJoystickIdentifier : IElementIdentifierTool {
#pragma warning disable 0067
	private GUIText guiText;
	private HidDeviceMonitor _osxJoystickMonitor;
	private string _tempString;
	/// <summary>
	/// Index into _monitoredJoysticks. The +/- keys can push it out of range, and Update wraps it
	/// before any read.
	/// </summary>
	private int _selectedDeviceIndex;
	/// <summary>
	/// Set by the monitor callbacks and cleared in Update, so the list is only rebuilt at the start
	/// of an Update.
	/// </summary>
	private bool _isDirty;
	/// <summary>
	/// Null until the first refresh. Update treats null as zero devices.
	/// </summary>
	private List<JoystickEntry> _monitoredJoysticks;
	public void Initialize(GUIText guiText) {
		this.guiText = guiText;
		_osxJoystickMonitor = new HidDeviceMonitor(true, true, OnElementValueChanged, OnDeviceAttached, OnDeviceDetached);
	}

	public void Start() {
		
	}
	public void Update() {

		_tempString = "OSX Joystick Element Identifier\n\n";
		// Assigned here so the header still shows when Update returns early because no devices are
		// present.
		guiText.text = _tempString;

		if(_isDirty) {
			FindAllDevices();
			_isDirty = false;
			// Reset to 0 because the rebuilt list may hold different devices in a different order.
			_selectedDeviceIndex = 0;
		}

		if(ReInput.controllers.Keyboard.GetKeyDown(UnityEngine.KeyCode.Equals) ||
		   ReInput.controllers.Keyboard.GetKeyDown(UnityEngine.KeyCode.Plus) ||
		   ReInput.controllers.Keyboard.GetKeyDown(UnityEngine.KeyCode.KeypadPlus))
			_selectedDeviceIndex++;
			
		if(ReInput.controllers.Keyboard.GetKeyDown(UnityEngine.KeyCode.KeypadMinus) ||
		   ReInput.controllers.Keyboard.GetKeyDown(UnityEngine.KeyCode.Minus))
			_selectedDeviceIndex--;

		var monitoredJoysticksQuantity = _monitoredJoysticks == null ? 0 : _monitoredJoysticks.Count;
		if(monitoredJoysticksQuantity == 0)
			return;

		// Wraps the index at either end. With 3 devices, pressing - at 0 gives -1, which becomes
		// 2, and pressing + at 2 gives 3, which becomes 0.
		if(_selectedDeviceIndex < 0)
			_selectedDeviceIndex = monitoredJoysticksQuantity - 1;
		else if(_selectedDeviceIndex >= monitoredJoysticksQuantity)
			_selectedDeviceIndex = 0;

		if(monitoredJoysticksQuantity > 0)
		{
			_tempString += "" + monitoredJoysticksQuantity + " connected devices:\n";

			for(var i = 0; i < monitoredJoysticksQuantity; i++)
				_tempString += _monitoredJoysticks[i].Joystick.ProductName + "\n";

			_tempString += "\n";
		}

		var currentJoystick = _monitoredJoysticks[_selectedDeviceIndex];
		_tempString += "Current OSX device " + _selectedDeviceIndex + ": " + currentJoystick.Joystick.ProductName + "\n";
		_tempString += "(Press + or - to change monitored device id.)\n\n";

		AddToGui("Product Name", currentJoystick.Joystick.ProductName );
		AddToGui("Manufacturer", currentJoystick.Joystick.Manufacturer );
		AddToGui("Vendor Id", currentJoystick.Joystick.VendorId );
		AddToGui("Product Id", currentJoystick.Joystick.ProductId );
		AddToGui("Serial Number", currentJoystick.Joystick.SerialNumber );
		_tempString += "\n";
		if(currentJoystick.Joystick.Kind == JoystickKind.Fallback) {
			AddToGui("Stick Count", ((FallbackDriverFactory)currentJoystick.Joystick).StickCount );
		}
		AddToGui("Axis Count", currentJoystick.Joystick.AxisCount );
		AddToGui("Button Count", currentJoystick.Joystick.ButtonCount );
		AddToGui("Hat Count", currentJoystick.Joystick.HatCount );
		_tempString += "\n";

		// Fallback devices show values cached in StickState by the monitor callback. Custom-driver
		// devices are queried directly, showing the processed axis value followed by the raw one
		// in parentheses.
		if(currentJoystick.Joystick.Kind == JoystickKind.Fallback) {
			var stickCount = ((FallbackDriverFactory)currentJoystick.Joystick).StickCount;
			for(int i = 0; i < stickCount; i++)
			{
				var stick = currentJoystick.sticks[i];
				var stickIdentifier = "Stick " + i;
				var stickAxisPrefix = stickIdentifier + " Axis ";
				AddToGui(stickAxisPrefix + "X:", stick.xAxisValue );
				AddToGui(stickAxisPrefix + "Y:", stick.yAxisValue );

				for(int j = 0; j < stick.axisCount; j++)
					AddToGui(stickAxisPrefix + "Other " + j, stick.axisValues[j] );

				var stickHatPrefix = stickIdentifier + " Hat ";
				for(int j = 0; j < stick.hatCount; j++)
					AddToGui(stickHatPrefix + j, stick.hatValues[j] );
			}
		}
		else if(currentJoystick.Joystick.Kind == JoystickKind.CustomDriver) {
			for(int i = 0; i < currentJoystick.Joystick.AxisCount; i++)
			{
				AddToGui(" Axis " + i + ":", ((DriverBinding)currentJoystick.Joystick).GetAxis(i) + " ("
				                                + ((DriverBinding)currentJoystick.Joystick).GetAxisRaw(i) + ")" );
			}

			for(int i = 0; i < currentJoystick.Joystick.HatCount; i++) {
				AddToGui(" Hat " + i + ":", ((DriverBinding)currentJoystick.Joystick).GetHat(i) ); 
			}
		}

		var buttonString = "";
		// Uses the button count captured when the entry was built. Pressure-sensitive buttons are
		// listed with their pressure when it is nonzero, other buttons by index when pressed. For
		// example, buttons 0 and 3 pressed plus button 5 at half pressure give "0, 3, 5: 0.50".
		for(int i = 0; i < currentJoystick.initialButtonCount; i++)
		{
			if(currentJoystick.buttons[i].isPressureSensitive) // check if pressure sensitive
			{
				var pressure = currentJoystick.buttons[i].pressure;
				if(pressure != 0) {
					if(buttonString != "") buttonString += ", ";
					buttonString += i + ": " + pressure.ToString("f2");
				}
				continue;
			}

			var pressed = currentJoystick.buttons[i].isPressed;
			if(!pressed) continue; // don't display button as pressed if it isn't currently pressed
			if(buttonString != "") buttonString += ", ";
			buttonString += i;
		}
		AddToGui("Buttons ", buttonString);

		guiText.text = _tempString;
	}
	/// <summary>
	/// Appends one "label = value" line to the text being built, writing NULL for a null value.
	/// </summary>
	void AddToGui(string label, object data) {
		if(data == null) data = "NULL";
		_tempString += label + " = " + data.ToString() + "\n";
	}

	/// <summary>
	/// Nulling the reference after Dispose makes any later call do nothing.
	/// </summary>
	public void OnDestroy() {
		if(_osxJoystickMonitor != null) { 
			_osxJoystickMonitor.Dispose();
			_osxJoystickMonitor = null;
		}
	}

	void FindAllDevices() {
		var devices = GetConnectedDevices();
		InitJoysticks(devices);
	}
	void InitJoysticks(List<HidDevice> joysticks) {
		// A new list is built on every refresh, so element values cached in the old entries are
		// lost.
		_monitoredJoysticks = new List<JoystickEntry>();
		for(var i = 0; i < joysticks.Count; i++) {
			_monitoredJoysticks.Add(new JoystickEntry(joysticks[i]));
			Logger.Log(
				"Found joystick! :\n" +
				"ProductName: \"" + joysticks[i].ProductName + "\"\n" +
				"Manufacturer: \"" + joysticks[i].Manufacturer + "\"");
		}
	}
	List<HidDevice> GetConnectedDevices() {
		// Refreshes the monitor before reading its devices. The result is copied into a new list.
		_osxJoystickMonitor.RefreshAndCountDevices();
		return new List<HidDevice>(_osxJoystickMonitor.GetDevices());
	}
	public void RequestRefresh() {
		_isDirty = true;
	}
	public void RequestRefreshAgain() {
		_isDirty = true;
	}
	/// <summary>
	/// Finds the entry by reference and updates only the first match. The int type is cast straight
	/// to ElementKind, so 0 maps to XAxis and 4 to Button. Any other value reaches the default case
	/// and throws.
	/// </summary>
	void OnElementValueChanged(JoystickElement device, int type, int stickIndex, int elementIndex, int value) {
		if(device == null) return;
		int count = _monitoredJoysticks.Count;
		for(int i = 0; i < count; i++) {
			if(_monitoredJoysticks[i].Joystick != device) continue;
			_monitoredJoysticks[i].SetElementValue((ElementKind)type, stickIndex, elementIndex, value);
			break;
		}
	}
	void OnDeviceAttached() {
		RequestRefresh();
	}
	void OnDeviceDetached() {
		RequestRefreshAgain();
	}

	/// <summary>
	/// Declaration order matters because OnElementValueChanged casts raw ints to this enum.
	/// </summary>
	private enum ElementKind {
		XAxis,
		YAxis,
		Axis,
		Hat,
		Button
	}

	/// <summary>
	/// Per-device state: the layout read from the HidDevice when the entry is built, plus the
	/// latest element values reported by the monitor.
	/// </summary>
	private class JoystickEntry {
		public int lastHatIndex;
		public int lastButtonIndex;

		public readonly HidDevice Joystick;
		public readonly int stickCount;
		public int initialAxisCount;
		public int initialHatCount;
		public int initialButtonCount;
		public int totalElementCount;
		public int axisCount;
		public int buttonCount;
		public int hatCount;
		public readonly ButtonState[] buttons;
		public readonly StickState[] sticks;
		
		public JoystickEntry(HidDevice joy) {
			Joystick = joy;
			// Zero for any device that is not Fallback, so sticks stays null and any non-button
			// element sent for such a device fails the stickIndex check.
			this.stickCount = joy.Kind == JoystickKind.Fallback ? ((FallbackDriverFactory)joy).StickCount : 0;
			this.initialAxisCount = joy.AxisCount;
			this.initialHatCount = joy.HatCount;
			this.initialButtonCount = joy.ButtonCount;
			this.axisCount = this.initialAxisCount;
			this.buttonCount = this.initialButtonCount;
			this.hatCount = this.initialHatCount;
			this.lastButtonIndex = -1;
			this.lastHatIndex = -1;
			// For example, 12 buttons and 1 hat give 12 + 1 * 8 = 20.
			this.totalElementCount = this.initialButtonCount + this.initialHatCount * 8;
			if(stickCount > 0 && joy.Kind == JoystickKind.Fallback) {
				this.sticks = new StickState[this.stickCount];
				for(int o = 0; o < this.stickCount; o++) {
					this.sticks[o] = new StickState(((FallbackDriverFactory) joy).GetStick(o));
				}
			}

			// With no buttons the array stays null. The Update loop never reads it then, because
			// its bound is also 0.
			if(initialButtonCount > 0) {
				this.buttons = new ButtonState[initialButtonCount];
				for(int i = 0; i < initialButtonCount; i++) {
					this.buttons[i] = new ButtonState(joy.IsButtonPressureSensitive(i));
				}
			}
		}
		
		public void SetElementValue(ElementKind kind, int stickIndex, int index, int value) {
			// stickIndex is only checked and used for stick elements; buttons ignore it.
			if(kind != ElementKind.Button && (stickIndex < 0 || stickIndex >= this.stickCount)) {
				throw new ArgumentOutOfRangeException("stickIndex");
			}
			var stick = kind == ElementKind.Button ? null : this.sticks[stickIndex];

			switch(kind) {
				case ElementKind.XAxis:
				// Rejects a value for an axis the stick was built without.
				if(!stick.hasXAxis)
				throw new Exception("Stick " + stickIndex + " has no X-Axis but a value was assigned to it!");
				stick.xAxisValue = value;
				break;
				case ElementKind.YAxis:
				if(!stick.hasYAxis)
				throw new Exception("Stick " + stickIndex + " has no Y-Axis but a value was assigned to it!");
				stick.yAxisValue = value;
				break;
				case ElementKind.Axis:
				stick.SetAxisValue(index, value);
				break;
				case ElementKind.Hat:
				stick.SetHatValue(index, value);
				break;
				case ElementKind.Button:
				SetButtonValue(index, value);
				break;
				default:
				throw new ArgumentOutOfRangeException("type");
			}
		}

		private void SetButtonValue(int index, int value) {
			if(index < 0 || index >= this.initialButtonCount) {
				throw new ArgumentOutOfRangeException("index");
			}
			buttons[index].Value = value;
		}

		private StickState GetStick(int index) {
			// Returns null for an index out of range and for any index of 4 or above.
			return (index < 0 || index >= this.stickCount) ? null : (index < 4) ? this.sticks[index] : null;
		}

		/// <summary>
		/// One stick's layout, fixed when built, together with its latest raw axis and hat values.
		/// </summary>
		public class StickState {
			public readonly bool hasXAxis;
			public readonly bool hasYAxis;
			public readonly int axisCount;
			public readonly int hatCount;
			public int xAxisValue;
			public int yAxisValue;
			public readonly int[] axisValues;
			public readonly int[] hatValues;
			
			public StickState(ElementCollection stick) {
				this.hasXAxis = stick.XAxisElement != null;
				this.hasYAxis = stick.YAxisElement != null;
				this.axisCount = stick.OtherAxisCount;
				this.hatCount = stick.PovCount;
				if(axisCount > 0) this.axisValues = new int[axisCount];
				if(hatCount > 0) {
					hatValues = new int[hatCount];
					// Each hat starts at -1 and keeps it until its first value arrives.
					for(var i = 0; i < hatCount; i++) hatValues[i] = -1;
				}
			}
			
			public void SetAxisValue(int index, int value) {
				if(index < 0 || index >= this.axisCount) {
					throw new ArgumentOutOfRangeException("index");
				}
				axisValues[index] = value;
			}
			
			public void SetHatValue(int index, int value) {
				if(index < 0 || index >= this.hatCount) {
					throw new ArgumentOutOfRangeException("index");
				}
				hatValues[index] = value;
			}
		}
		
		public class ButtonState {
			public readonly bool isPressureSensitive;
			public float pressure;
			public bool isPressed;
			private int _value;
			
			public int Value {
				get {
					return this._value;
				}
				// Sets pressed and pressure from the raw value. Without pressure sensitivity, any
				// positive value means pressed at pressure 1. With it, 32768 gives pressure 0.5,
				// 131072 clamps to 1, and 0 or below means released at pressure 0.
				set {
					this._value = value;
					if(!isPressureSensitive) {
						this.isPressed = value > 0;
						this.pressure = this.isPressed ? 1f : 0f;
						return;
					}
					if(value <= 0) {
						this.pressure = 0f;
						this.isPressed = false;
						return;
					}
					this.pressure = Rewired.Utils.MathTools.Clamp(value / 65536f, 0f, 1f);
					this.isPressed = true;
				}
			}

			public ButtonState(bool isPressureSensitive) {
				this.isPressureSensitive = isPressureSensitive;
			}
			/// <summary>
			/// Copies the raw and derived fields without running the Value setter. A null source
			/// leaves this state unchanged, and isPressureSensitive is not copied.
			/// </summary>
			public void CopyFrom(ButtonState a) {
				if(a == null) {
					return;
				}
				this._value = a._value;
				this.isPressed = a.isPressed;
				this.pressure = a.pressure;
			}
		}
	}
}
