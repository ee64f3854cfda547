/// <summary>
/// Capability record for a force-feedback device: supported and emulated effects, axes, storage and
/// playback capacity, and firmware, hardware and driver revisions.
/// </summary>
internal struct HidDeviceDescriptor
{
	public NativeUuidDefs.Uuid4Bytes SpecVersion;

	public EffectTypeFlags SupportedEffects;

	public EffectTypeFlags EmulatedEffects;

	public ForceFeedbackSubType SubType;

	public uint AxisCount;

	/// <summary>
	/// Marshalled as exactly 32 single bytes stored inline.
	/// </summary>
	[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
	public byte[] Axes;

	public uint StorageCapacity;

	public uint PlaybackCapacity;

	public NativeUuidDefs.Uuid4Bytes FirmwareVersion;

	public NativeUuidDefs.Uuid4Bytes HardwareVersion;

	public NativeUuidDefs.Uuid4Bytes DriverVersion;
}
