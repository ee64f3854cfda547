/*
 * Base class for xunit tests that drive the OSX input layer with virtual gamepads. The static
 * constructor runs once to map framework paths and find the project root; each test instance
 * resets the virtual pads and the engine and sets the platform to the OSX player, and Dispose
 * tears down the manager and resets both again. Tests call Start, then plug, unplug or change pads
 * and call Step, and read a controller's values with Pull. Because VirtualGamepad, Engine and the
 * environment are shared static state, test parallelization is disabled for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MacFrameworks;
using Rewired;
using Rewired.Data;
using Rewired.Platforms;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rewired.Tests {
    /// <summary>A fresh engine and no pads; the OSX layer started from its real entry point.</summary>
    public abstract class PadTest : IDisposable {
        /// <summary>
        /// Filled from DeviceConnectedEvent once Start has run; tests clear it to check only later
        /// connections.
        /// </summary>
        protected readonly List<BridgedController> connected = new List<BridgedController>();
        protected readonly List<int> disconnected = new List<int>();
        protected PlatformInputManager manager;

        /// <summary>
        /// Walks up from the output directory to the folder holding the solution file; if no
        /// ancestor has it, GetDirectoryName reaches null and Path.Combine throws.
        /// </summary>
        static PadTest() {
            MacFrameworksLibrary.MapFrameworkPaths(typeof(HidDevice2).Assembly);
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "FootballDrama.sln"))) dir = Path.GetDirectoryName(dir);
            Engine.ProjectRoot = Path.Combine(dir, "001_Assets", "src");
        }

        /// <summary>
        /// xunit builds a new instance per test, so this reset runs before every test.
        /// </summary>
        protected PadTest() {
            VirtualGamepad.Reset();
            Engine.Reset();
            Application.platform = RuntimePlatform.OSXPlayer;
        }

        /// <summary>Main.GetPlatformInitializer() -> Initializer.Initialize -> JoystickInputManager.Initialize.</summary>
        protected PlatformInputManager Start(ConfigVars vars = null) {
            var initializer = (PlatformInitializer)Rewired.Utils.Platforms.OSX.Main.GetPlatformInitializer();
            manager = (PlatformInputManager)initializer.Initialize(vars ?? new ConfigVars());
            // Subscribed before manager.Initialize, so any connect or disconnect raised during
            // initialization is recorded too.
            manager.DeviceConnectedEvent += connected.Add;
            manager.DeviceDisconnectedEvent += e => disconnected.Add(e.controllerId);
            manager.Initialize();
            return manager;
        }

        /// <summary>The host pumps the run loop, then the layer updates.</summary>
        protected void Step() {
            // Pumping first lets plug, unplug and input changes reach the layer before Update
            // reads them.
            VirtualGamepad.Pump();
            manager.Update(UpdateLoopType.Update);
        }

        protected ControllerDataUpdater Pull(BridgedController controller) {
            // The buffer is sized from the controller's own axis and button counts, and the
            // delegate fills it by the joystick's inputManagerId.
            var data = new ControllerDataUpdater(controller.axisCount, controller.buttonCount);
            manager.GetInputDataUpdateDelegate()(controller.sourceJoystick.inputManagerId, data);
            return data;
        }

        public virtual void Dispose() {
            // manager stays null when a test never calls Start.
            if (manager != null) manager.OnDestroy();
            Engine.Reset();
            VirtualGamepad.Reset();
        }
    }
}
