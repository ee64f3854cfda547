// Stand-in for the Rewired core: the enums, attributes, logger and controller data types the OSX layer and the game use.
using System;
using System.Collections.Generic;

namespace Rewired {
    #region Enums

    public enum InputSource { Unknown = 0, Native = 3 }
    public enum InputPlatform { OSX = 7, InternalDriver = 34 }
    public enum Platform { Unknown, OSX }
    [Flags] public enum UpdateLoopType { Update = 1, FixedUpdate = 2, OnGUI = 4 }
    public enum ControllerType { Joystick = 2 }
    public enum ControlDeviceType { Unknown = 0, Joystick = 2 }
    public enum DeviceConnectionType { Unknown, Wired, Bluetooth }
    public enum Pole { Positive, Negative }
    public enum AxisRange { Full, Positive }
    public enum AxisDirection { Vertical = 0, Horizontal = 1 }
    public enum HatDirection { Up, UpRight, Right, DownRight, Down, DownLeft, Left, UpLeft }
    public enum HatType { Tolerant = 0, Exact = 1 }
    public enum OSXAxis { None = 0, X = 1, Y = 2, Other = 3 }
    public enum HardwareElementSourceTypeWithHat { Button = 0, Axis = 1, Hat = 2 }

    #endregion

    #region Attributes

    [AttributeUsage(AttributeTargets.All)]
    public sealed class CustomObfuscationAttribute : Attribute {
        public bool rename = true;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class CustomClassObfuscationAttribute : Attribute {
        public bool renamePrivateMembers = true;
        public bool renamePubIntMembers = true;
    }

    #endregion

    public static class Logger {
        public static void Log(object message, bool requiredThreadSafety = false) { UnityEngine.Debug.Log("Rewired: " + message); }
        public static void LogWarning(object message, bool requiredThreadSafety = false) { UnityEngine.Debug.LogWarning("Rewired: " + message); }
        public static void LogError(object message, bool requiredThreadSafety = false) { UnityEngine.Debug.LogError("Rewired: " + message); }
    }

    /// <summary>Vendor and product id of a device.</summary>
    public struct PidVid {
        public ushort vendorId;
        public ushort productId;

        public PidVid(ushort productId, ushort vendorId) {
            this.productId = productId;
            this.vendorId = vendorId;
        }
    }

    public class Controller {
        /// <summary>Device-specific features a driver adds to a controller.</summary>
        public abstract class Extension { }
    }

    /// <summary>The raw values a platform input manager fills for one joystick every frame.</summary>
    public sealed class ControllerDataUpdater {
        public readonly int axisCount;
        public readonly int buttonCount;
        public readonly float[] axisValues;
        public readonly bool[] axisHasBeenPressedOSXLinux;
        public readonly float[] buttonPressureValues;
        public readonly bool[] buttonValues;
        public bool hasReceivedInput;

        public ControllerDataUpdater(int axisCount, int buttonCount) {
            this.axisCount = axisCount;
            this.buttonCount = buttonCount;
            axisValues = new float[axisCount];
            axisHasBeenPressedOSXLinux = new bool[axisCount];
            buttonPressureValues = new float[buttonCount];
            buttonValues = new bool[buttonCount];
        }
    }

    /// <summary>What a platform knows of a joystick's hardware, used to choose its map.</summary>
    public class BridgedControllerHWInfo {
        public InputSource inputManagerSource;
        public InputSource inputSource;
        public ControlDeviceType deviceType;
        public string hardwareIdentifier;
        public int hardwareAxisCount;
        public int hardwareButtonCount;
        public int hardwareHatCount;
        public string hw_productName;
        public int hw_productId;
        public string hw_manufacturer;
        public string hw_serialNumber;
        public int hw_vendorId;
        public int hw_version;
        public bool hw_supportsVibration;
        public int hw_localVibrationMotorCount;
    }

