/*
 * Decides whether a controller, given by vendor and product id, should be ignored, using two id
 * lists read from the SDL_GAMECONTROLLER_IGNORE_DEVICES and
 * SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT environment variables. The first read of IsEnabled,
 * whether direct or through EnsureInitialized or IsDeviceIgnored, parses both variables once, and
 * later reads return the cached flag. When the except list has entries it acts as an allow list
 * and the plain ignore list is skipped.
 */
using System.Collections.Generic;

internal static class ControllerDeviceFilter
{
	private static readonly List<Rewired.PidVid> ignoredDevices = new List<Rewired.PidVid>();

	private static readonly List<Rewired.PidVid> ignoredDevicesExcept = new List<Rewired.PidVid>();
	private const string SteamApiLibraryName = "libsteam_api";

	private const ushort ValveVendorId = 10462;

	private static bool isEnabled;

	private static bool isInitialized;

	private static bool IsEnabled
	{
		get
		{
			if (isInitialized)
			{
				return isEnabled;
			}
			// Set before the lists are loaded because ParseDeviceList reads IsEnabled again, and
			// with this flag already true that read returns at once instead of re-entering the
			// loader.
			isInitialized = true;
			isEnabled = true;
			if (isEnabled)
			{
				LoadIgnoreListsFromEnvironment();
			}
			return isEnabled;
		}
	}

	internal static bool IsDeviceIgnored(ushort vendorId, ushort productId)
	{
		if (IsEnabled)
		{
			int count = ignoredDevicesExcept.Count;
			if (count > 0)
			{
				// With an except list in use, a device with this fixed vendor id is never ignored,
				// whatever its product id.
				if (vendorId == ValveVendorId)
				{
					return false;
				}
				int index = 0;
				while (true)
				{
					// No except entry matched, so the device is ignored.
					if (index >= count)
					{
						return true;
					}
					if (ignoredDevicesExcept[index].vendorId == vendorId)
					{
						if (ignoredDevicesExcept[index].productId == productId)
						{
							return false;
						}
					}
					index++;
				}
			}
			count = ignoredDevices.Count;
			for (int i = 0; i < count; i++)
			{
				if (ignoredDevices[i].vendorId == vendorId)
				{
					if (ignoredDevices[i].productId == productId)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	internal static void EnsureInitialized()
	{
		_ = IsEnabled;
	}

	internal static void LoadIgnoreListsFromEnvironment()
	{
		ParseDeviceList(System.Environment.GetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES"), ignoredDevices);
		ParseDeviceList(System.Environment.GetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT"), ignoredDevicesExcept);
	}

	private static void ParseDeviceList(string value, List<Rewired.PidVid> list)
	{
		if (IsEnabled)
		{
			list.Clear();
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			// Example: "0x045e/0x028e" loses "0x" first, so those zeros are not kept as digits,
			// then loses the slash, leaving "045e028e"; digits 4 to 7 become the first constructor
			// argument and digits 0 to 3 the second.
			string[] entries = value.Split(',');
			int i = 0;
			for (int count = entries.Length; i < count; i++)
			{
				string entry = entries[i];
				entry = System.Text.RegularExpressions.Regex.Replace(entry, "0x", "");
				entry = System.Text.RegularExpressions.Regex.Replace(entry, "[^a-fA-F0-9]", "");
				// Entries that do not reduce to exactly eight hex digits are dropped without
				// notice.
				if (!string.IsNullOrEmpty(entry) && entry.Length == 8)
				{
					try
					{
						Rewired.PidVid item = new Rewired.PidVid(System.UInt16.Parse(entry.Substring(4, 4), System.Globalization.NumberStyles.AllowHexSpecifier), System.UInt16.Parse(entry.Substring(0, 4), System.Globalization.NumberStyles.AllowHexSpecifier));
						list.Add(item);
					}
					catch (System.Exception)
					{
					}
				}
			}
		}
	}

	/// <summary>
	/// Calls to this method are removed at compile time unless DEBUG_THIS is defined.
	/// </summary>
	[System.Diagnostics.ConditionalAttribute("DEBUG_THIS")]
	private static void Log(object message)
	{
		Rewired.Logger.Log(message, true);
	}
}
