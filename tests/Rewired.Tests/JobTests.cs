/*
 * Plugs virtual gamepads into VirtualGamepad and checks what reaches Rewired at two levels. Tests
 * that call Start and Step read the bridged controllers PadTest collects in connected and
 * disconnected, and pull their data with Pull. Tests that add an InputManager component go through
 * the whole stack: each Frame pumps the virtual devices and then advances Engine, and results are
 * read from ReInput players and joysticks. Force feedback, output reports and system activity are
 * read back from VirtualGamepad.
 */
using System.Linq;
using MacFrameworks;
using Rewired.Components;
using UnityEngine;
using Xunit;

namespace Rewired.Tests {
    public class JobTests : PadTest {
        [Fact]
        public void PluggedPadIsAnnouncedWithItsHardwareAndMap() {
            Start();
            // Ten buttons and one hat must map to fourteen buttons, with the hat's directions
            // placed after the ten hardware buttons from index 10 on. The four hardware axes must
            // become six.
            VirtualGamepad.PlugIn(serial: "S1", vendorId: 0x1209, productId: 0x0007, buttons: 10);
            Step();

            BridgedController pad = Assert.Single(connected);
            Assert.Equal("Virtual Gamepad", pad.hw_productName);
            Assert.Equal("Virtual Gamepad", pad.sourceJoystick.name);
            Assert.Equal("Football Drama", pad.hw_manufacturer);
            Assert.Equal(("S1", 0x1209, 0x0007), (pad.hw_serialNumber, pad.hw_vendorId, pad.hw_productId));
            Assert.Equal((4, 10, 1), (pad.hardwareAxisCount, pad.hardwareButtonCount, pad.hardwareHatCount));
            Assert.Equal((6, 14), (pad.axisCount, pad.buttonCount));
            Assert.Equal("Hat 0 Up", pad.gameHardwareMap.buttonNames[10]);
            Assert.True(pad.hw_supportsVibration);
            Assert.Equal(0, pad.sourceJoystick.rewiredId);
            Assert.Equal(1, manager.deviceCount);
        }

        [Fact]
        public void ButtonsAxesAndHatReachTheControllerDataThroughTheMap() {
            Start();
            uint id = VirtualGamepad.PlugIn();
            Step();
            // Button 3 and hat value 2 must light buttons 3 and 13 (12 + 1). Axes 0 and 1 must
            // come through as 1 and -1, and the hat must also set axis 4 to 1.
            VirtualGamepad.SetButton(id, 3, true);
            VirtualGamepad.SetAxis(id, 0, 1f);
            VirtualGamepad.SetAxis(id, 1, -1f);
            VirtualGamepad.SetHat(id, 2);
            Step();

            ControllerDataUpdater data = Pull(connected[0]);
            Assert.Equal(new[] { 3, 12 + 1 }, Enumerable.Range(0, 16).Where(i => data.buttonValues[i]));
            Assert.Equal(new[] { 1f, -1f, 0f, 0f, 1f, 0f }, data.axisValues.Select(v => (float)System.Math.Round(v, 2)));
            Assert.True(data.hasReceivedInput);
        }

        [Fact]
        public void PlayerActionsComeFromThePad() {
            // Full stack: button 0 must act as FIRE, and axis 1 at -1 must hold UP with a value of
            // 1, not DOWN. GetButtonDown must hold only on the frame of the change, and hat value
            // 6 must press LEFT.
            new GameObject("Rewired").AddComponent<InputManager>();
            uint id = VirtualGamepad.PlugIn();
            Frame();
            Player player = ReInput.players.GetPlayer(0);
            Assert.Equal("Virtual Gamepad", Assert.Single(ReInput.controllers.Joysticks).name);

            VirtualGamepad.SetButton(id, 0, true);
            VirtualGamepad.SetAxis(id, 1, -1f);
            Frame();
            Assert.True(player.GetButtonDown("FIRE") && player.GetButton("UP") && !player.GetButton("DOWN"));
            Assert.Equal(1f, player.GetAxis("UP"), 2);
            Frame();
            Assert.False(player.GetButtonDown("FIRE"));
            VirtualGamepad.SetButton(id, 0, false);
            VirtualGamepad.SetHat(id, 6);
            Frame();
            Assert.True(player.GetButtonUp("FIRE") && player.GetButtonDown("LEFT"));
        }

        [Fact]
        public void UnplugIsAnnouncedAndReplugGetsTheOldIdBack() {
            Start();
            // Two pads with distinct serials and locations get ids 0 and 1. Unplugging A must
            // report its id and leave one device. Plugging A back at a new location must give it
            // the same id again.
            uint first = VirtualGamepad.PlugIn(serial: "A", locationId: 1);
            VirtualGamepad.PlugIn(serial: "B", locationId: 2);
            Step();
            Assert.Equal(new[] { 0, 1 }, connected.Select(c => c.sourceJoystick.rewiredId).OrderBy(i => i));
            int firstId = connected.Single(c => c.hw_serialNumber == "A").sourceJoystick.rewiredId;

            VirtualGamepad.Unplug(first);
            Step();
            Assert.Equal(new[] { firstId }, disconnected);
            Assert.Equal(1, manager.deviceCount);

            connected.Clear();
            VirtualGamepad.PlugIn(serial: "A", locationId: 3);
            Step();
            Assert.Equal(firstId, Assert.Single(connected).sourceJoystick.rewiredId);
        }

