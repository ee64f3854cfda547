using UnityEngine;
using Rewired.Data;
using Rewired.Interfaces;

namespace Rewired.Utils.Platforms.OSX {
    /// <summary>
    /// Provides access to the platform initializer in the Rewired_OSX assembly.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    public static class Main {

        /// <summary>
        /// Returns the shared Initializer instance typed as object, so repeated calls yield the
        /// same one.
        /// </summary>
        public static object GetPlatformInitializer() {
            return global::Rewired.InputManagers.Initializer.GetPlatformInitializer();
        }

    }
}
