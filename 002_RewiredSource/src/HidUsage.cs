/*
 * Turns a HID usage page and usage id pair into readable text. HidUsage holds the pair and gets
 * its name from one shared HidUsageTable. That table is built on first access from a fixed table
 * that covers only the Generic Desktop page. Lookups fall back to numeric text when the page or id
 * is not listed.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Holds a usage page and usage id pair that is set once in the constructor, and Matches compares
/// both values.
/// </summary>
internal sealed class HidUsage
{
	private ushort m_UsagePage;
	private ushort m_UsageId;

	#region Public Methods

	public static HidUsage Create(ushort usagePage, ushort usageId) {
		return new HidUsage(usagePage, usageId);
	}

	public HidUsage(ushort usagePage, ushort usageId)
	{
		m_UsagePage = usagePage;
		m_UsageId = usageId;
	}

	#endregion

	#region Public Members

	public ushort UsagePage { get { return m_UsagePage; } }

	public ushort Usage { get { return m_UsageId; } }

	public string Name {
		get {
			// The shared table is built on the first Name read and reused afterwards.
			HidUsageTable lookup = HidUsageTable.Instance;
			return lookup.GetUsageName(m_UsagePage, m_UsageId);
		}
	}

	//This is the combo of the name and the ids
	public string FullDescription { // ex: Joystick (0x1 : 0x4)
		get {
			// For example, page 0x1 with id 0x4 gives "Joystick (0x1 : 0x4)", with ids printed as
			// uppercase hex without leading zeros.
			return string.Format("{0} (0x{1:X} : 0x{2:X})", Name, m_UsagePage, m_UsageId);
		}
	}

	public string PageDescription { get { return string.Format("HID Usage: {0}", Name); } }

	public bool Matches(ushort usagePage, ushort usageId) {
		return m_UsagePage == usagePage && m_UsageId == usageId;
	}

	#endregion
}

internal sealed class HidUsageTable
{
	/// <summary>
	/// Null until Instance is first read.
	/// </summary>
	private static HidUsageTable s_Instance;

	public static HidUsageTable Instance {
		get {
			if (s_Instance == null) {
				UsagePageEntry[] lookupTable = GenerateLookupTables();
				s_Instance = new HidUsageTable(lookupTable);
			}
			return s_Instance;
		}
	}
	
	private UsagePageEntry[] m_LookupTable;

	public HidUsageTable(UsagePageEntry[] lookupTables)
	{
		m_LookupTable = lookupTables;
	}

	public string GetUsageName(uint usagePage, uint usageIds)
	{
		// Scans the pages in order, and the first entry with a matching page decides the result.
		for (int i = 0; i < m_LookupTable.Length; i++) {
			if (usagePage != m_LookupTable[i].UsagePage)
				continue;

			string id;
			// A known page with an unlisted id returns the id in decimal, so page 0x01 with id
			// 0x50 gives "80".
			if(!m_LookupTable[i].UsageNames.TryGetValue(usageIds, out id))
				return usageIds.ToString();

			return m_LookupTable[i].UsageNames[usageIds];
		}

		// Reached only when no page matches, and the id is shown in lowercase hex, so page 2 with
		// id 0x3A gives "Unknown usage: 0x3a".
		return "Unknown usage: 0x" + usageIds.ToString("x");
	}

	private static UsagePageEntry[] GenerateLookupTables()
	{
		// Holds one entry, so adding a page means growing this array and filling the new slot.
		UsagePageEntry[] t = new UsagePageEntry[1];

		{
			UsagePageEntry page = new UsagePageEntry();
			page.UsagePage = 0x01;
			page.PageName = "Generic Desktop";

			page.UsageNames = new Dictionary<uint, string> {
				{0x00, "Undefined"},
				{0x01, "Pointer"},
				{0x02, "Mouse"},
				{0x03, "Reserved"},
				{0x04, "Joystick"},
				{0x05, "Game Pad"},
				{0x06, "Keyboard"},
				{0x07, "Keypad"},
				{0x08, "Multi-axis Controller"},
				{0x30, "X"},
				{0x31, "Y"},
				{0x32, "Z"},
				{0x33, "Rx"},
				{0x34, "Ry"},
				{0x35, "Rz"},
				{0x36, "Slider"},
				{0x37, "Dial"},
				{0x38, "Wheel"},
				{0x39, "Hat Switch"},
				{0x3A, "Counted Buffer"},
				{0x3B, "Byte Count"},
				{0x3C, "Motion Wakeup"},
				{0x40, "Vx"},
				{0x41, "Vy"},
				{0x42, "Vz"},
				{0x43, "Vbrx"},
				{0x44, "Vbry"},
				{0x45, "Vbrz"},
				{0x46, "Vno"},
				{0x80, "System Control"},
				{0x81, "System Power Down"},
				{0x82, "System Sleep"},
				{0x83, "System Wake Up"},
				{0x84, "System Context Menu"},
				{0x85, "System Main Menu"},
				{0x86, "System App Menu"},
				{0x87, "System Menu Help"},
				{0x88, "System Menu Exit"},
				{0x89, "System Menu Select"},
				{0x8A, "System Menu Right"},
				{0x8B, "System Menu Left"},
				{0x8C, "System Menu Up"},
				{0x8D, "System Menu Down"},
				{0x90, "D-pad Up"},
				{0x91, "D-pad Down"},
				{0x92, "D-pad Right"},
				{0x93, "D-pad Left"}
			};

			t[0] = page;
		}
		return t;
	}
}

internal class UsagePageEntry
{
	public uint UsagePage;
	public string PageName;
	public Dictionary<uint, string> UsageNames;
}