    /// <summary>A joystick announced by a platform input manager.</summary>
    public class BridgedController : BridgedControllerHWInfo {
        public Interfaces.IInputManagerJoystick sourceJoystick;
        public HardwareControllerMap_Game gameHardwareMap;
        public string instanceName;
        public string productName;
        public bool isXInputDevice;
        public int axisCount;
        public int buttonCount;
        public bool[] isButtonPressureSensitive;
        public UnknownControllerHat[] unknownControllerHats;
        public Guid controllerTypeGuid;
        public Controller.Extension controllerExtension;
    }

    public sealed class ControllerDisconnectedEventArgs : EventArgs {
        public readonly int controllerId;
        public ControllerDisconnectedEventArgs(int controllerId) { this.controllerId = controllerId; }
    }

    public sealed class UpdateControllerInfoEventArgs : EventArgs {
        public readonly Interfaces.IInputManagerJoystick joystick;
        public UpdateControllerInfoEventArgs(Interfaces.IInputManagerJoystick joystick) { this.joystick = joystick; }
    }

    /// <summary>A hat of an unknown controller, reported as eight direction buttons.</summary>
    public sealed class UnknownControllerHat {
        public readonly HatButtons buttons;
        public UnknownControllerHat(HatButtons buttons) { this.buttons = buttons; }

        public sealed class HatButtons {
            public readonly int[] buttonIndices;
            public HatButtons(int[] buttonIndices) { this.buttonIndices = buttonIndices; }
        }
    }

    /// <summary>One button state per enabled update loop; a press seen during a frame stays effective until the frame's end.</summary>
    public sealed class ButtonLoopSet {
        private readonly List<Set> sets = new List<Set>();
        private readonly List<UpdateLoopType> loops = new List<UpdateLoopType>();
        private int current;

        public ButtonLoopSet(UpdateLoopType updateLoop, int count) {
            foreach (UpdateLoopType loop in new[] { UpdateLoopType.Update, UpdateLoopType.FixedUpdate, UpdateLoopType.OnGUI }) {
                if ((updateLoop & loop) == 0) continue;
                loops.Add(loop);
                sets.Add(new Set(count));
            }
            if (sets.Count == 0) {
                loops.Add(UpdateLoopType.Update);
                sets.Add(new Set(count));
            }
        }

        public Set Current { get { return sets[current]; } }
        public int Count { get { return sets.Count; } }
        public Set this[int index] { get { return sets[index]; } }

        public void SetValue(int index, bool value, double timestamp) {
            for (int i = 0; i < sets.Count; i++) sets[i].SetValue(index, value);
        }

        public void SetUpdateLoop(UpdateLoopType updateLoop) {
            int i = loops.IndexOf(updateLoop);
            if (i >= 0) current = i;
        }

        public sealed class Set {
            public readonly bool[] effectiveValue;
            private readonly bool[] value;
            private readonly bool[] wasTrueThisFrame;

            public Set(int count) {
                effectiveValue = new bool[count];
                value = new bool[count];
                wasTrueThisFrame = new bool[count];
            }

            public void SetValue(int index, bool value) {
                this.value[index] = value;
                if (value) wasTrueThisFrame[index] = true;
                effectiveValue[index] = value || wasTrueThisFrame[index];
            }

            public void ClearWasTrueThisFrame() {
                for (int i = 0; i < value.Length; i++) {
                    wasTrueThisFrame[i] = false;
                    effectiveValue[i] = value[i];
                }
            }
        }
    }

    public static class InputTools {
        /// <summary>Unknown controllers read hats as 4-way: diagonals press the two adjacent directions, diagonal buttons never.</summary>
        public static bool HandleForced4WayHatsOnUnknownControllers(int step, ref HatType hatType) {
            if (step % 2 != 0) return false;
            hatType = HatType.Tolerant;
            return true;
        }
    }
}

namespace Rewired.Internal {
    /// <summary>The text a debug tool shows.</summary>
    public class GUIText {
        public string text;
    }
}

namespace Rewired.UI {
    /// <summary>Placeholder: the game only imports this namespace.</summary>
    public static class UINamespacePlaceholder { }
}

namespace Rewired.UI.ControlMapper {
    /// <summary>Placeholder: the game only imports this namespace.</summary>
    public static class ControlMapperNamespacePlaceholder { }
}