        [Fact]
        public void ASecondPadOfTheSameModelIsAnnouncedAndReadApart() {
            Start();
            // Two default pads of one model must get ids 0 and 1 in plug order, and a press on the
            // second must show only in its own data.
            VirtualGamepad.PlugIn();
            Step();
            uint second = VirtualGamepad.PlugIn();
            Step();
            Assert.Equal(new[] { 0, 1 }, connected.Select(c => c.sourceJoystick.rewiredId));

            VirtualGamepad.SetButton(second, 3, true);
            Step();
            Assert.Equal(new[] { false, true }, connected.Select(c => Pull(c).buttonValues[3]));
        }

        [Fact]
        public void APadOfButtonsOnlyShowsItsPressesToThePlayerAndTheElementIdentifier() {
            new GameObject("Rewired").AddComponent<InputManager>();
            GameObject tool = new GameObject("ElementIdentifier");
            tool.AddComponent<ElementIdentifier>();
            // A pad with four buttons, no axes and no hat: the press must reach the joystick, and
            // the ElementIdentifier text must show button 2.
            uint id = VirtualGamepad.PlugIn(buttons: 4, axes: 0, hat: false);
            Frame();
            Frame();
            VirtualGamepad.SetButton(id, 2, true);
            Frame();
            Assert.True(Assert.Single(ReInput.controllers.Joysticks).GetButton(2));
            Assert.Contains("Buttons  = 2\n", tool.GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void PlayerVibrationPlaysAForceFeedbackEffectForItsDuration() {
            new GameObject("Rewired").AddComponent<InputManager>();
            uint id = VirtualGamepad.PlugIn();
            Frame();
            // A strength of 0.6 must show as magnitude 6000 in one created effect. After 0.2 of
            // engine time, past the 0.15 duration, the effect must have stopped.
            ReInput.players.GetPlayer(0).SetVibration(0, 0.6f, 0.15f);
            Frame();
            ForceFeedbackState effect = VirtualGamepad.ForceFeedback(id);
            Assert.Equal((true, 1, 6000), (effect.Playing, effect.EffectsCreated, effect.Magnitude));
            Engine.Run(0.2f);
            Assert.False(VirtualGamepad.ForceFeedback(id).Playing);
        }

        [Fact]
        public void DriverPadReadsInputReportsAndVibratesThroughOutputReports() {
            new GameObject("Rewired").AddComponent<InputManager>();
            // Fourteen buttons and eight axes must map to eight axes and eighteen buttons. The
            // input report must press FIRE, hold RIGHT and drive axis 0 to 1.
            uint id = VirtualGamepad.PlugIn("Wireless Controller", "Sony", vendorId: 0x054C, productId: 0x05C4, buttons: 14, axes: 8);
            Frame();
            Joystick pad = Assert.Single(ReInput.controllers.Joysticks);
            Assert.Equal("Wireless Controller", pad.name);
            Assert.Equal((8, 18), (pad.axisCount, pad.buttonCount));

            VirtualGamepad.SendInputReport(id, 1, new byte[] { 0x01, 255, 128, 128, 128, 0x20 | 2, 0, 0, 0, 0 });
            Frame();
            Player player = ReInput.players.GetPlayer(0);
            Assert.True(player.GetButtonDown("FIRE") && player.GetButton("RIGHT"));
            Assert.Equal(1f, pad.GetAxis(0), 2);

            // The vibration must go out as an output report to the pad.
            player.SetVibration(0, 0.6f, 1f);
            Frame();
            Assert.NotNull(VirtualGamepad.LastOutputReport(id, out _));
        }

        [Fact]
        public void InputKeepsTheSystemAwakeAtMostEvery30Seconds() {
            new GameObject("Rewired").AddComponent<InputManager>();
            uint id = VirtualGamepad.PlugIn();
            Frame();
            Engine.Run(30f);
            Assert.Equal(0, VirtualGamepad.SystemActivityCount);
            VirtualGamepad.SetButton(id, 1, true);
            Frame();
            VirtualGamepad.SetButton(id, 1, false);
            Frame();
            Assert.Equal(1, VirtualGamepad.SystemActivityCount);
            Engine.Run(31f);
            Assert.Equal(2, VirtualGamepad.SystemActivityCount);
            Engine.Run(31f);
            Assert.Equal(2, VirtualGamepad.SystemActivityCount);
            VirtualGamepad.SetAxis(id, 0, 1f);
            Frame();
            Assert.Equal(3, VirtualGamepad.SystemActivityCount);
        }

        /// <summary>
        /// The virtual devices are pumped before the engine frame, so the frame reads the events
        /// set just before it.
        /// </summary>
        private static void Frame() {
            VirtualGamepad.Pump();
            Engine.Frame();
        }
    }
}
