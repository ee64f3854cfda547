/*
 * Presents a HID device as a generic joystick. It walks the element tree, sorts leaf elements into
 * buttons or a single stick's axes and hats, and keys a binding for each by element cookie. Values
 * come either from the device's value queue, drained after StartListening, or from polling in
 * UpdateValueOfAllElements. Both paths go through Report, which converts hat and axis readings and
 * sends them to the listener by component. Force feedback is opened in StartListening and pumped
 * on each Update until Dispose releases it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A joystick read element by element through the device's value queue: one stick (X, Y, other axes, hats) and the buttons.
/// Vibrates through the ForceFeedback framework when the device supports it.
/// </summary>
internal sealed class FallbackDriverFactory : HidDevice {
    private const int XAxis = 0;
    private const int YAxis = 1;
    private const int OtherAxis = 2;
    private const int Hat = 3;
    private const int Button = 4;

    /// <summary>
    /// Holds at most one stick, because the constructor classifies every element into a single
    /// ElementCollection.
    /// </summary>
    private readonly List<ElementCollection> sticks = new List<ElementCollection>();
    private readonly List<HidElement> buttons = new List<HidElement>();
    /// <summary>
    /// Keyed by element cookie, the id that queued values carry; a later Bind with the same cookie
    /// replaces the earlier entry.
    /// </summary>
    private readonly Dictionary<uint, Binding> bindings = new Dictionary<uint, Binding>();
    private ForceFeedbackDevice forceFeedback;

    #region Construction

    private FallbackDriverFactory(HidDevice2 device) : base(device) {
        var stick = new ElementCollection();
        Classify(device.Elements[device.LogicalDeviceIndex], stick);
        if (stick.HasElements) sticks.Add(stick);
        // Buttons are bound before stick elements, and each button's Index is its position in
        // buttons, the same index IsButtonPressureSensitive takes.
        for (int i = 0; i < buttons.Count; i++) Bind(buttons[i], Button, 0, i);
        for (int s = 0; s < sticks.Count; s++) {
            ElementCollection c = sticks[s];
            Bind(c.XAxisElement, XAxis, s, 0);
            Bind(c.YAxisElement, YAxis, s, 0);
            for (int i = 0; i < c.OtherAxisCount; i++) Bind(c.GetOtherAxisElement(i), OtherAxis, s, i);
            for (int i = 0; i < c.PovCount; i++) Bind(c.GetPovElement(i), Hat, s, i);
        }
    }

    public static HidDevice Create(HidDevice2 device) {
        // Rejects a device with no elements, or whose logical index falls outside the element
        // list, because the constructor indexes Elements with it; a device left with no bindings
        // also yields null.
        if (device == null || !device.HasElements || device.LogicalDeviceIndex < 0 || device.LogicalDeviceIndex >= device.ElementCount) return null;
        var joystick = new FallbackDriverFactory(device);
        if (joystick.bindings.Count == 0) return null;
        return joystick;
    }

    private void Classify(HidElement collection, ElementCollection stick) {
        foreach (HidElement element in collection.Children) {
            // Elements with children are collections and are searched recursively; only leaves are
            // classified.
            if (element.Children.Count > 0) {
                Classify(element, stick);
            } else if (HidUsageRouter.IsButtonUsage(element.Usage.UsagePage, element.Usage.Usage)) {
                buttons.Add(element);
            } else {
                // Non-button leaves are offered to the stick; only those it later returns as X, Y,
                // other axis or POV get bindings.
                stick.TryClassifyElement(element);
            }
        }
    }

    private void Bind(HidElement element, int component, int stick, int index) {
        if (element == null) return;
        var binding = new Binding { Element = element, Component = component, Stick = stick, Index = index };
        // Hats get a hat converter, and axes and multi-bit buttons get an axis converter, each
        // built from the element's report size and logical range. One-bit buttons get neither and
        // keep the raw value.
        if (component == Hat) {
            binding.HatValue = new HidHatElement(0, element.Usage.UsagePage, element.Usage.Usage, 0, (int)element.ReportSize, (int)element.MinValue, (int)element.MaxValue, 0, 0, 0u, 0u, 0);
        } else if (component != Button || element.ReportSize > 1) {
            binding.AxisValue = new HidAxisElement(0, element.Usage.UsagePage, element.Usage.Usage, 0, (int)element.ReportSize, (int)element.MinValue, (int)element.MaxValue, 0, 0, 0u, 0u, 0, component == Button);
        }
        bindings[element.Cookie] = binding;
    }

    #endregion

    #region Sticks

    public int StickCount { get { return sticks.Count; } }

    /// <summary>The elements of a stick.</summary>
    public ElementCollection GetStick(int index) {
        return sticks[index];
    }

    public override JoystickKind Kind { get { return JoystickKind.Fallback; } }

    public override int AxisCount {
        get {
            int count = 0;
            foreach (ElementCollection stick in sticks) count += stick.ElementCount;
            return count;
        }
    }

    public override int ButtonCount { get { return buttons.Count; } }

    public override int HatCount {
        get {
            int count = 0;
            foreach (ElementCollection stick in sticks) count += stick.PovCount;
            return count;
        }
    }

    public override bool IsButtonPressureSensitive(int index) {
        return index >= 0 && index < buttons.Count && buttons[index].ReportSize > 1;
    }

    #endregion

    #region Values

    /// <summary>
    /// Hooks the queue handler before base.StartListening starts the device, then opens force
    /// feedback for the device's instance id.
    /// </summary>
    public override void StartListening() {
        device.ValueQueueChanged += OnValueQueueChanged;
        base.StartListening();
        forceFeedback = ForceFeedbackDevice.Create(device.InstanceId);
    }

    private void OnValueQueueChanged(HidValueQueue queue) {
        NativeHidValue value = default(NativeHidValue);
        // Drains every pending value. Each native value is released right after its cookie and
        // integer are copied, and values for unbound cookies are dropped.
        while (queue.TryReadValue(ref value)) {
            uint cookie = value.ElementCookie;
            int rawValue = value.IntegerValue;
            value.Release();
            Binding binding;
            if (bindings.TryGetValue(cookie, out binding)) Report(binding, rawValue);
        }
    }

    public override void UpdateValueOfAllElements() {
        foreach (Binding binding in bindings.Values) {
            int rawValue = device.GetElementValue(binding.Element);
            // Polling reports only changes: a binding that already holds this raw value is
            // skipped, while one that was never reported always fires once.
            if (binding.HasValue && binding.RawValue == rawValue) continue;
            Report(binding, rawValue);
        }
    }

    private void Report(Binding binding, int rawValue) {
        // The raw value is cached even when there is no listener, so the next poll compares
        // against it.
        binding.RawValue = rawValue;
        binding.HasValue = true;
        IHidElementValueListener l = listener;
        if (l == null) return;
        int value = rawValue;
        // For example, a one-bit button has no converter, so its raw 0 or 1 is passed on
        // unchanged; hats and axes pass their converter's Value instead.
        if (binding.HatValue != null) {
            binding.HatValue.RawValue = (uint)rawValue;
            value = binding.HatValue.Value;
        } else if (binding.AxisValue != null) {
            binding.AxisValue.RawValue = (uint)rawValue;
            value = binding.AxisValue.Value;
        }
        switch (binding.Component) {
            case XAxis: l.ElementValueChanged_XAxis(this, binding.Stick, value); break;
            case YAxis: l.ElementValueChanged_YAxis(this, binding.Stick, value); break;
            case OtherAxis: l.ElementValueChanged_OtherAxis(this, binding.Stick, binding.Index, value); break;
            case Hat: l.ElementValueChanged_Pov(this, binding.Stick, binding.Index, value); break;
            default: l.ElementValueChanged_Button(this, binding.Index, value); break;
        }
    }

    #endregion

    #region Vibration

    /// <summary>
    /// False before StartListening creates the force-feedback device, after Dispose, and when the
    /// device reports no force-feedback axes.
    /// </summary>
    public override bool SupportsVibration { get { return forceFeedback != null && forceFeedback.MotorCount > 0; } }

    public override int VibrationMotorCount { get { return forceFeedback != null ? forceFeedback.MotorCount : 0; } }

    public override void SetVibration(int motorIndex, float motorLevel, bool stopPrevious) {
        if (forceFeedback != null) forceFeedback.SetVibration(motorIndex, motorLevel, stopPrevious);
    }

    public override void StopVibration() {
        if (forceFeedback != null) forceFeedback.StopVibration();
    }

    public override void Update() {
        base.Update();
        // Commits any pending force-feedback change once per Update, after the device itself is
        // updated.
        if (forceFeedback != null) forceFeedback.Update();
    }

    public override void Dispose() {
        if (forceFeedback != null) {
            forceFeedback.Dispose();
            forceFeedback = null;
        }
        device.ValueQueueChanged -= OnValueQueueChanged;
        base.Dispose();
    }

    #endregion

    /// <summary>
    /// Per-element routing and cache: where a value goes (component, stick, index), how it is
    /// converted, and the last raw value reported.
    /// </summary>
    private sealed class Binding {
        public HidElement Element;
        public int Component;
        public int Stick;
        public int Index;
        public HidAxisElement AxisValue;
        public HidHatElement HatValue;
        public int RawValue;
        public bool HasValue;
    }
}
