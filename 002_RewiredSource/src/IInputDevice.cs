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
    string DevicePath {
        get;
    }
    int VendorId {
        get;
    }
    int ProductId {
        get;
    }
    Guid InstanceGuid {
        get;
    }
    Guid ProductGuid {
        get;
    }
    HIDDeviceDriver HidDriver {
        get;
    }
    Extension Extension {
        get;
    }
    string ManufacturerName {
        get;
    }
    string SerialNumber {
        get;
    }
    long Timestamp {
        get;
    }
    ushort UsagePage {
        get;
    }
    ushort Usage {
        get;
    }
    long CreationTime {
        get;
    }

    void Update();
    void Update(UpdateLoopType updateLoop);
    void UpdateFinished();
    void StartListening();
    void StopListening();
    void Dispose();
}
