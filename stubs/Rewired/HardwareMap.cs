// Stand-in for Rewired's hardware joystick maps: how a platform's raw joystick elements become a controller's axes and buttons.
using System;
using System.Collections.Generic;
using Rewired.Data.Mapping;

namespace Rewired.Data.Mapping {
    public class HardwareJoystickMap {
        public abstract class Platform_Base {
            public readonly InputPlatform platform;
            protected Platform_Base(InputPlatform platform) { this.platform = platform; }
        }

        /// <summary>Elements read from the OSX HID layer's sticks, hats and buttons.</summary>
        public class Platform_OSX_Base : Platform_Base {
            public Axis[] Axes_orig;
            public Button[] Buttons_orig;

            public Platform_OSX_Base() : base(InputPlatform.OSX) { }

            public class Axis {
                public HardwareElementSourceTypeWithHat sourceType;
                public OSXAxis sourceAxis;
                public int sourceStick;
                public int sourceOtherAxis;
                public int sourceButton;
                public int sourceHat;
                public Pole buttonAxisContribution;
                public AxisDirection sourceHatDirection;
                public AxisRange sourceHatRange;
                public bool invert;
                public bool calibrateAxis;
                public float axisZero;
            }

            public class Button {
                public HardwareElementSourceTypeWithHat sourceType;
                public bool ignoreIfButtonsActive;
                public int[] ignoreIfButtonsActiveButtons;
                public bool requireMultipleButtons;
                public int[] requiredButtons;
                public int sourceButton;
                public int sourceStick;
                public OSXAxis sourceAxis;
                public int sourceOtherAxis;
                public float axisDeadZone;
                public Pole sourceAxisPole;
                public int sourceHat;
                public HatDirection sourceHatDirection;
                public HatType sourceHatType;
            }
        }

        public class Platform_Custom {
            public class Element {
                public int sourceType;
                public int sourceAxis;
                public int sourceButton;
                public int sourceHat;
                public float axisDeadZone;
                public AxisDirection sourceHatDirection;
                public AxisRange sourceHatRange;
            }

            public class Axis : Element {
                public Pole buttonAxisContribution;
                public bool invert;
            }

            public class Button : Element {
                public Pole sourceAxisPole;
                public new HatDirection sourceHatDirection;
                public HatType sourceHatType;
            }
        }

        /// <summary>Elements read from a core HID driver's axes, buttons and hats.</summary>
        public class Platform_InternalDriver_Base : Platform_Base {
            public Axis[] Axes_orig;
            public Button[] Buttons_orig;

            public Platform_InternalDriver_Base() : base(InputPlatform.InternalDriver) { }

            public class Axis : Platform_Custom.Axis { }
            public class Button : Platform_Custom.Button { }
        }
    }
}

namespace Rewired {
    public struct HardwareMapIdentifier {
        public Guid guid;
    }

    /// <summary>The element names of a controller as the game's joystick map names them.</summary>
    public sealed class HardwareControllerMap_Game {
        public readonly string[] axisNames;
        public readonly string[] buttonNames;

        public HardwareControllerMap_Game(string[] axisNames, string[] buttonNames) {
            this.axisNames = axisNames;
            this.buttonNames = buttonNames;
        }
    }

    /// <summary>
    /// A joystick's map. Hardware axes become "Axis i" (X, Y, then the other axes of stick 0), hardware buttons "Button i";
    /// each hat adds the axes "Hat h X"/"Hat h Y" and the buttons "Hat h Up/Right/Down/Left".
    /// </summary>
    public sealed class HardwareJoystickMap_InputManager {
        private static readonly HatDirection[] hatButtons = { HatDirection.Up, HatDirection.Right, HatDirection.Down, HatDirection.Left };

        public HardwareJoystickMap.Platform_Base map;
        public int axisCount;
        public int buttonCount;
        public string controllerName;
        public HardwareMapIdentifier hardwareMapIdentifier;
        public bool isUnknownController;
        private string[] axisNames;
        private string[] buttonNames;

        public HardwareControllerMap_Game ToGameHardwareControllerMap() {
            return new HardwareControllerMap_Game(axisNames, buttonNames);
        }

