/*
 * Supplies a single shared platform initializer that creates an OSX joystick input manager, wired
 * to ReInput callbacks for hardware joystick maps and new joystick ids, and returns null on every
 * other platform. It also hands out an OSX joystick identifier tool.
 */
using Rewired;
using Rewired.Data;
using Rewired.Data.Mapping;
using Rewired.Interfaces;
using Rewired.Platforms;
using Rewired.Utils;

namespace Rewired.InputManagers {
    [CustomObfuscation(rename = false)]
    [CustomClassObfuscation(renamePrivateMembers = true, renamePubIntMembers = false)]
    internal class Initializer : PlatformInitializer {

        #region Static Properties

        private static PlatformInitializer _instance;

        public static PlatformInitializer GetPlatformInitializer() {
            // Created on the first call; later calls return the same instance.
            if(_instance == null) _instance = new Initializer();
            return _instance;
        }

        #endregion

        #region Methods

        public override object Initialize(IConfigVars_Internal configVars) {
            switch(UnityTools.platform) {
                case Platform.OSX:
                    // The cast throws if configVars is not a ConfigVars.
                    return new global::JoystickInputManager(
                        (ConfigVars)configVars,
                        ReInput.GetHardwareJoystickMap_InputManager,
                        ReInput.GetNewJoystickId
                    );
                default:
                    return null;
            }
        }

        public override IElementIdentifierTool CreateTool(string inputSourceString) {
            // The input source string is ignored, so every call returns a new identifier of the
            // same type.
            return new global::OsxJoystickIdentifier();
        }
        #endregion
    }
}
