internal static class NativeUuidDefs
{
	internal struct Uuid4Bytes
	{
		private byte byte0;

		private byte byte1;

		private byte byte2;

		private byte byte3;
	}

	public const uint NoFlags = 0u;
}