        internal static HardwareJoystickMap_InputManager Create(BridgedControllerHWInfo hw, string driverName) {
            var axisNames = new List<string>();
            var buttonNames = new List<string>();
            for (int i = 0; i < hw.hardwareAxisCount; i++) axisNames.Add("Axis " + i);
            for (int h = 0; h < hw.hardwareHatCount; h++) { axisNames.Add("Hat " + h + " X"); axisNames.Add("Hat " + h + " Y"); }
            for (int i = 0; i < hw.hardwareButtonCount; i++) buttonNames.Add("Button " + i);
            for (int h = 0; h < hw.hardwareHatCount; h++) foreach (HatDirection d in hatButtons) buttonNames.Add("Hat " + h + " " + d);

            var result = new HardwareJoystickMap_InputManager();
            result.axisNames = axisNames.ToArray();
            result.buttonNames = buttonNames.ToArray();
            result.axisCount = axisNames.Count;
            result.buttonCount = buttonNames.Count;
            result.isUnknownController = driverName == null;
            result.controllerName = driverName ?? "Unknown Controller";
            if (driverName != null) result.hardwareMapIdentifier.guid = Utils.MiscTools.CreateHIDProductGuid(hw.hw_vendorId, hw.hw_productId);
            result.map = driverName == null ? (HardwareJoystickMap.Platform_Base)CreateOsxMap(hw) : CreateDriverMap(hw);
            return result;
        }

        private static HardwareJoystickMap.Platform_OSX_Base CreateOsxMap(BridgedControllerHWInfo hw) {
            var axes = new List<HardwareJoystickMap.Platform_OSX_Base.Axis>();
            var buttons = new List<HardwareJoystickMap.Platform_OSX_Base.Button>();
            for (int i = 0; i < hw.hardwareAxisCount; i++) {
                var a = new HardwareJoystickMap.Platform_OSX_Base.Axis { sourceType = HardwareElementSourceTypeWithHat.Axis };
                a.sourceAxis = i == 0 ? OSXAxis.X : (i == 1 ? OSXAxis.Y : OSXAxis.Other);
                a.sourceOtherAxis = i - 2;
                axes.Add(a);
            }
            for (int h = 0; h < hw.hardwareHatCount; h++) {
                foreach (AxisDirection d in new[] { AxisDirection.Horizontal, AxisDirection.Vertical }) {
                    axes.Add(new HardwareJoystickMap.Platform_OSX_Base.Axis { sourceType = HardwareElementSourceTypeWithHat.Hat, sourceHat = h, sourceHatDirection = d });
                }
            }
            for (int i = 0; i < hw.hardwareButtonCount; i++) {
                buttons.Add(new HardwareJoystickMap.Platform_OSX_Base.Button { sourceType = HardwareElementSourceTypeWithHat.Button, sourceButton = i });
            }
            for (int h = 0; h < hw.hardwareHatCount; h++) {
                foreach (HatDirection d in hatButtons) {
                    buttons.Add(new HardwareJoystickMap.Platform_OSX_Base.Button { sourceType = HardwareElementSourceTypeWithHat.Hat, sourceHat = h, sourceHatDirection = d, sourceHatType = HatType.Tolerant });
                }
            }
            return new HardwareJoystickMap.Platform_OSX_Base { Axes_orig = axes.ToArray(), Buttons_orig = buttons.ToArray() };
        }

        private static HardwareJoystickMap.Platform_InternalDriver_Base CreateDriverMap(BridgedControllerHWInfo hw) {
            var axes = new List<HardwareJoystickMap.Platform_InternalDriver_Base.Axis>();
            var buttons = new List<HardwareJoystickMap.Platform_InternalDriver_Base.Button>();
            for (int i = 0; i < hw.hardwareAxisCount; i++) axes.Add(new HardwareJoystickMap.Platform_InternalDriver_Base.Axis { sourceType = 1, sourceAxis = i });
            for (int h = 0; h < hw.hardwareHatCount; h++) {
                foreach (AxisDirection d in new[] { AxisDirection.Horizontal, AxisDirection.Vertical }) {
                    axes.Add(new HardwareJoystickMap.Platform_InternalDriver_Base.Axis { sourceType = 2, sourceHat = h, sourceHatDirection = d });
                }
            }
            for (int i = 0; i < hw.hardwareButtonCount; i++) buttons.Add(new HardwareJoystickMap.Platform_InternalDriver_Base.Button { sourceType = 0, sourceButton = i });
            for (int h = 0; h < hw.hardwareHatCount; h++) {
                foreach (HatDirection d in hatButtons) {
                    var b = new HardwareJoystickMap.Platform_InternalDriver_Base.Button { sourceType = 2, sourceHat = h, sourceHatType = HatType.Tolerant };
                    b.sourceHatDirection = d;
                    buttons.Add(b);
                }
            }
            return new HardwareJoystickMap.Platform_InternalDriver_Base { Axes_orig = axes.ToArray(), Buttons_orig = buttons.ToArray() };
        }
    }
}
