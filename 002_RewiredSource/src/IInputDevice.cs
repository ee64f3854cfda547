/*
 * Declares the members an input device exposes: identity data such as vendor and product IDs,
 * GUIDs, serial number, transport, version, HID usage page and usage, and location, plus an HID
 * driver and extension, per-loop update hooks, listening control and disposal.
 */
using System;
using Rewired;
using Rewired.HID;
using Rewired.HID.Drivers;
using static Rewired.Controller;

internal interface IInputDevice {
    uint InstanceId {
        get;
    }
    DeviceConnectionType ConnectionType {
        get;
    }
    string DisplayName {
        get;
    }
    string Manufacturer {
        get;
    }
    int VendorId {
        get;
    }
    int ProductId {
        get;
    }
    Guid ProductGuid {
        get;
    }
    Guid InstanceGuid {
        get;
    }
    HIDDeviceDriver HidDriver {
        get;
    }
    Extension Extension {
        get;
    }
    string SerialNumber {
        get;
    }
    string Transport {
        get;
    }
    long VersionNumber {
        get;
    }
    ushort UsagePage {
        get;
    }
    ushort Usage {
        get;
    }
    long LocationId {
        get;
    }

    /// <summary>
    /// Update has two overloads, one taking the update loop type.
    /// </summary>
    void Update();
    void Update(UpdateLoopType updateLoop);
    void UpdateFinished();
    void StartListening();
    void StopListening();
    void Dispose();
}
