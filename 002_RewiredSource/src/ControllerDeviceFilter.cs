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
				if ((int)vendorId == 10462)
				{
					return false;
				}
				int num = 0;
				while (true)
				{
					if (num >= count)
					{
						return true;
					}
					Rewired.PidVid pidVid = ignoredDevicesExcept[num];
					if (pidVid.vendorId == vendorId)
					{
						Rewired.PidVid pidVid2 = ignoredDevicesExcept[num];
						if ((int)pidVid2.productId == (int)productId)
						{
							return false;
						}
					}
					num++;
				}
			}
			count = ignoredDevices.Count;
			for (int i = 0; i < count; i++)
			{
				Rewired.PidVid pidVid3 = ignoredDevices[i];
				if ((int)pidVid3.vendorId == (int)vendorId)
				{
					Rewired.PidVid pidVid4 = ignoredDevices[i];
					if ((int)pidVid4.productId == (int)productId)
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
			string[] array = value.Split(',');
			int i = 0;
			for (int num = array.Length; i < num; i++)
			{
				string text = array[i];
				text = System.Text.RegularExpressions.Regex.Replace(text, "0x", "");
				text = System.Text.RegularExpressions.Regex.Replace(text, "[^a-fA-F0-9]", "");
				if (!string.IsNullOrEmpty(text) && text.Length == 8)
				{
					try
					{
						Rewired.PidVid item = new Rewired.PidVid(System.UInt16.Parse(text.Substring(4, 4), System.Globalization.NumberStyles.AllowHexSpecifier), System.UInt16.Parse(text.Substring(0, 4), System.Globalization.NumberStyles.AllowHexSpecifier));
						list.Add(item);
					}
					catch (System.Exception)
					{
					}
				}
			}
		}
	}

	[System.Diagnostics.ConditionalAttribute("DEBUG_THIS")]
	private static void Log(object message)
	{
		Rewired.Logger.Log(message, true);
	}
}
