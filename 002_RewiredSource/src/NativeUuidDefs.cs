/// <summary>
/// Holds a four-byte revision layout and a zero flags constant.
/// </summary>
internal static class NativeUuidDefs
{
	internal struct Uuid4Bytes
	{
		private byte majorRevision;

		private byte minorAndBugRevision;

		private byte stage;

		private byte nonReleaseRevision;
	}

	public const uint NoFlags = 0u;
}
