/// <summary>
/// Feature flags stored as a uint, each a separate bit so they can be combined.
/// </summary>
internal enum HidFeatureFlags : uint
{
	Buffered = 0x10u,
	Extended = 0x20u,
	Flag64 = 0x40u
}
