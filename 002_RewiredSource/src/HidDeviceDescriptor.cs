internal struct HidDeviceDescriptor
{
	public NativeUuidDefs.Uuid4Bytes DeviceUuid;

	public wSgFnQKmtlAsoRGDgIltEBkovIGY NextElement;

	public wSgFnQKmtlAsoRGDgIltEBkovIGY PreviousElement;

	public TNRsUJNZWahLHhxkrqUUNdsRgZpi ParentCollection;

	public uint DeviceFlags;

	[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
	public byte[] NameBytes;

	public uint LocationId;

	public uint VersionNumber;

	public NativeUuidDefs.Uuid4Bytes FirstPayload;

	public NativeUuidDefs.Uuid4Bytes SecondPayload;

	public NativeUuidDefs.Uuid4Bytes ThirdPayload;
}
