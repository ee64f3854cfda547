/*
 * Sorts a numeric (usage page, usage) pair from a device description into axis, button or
 * hat-switch categories. IsAxisUsage and IsButtonUsage switch on the page and hand the usage to a
 * predicate in one of the nested static classes, each of which tests it against fixed numeric
 * ranges. No state is kept, so the methods can be called in any order. For any single pair, at
 * most one of IsAxisUsage, IsButtonUsage and IsHatSwitchUsage returns true, because the range sets
 * checked on each page do not overlap.
 */
using Rewired;

internal class HidUsageRouter
{
	/// <summary>
	/// Page numbers that the methods below switch on; they must stay const because they are used as
	/// case labels.
	/// </summary>
	public const ushort GenericDesktopPage = 1;
	public const ushort SimulationControlsPage = 2;
	public const ushort GameControlsPage = 5;
	public const ushort ButtonPage = 9;
	public const ushort ConsumerPage = 12;

	/// <summary>
	/// Returns true only for the pages 1, 2, 5 and 12, and then only if the page's predicate
	/// accepts the usage; for example (1, 48) is true and (1, 57) is false.
	/// </summary>
	public static bool IsAxisUsage(ushort usagePage, ushort usage)
	{
		switch (usagePage)
		{
		case GenericDesktopPage:
			// The global:: prefix makes this bind to the nested class declared below, not to any
			// same-named type that the Rewired using directive could bring into scope.
			return global::HidUsageRouter.GenericDesktop.IsAxis(usage);
		case SimulationControlsPage:
			return global::HidUsageRouter.KeypadUsagePage.IsKeypadPrimaryUsage(usage);
		case GameControlsPage:
			return global::HidUsageRouter.DigitizerUsagePage.IsDigitizerFingerUsage(usage);
		case ConsumerPage:
			// IsKeyboardAxisUsage returns false for every input, so page 12 never produces an
			// axis.
			return global::HidUsageRouter.KeyboardUsagePage.IsKeyboardAxisUsage(usage);
		}
		// Every other page, including ButtonPage 9, lands here, so no usage on those pages is ever
		// an axis.
		return false;
	}

	/// <summary>
	/// Page 1 breaks out of the switch to the GenericDesktop check at the end; page 2 returns at
	/// once; the remaining pages are sorted by the if chain in the default branch.
	/// </summary>
	public static bool IsButtonUsage(ushort usagePage, ushort usage)
	{
		switch (usagePage)
		{
		case GenericDesktopPage:
			// Falls through to the final return, which accepts only Start, Select and the four
			// Dpad usages.
			break;
		case SimulationControlsPage:
			return global::HidUsageRouter.KeypadUsagePage.IsKeypadSecondaryUsage(usage);
		default:
			// Example: (5, 42) goes to the pen check and is true; (12, 187) reaches the keyboard
			// check and is true; (7, anything) returns false.
			if (usagePage != GameControlsPage)
			{
				if (usagePage != ButtonPage)
				{
					if (usagePage != ConsumerPage)
					{
						return false;
					}
					return global::HidUsageRouter.KeyboardUsagePage.IsKeyboardButtonUsage(usage);
				}
				else
				{
					// Every usage on page 9, including 0, counts as a button without any range
					// check.
					return true;
				}
			}
			else
			{
				return global::HidUsageRouter.DigitizerUsagePage.IsDigitizerPenUsage(usage);
			}
		}
		return global::HidUsageRouter.GenericDesktop.IsButton(usage);
	}

	/// <summary>
	/// Looks only at the page number and accepts exactly 1, 2 and 5; the usage is never consulted.
	/// </summary>
	public static bool IsPrimaryPage(ushort usagePage)
	{
		return usagePage == GenericDesktopPage || usagePage == SimulationControlsPage || usagePage == GameControlsPage;
	}

	/// <summary>
	/// Accepts 9, 12, 2 and 5, so pages 2 and 5 satisfy both this and IsPrimaryPage, while page 1
	/// satisfies neither this method nor IsButtonPage's list. Unlike IsButtonUsage, it does not
	/// look at the usage.
	/// </summary>
	public static bool IsButtonPage(ushort usagePage)
	{
		switch (usagePage)
		{
		case ButtonPage:
		case ConsumerPage:
			return true;
		default:
			if (usagePage == SimulationControlsPage || usagePage == GameControlsPage)
			{
				return true;
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// Only usage 57 on page 1 qualifies, which GenericDesktopUsage lists as HatSwitch. IsAxis
	/// stops at 56 and IsButton does not include 57, so a hat switch is never also reported as an
	/// axis or a button.
	/// </summary>
	public static bool IsHatSwitchUsage(ushort usagePage, ushort usage)
	{
		if (usagePage != GenericDesktopPage)
		{
			return false;
		}
		return usage == 57;
	}

	[CustomObfuscation(rename = false)]
	[CustomClassObfuscation(renamePrivateMembers = true, renamePubIntMembers = false)]
	public static class GenericDesktop
	{
		/// <summary>
		/// Matches the GenericDesktopUsage values Joystick (4), GamePad (5) and MultiAxisController
		/// (8). None of the routing methods above call it.
		/// </summary>
		public static bool IsJoystick(ushort usage)
		{
			switch (usage)
			{
			case 4:
			case 5:
			case 8:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Covers X through Wheel (48–56) and Vx through Vno (64–70); 57 to 63 fall between the two
		/// ranges and are excluded.
		/// </summary>
		public static bool IsAxis(ushort usage)
		{
			return (usage >= 48 && usage <= 56) || (usage >= 64 && usage <= 70);
		}

		/// <summary>
		/// Covers Start (61), Select (62) and DpadUp through DpadLeft (144–147); values such as 60
		/// or 148 return false.
		/// </summary>
		public static bool IsButton(ushort usage)
		{
			return usage == 61 || usage == 62 || (usage >= 144 && usage <= 147);
		}

		/// <summary>
		/// Names for page-1 usage numbers; the numeric ranges in the predicates above line up with
		/// these members, so renumbering a member without updating the predicates would break
		/// classification.
		/// </summary>
		public enum GenericDesktopUsage : ushort
		{
			Undefined = 0,
			Pointer = 1,
			Mouse = 2,
			Reserved = 3,
			Joystick = 4,
			GamePad = 5,
			KeyboardDevice = 6,
			Keypad = 7,
			MultiAxisController = 8,
			TabletPCSystemControls = 9,
			X = 48,
			Y = 49,
			Z = 50,
			Rx = 51,
			Ry = 52,
			Rz = 53,
			Slider = 54,
			Dial = 55,
			Wheel = 56,
			HatSwitch = 57,
			CountedBuffer = 58,
			ByteCount = 59,
			MotionWakeup = 60,
			Start = 61,
			Select = 62,
			Vx = 64,
			Vy = 65,
			Vz = 66,
			Vbrx = 67,
			Vbry = 68,
			Vbrz = 69,
			Vno = 70,
			SystemControl = 128,
			SystemPowerDown = 129,
			SystemSleep = 130,
			SystemWakeUp = 131,
			SystemContextMenu = 132,
			SystemMainMenu = 133,
			SystemAppMenu = 134,
			SystemMenuHelp = 135,
			SystemMenuExit = 136,
			SystemMenuSelect = 137,
			SystemMenuRight = 138,
			SystemMenuLeft = 139,
			SystemMenuUp = 140,
			SystemMenuDown = 141,
			SystemColdRestart = 142,
			SystemWarmRestart = 143,
			DpadUp = 144,
			DpadDown = 145,
			DpadRight = 146,
			DpadLeft = 147,
			SystemDock = 160,
			SystemUndock = 161,
			SystemSetup = 162,
			SystemBreak = 163,
			SystemDebugBreak = 164,
			SystemDiscovery = 165,
			SystemDebugMenu = 166,
			SystemFunctionMenu = 167,
			SystemFunctionKey = 168,
			SystemDisplayInvert = 176,
			SystemDisplayInternal = 177,
			SystemDisplayExternal = 178,
			SystemDisplayBoth = 179,
			SystemDisplayDual = 180,
			SystemDisplayToggleIntExt = 181,
			SystemDisplaySwapPrimarySecondary = 182,
			SystemDisplayToggleLcdAutoscale = 183
		}
	}

	public static class KeypadUsagePage
	{
		/// <summary>
		/// Together with IsKeypadSecondaryUsage, this splits 176–208 so that each value belongs to
		/// exactly one set, e.g. 178 here and 179 there. Values outside 176–208 are in neither set,
		/// so on page 2 they are neither axis nor button.
		/// </summary>
		public static bool IsKeypadPrimaryUsage(ushort usage)
		{
			return (usage >= 176 && usage <= 178)
				|| usage == 181
				|| usage == 182
				|| (usage >= 184 && usage <= 187)
				|| usage == 191
				|| (usage >= 195 && usage <= 208);
		}

		/// <summary>
		/// Accepts 179, 180, 183, 188–190 and 192–194; these fill exactly the gaps left by
		/// IsKeypadPrimaryUsage inside 176–208.
		/// </summary>
		public static bool IsKeypadSecondaryUsage(ushort usage)
		{
			return usage == 179
				|| usage == 180
				|| usage == 183
				|| (usage >= 188 && usage <= 190)
				|| (usage >= 192 && usage <= 194);
		}

		public enum KeypadUsage : ushort
		{
			Keypad00 = 176,
			Keypad000 = 177,
			DecimalSeparator = 178,
			ThousandsSeparator = 179,
			CurrencyUnit = 180,
			CurrencySubunit = 181,
			KeypadOpenParenthesis = 182,
			KeypadCloseParenthesis = 183,
			KeypadOpenBrace = 184,
			KeypadCloseBrace = 185,
			KeypadTab = 186,
			KeypadBackspace = 187,
			KeypadA = 188,
			KeypadB = 189,
			KeypadC = 190,
			KeypadD = 191,
			KeypadE = 192,
			KeypadF = 193,
			KeypadXor = 194,
			KeypadCaret = 195,
			KeypadPercent = 196,
			KeypadLessThan = 197,
			KeypadGreaterThan = 198,
			KeypadAmpersand = 199,
			KeypadDoubleAmpersand = 200,
			KeypadPipe = 201,
			KeypadDoublePipe = 202,
			KeypadColon = 203,
			KeypadHash = 204,
			KeypadSpace = 205,
			KeypadAt = 206,
			KeypadExclamation = 207,
			KeypadMemoryStore = 208
		}
	}

	public static class KeyboardUsagePage
	{
		/// <summary>
		/// Takes no account of the usage and returns false for every input.
		/// </summary>
		public static bool IsKeyboardAxisUsage(ushort usage)
		{
			return false;
		}

		/// <summary>
		/// A chain of ranges and single values with gaps; for example 186 is false while 185 and
		/// 187 are true, and anything above 572 is false. The result is computed only by
		/// comparisons, with no table lookup.
		/// </summary>
		public static bool IsKeyboardButtonUsage(ushort usage)
		{
			return (usage >= 32 && usage <= 34)
				|| (usage >= 48 && usage <= 53)
				|| (usage >= 64 && usage <= 72)
				|| (usage >= 96 && usage <= 102)
				|| (usage >= 129 && usage <= 133)
				|| (usage >= 135 && usage <= 158)
				|| (usage >= 160 && usage <= 164)
				|| (usage >= 176 && usage <= 185)
				|| usage == 187
				|| usage == 188
				|| usage == 190
				|| (usage >= 192 && usage <= 206)
				|| usage == 226
				|| (usage >= 229 && usage <= 234)
				|| usage == 240
				|| (usage >= 242 && usage <= 245)
				|| usage == 256
				|| usage == 258
				|| usage == 260
				|| (usage >= 262 && usage <= 264)
				|| usage == 323
				|| (usage >= 336 && usage <= 341)
				|| (usage >= 369 && usage <= 372)
				|| (usage >= 385 && usage <= 418)
				|| usage == 420
				|| usage == 421
				|| (usage >= 513 && usage <= 521)
				|| (usage >= 538 && usage <= 572);
		}

		/// <summary>
		/// Having a member here does not make a value a button: 1, 2, 3, 128 and 134 are members
		/// but fail IsKeyboardButtonUsage. Member order has no effect, since every value is set
		/// explicitly.
		/// </summary>
		public enum KeyboardUsage : ushort
		{
			KeyboardUsage1 = 1,
			KeyboardUsage2 = 2,
			KeyboardUsage3 = 3,
			KeyboardUsage32 = 32,
			KeyboardUsage33 = 33,
			KeyboardUsage34 = 34,
			KeyboardUsage48 = 48,
			KeyboardUsage49 = 49,
			KeyboardUsage50 = 50,
			KeyboardUsage51 = 51,
			KeyboardUsage52 = 52,
			KeyboardUsage53 = 53,
			KeyboardUsage54 = 54,
			KeyboardUsage64 = 64,
			KeyboardUsage65 = 65,
			KeyboardUsage66 = 66,
			KeyboardUsage67 = 67,
			KeyboardUsage68 = 68,
			KeyboardUsage69 = 69,
			KeyboardUsage70 = 70,
			KeyboardUsage71 = 71,
			KeyboardUsage72 = 72,
			KeyboardUsage96 = 96,
			KeyboardUsage97 = 97,
			KeyboardUsage98 = 98,
			KeyboardUsage99 = 99,
			KeyboardUsage100 = 100,
			KeyboardUsage101 = 101,
			KeyboardUsage102 = 102,
			KeyboardUsage128 = 128,
			KeyboardUsage129 = 129,
			KeyboardUsage130 = 130,
			KeyboardUsage131 = 131,
			KeyboardUsage132 = 132,
			KeyboardUsage133 = 133,
			KeyboardUsage134 = 134,
			KeyboardUsage135 = 135,
			KeyboardUsage136 = 136,
			KeyboardUsage137 = 137,
			KeyboardUsage138 = 138,
			KeyboardUsage139 = 139,
			KeyboardUsage140 = 140,
			KeyboardUsage141 = 141,
			KeyboardUsage142 = 142,
			KeyboardUsage143 = 143,
			KeyboardUsage144 = 144,
			KeyboardUsage145 = 145,
			KeyboardUsage146 = 146,
			KeyboardUsage147 = 147,
			KeyboardUsage148 = 148,
			KeyboardUsage149 = 149,
			KeyboardUsage150 = 150,
			KeyboardUsage151 = 151,
			KeyboardUsage152 = 152,
			KeyboardUsage153 = 153,
			KeyboardUsage154 = 154,
			KeyboardUsage155 = 155,
			KeyboardUsage156 = 156,
			KeyboardUsage157 = 157,
			KeyboardUsage158 = 158,
			KeyboardUsage160 = 160,
			KeyboardUsage161 = 161,
			KeyboardUsage162 = 162,
			KeyboardUsage163 = 163,
			KeyboardUsage164 = 164,
			KeyboardUsage176 = 176,
			KeyboardUsage177 = 177,
			KeyboardUsage178 = 178,
			KeyboardUsage179 = 179,
			KeyboardUsage180 = 180,
			KeyboardUsage181 = 181,
			KeyboardUsage182 = 182,
			KeyboardUsage183 = 183,
			KeyboardUsage184 = 184,
			KeyboardUsage185 = 185,
			KeyboardUsage186 = 186,
			KeyboardUsage187 = 187,
			KeyboardUsage188 = 188,
			KeyboardUsage189 = 189,
			KeyboardUsage190 = 190,
			KeyboardUsage191 = 191,
			KeyboardUsage192 = 192,
			KeyboardUsage193 = 193,
			KeyboardUsage194 = 194,
			KeyboardUsage195 = 195,
			KeyboardUsage196 = 196,
			KeyboardUsage197 = 197,
			KeyboardUsage198 = 198,
			KeyboardUsage199 = 199,
			KeyboardUsage200 = 200,
			KeyboardUsage201 = 201,
			KeyboardUsage202 = 202,
			KeyboardUsage203 = 203,
			KeyboardUsage204 = 204,
			KeyboardUsage205 = 205,
			KeyboardUsage206 = 206,
			KeyboardUsage224 = 224,
			KeyboardUsage225 = 225,
			KeyboardUsage226 = 226,
			KeyboardUsage227 = 227,
			KeyboardUsage228 = 228,
			KeyboardUsage229 = 229,
			KeyboardUsage230 = 230,
			KeyboardUsage231 = 231,
			KeyboardUsage232 = 232,
			KeyboardUsage233 = 233,
			KeyboardUsage234 = 234,
			KeyboardUsage240 = 240,
			KeyboardUsage241 = 241,
			KeyboardUsage242 = 242,
			KeyboardUsage243 = 243,
			KeyboardUsage244 = 244,
			KeyboardUsage245 = 245,
			KeyboardUsage256 = 256,
			KeyboardUsage257 = 257,
			KeyboardUsage258 = 258,
			KeyboardUsage259 = 259,
			KeyboardUsage260 = 260,
			KeyboardUsage261 = 261,
			KeyboardUsage262 = 262,
			KeyboardUsage263 = 263,
			KeyboardUsage264 = 264,
			KeyboardUsage336 = 336,
			KeyboardUsage337 = 337,
			KeyboardUsage338 = 338,
			KeyboardUsage339 = 339,
			KeyboardUsage340 = 340,
			KeyboardUsage341 = 341,
			KeyboardUsage352 = 352,
			KeyboardUsage353 = 353,
			KeyboardUsage354 = 354,
			KeyboardUsage355 = 355,
			KeyboardUsage356 = 356,
			KeyboardUsage357 = 357,
			KeyboardUsage358 = 358,
			KeyboardUsage359 = 359,
			KeyboardUsage360 = 360,
			KeyboardUsage361 = 361,
			KeyboardUsage362 = 362,
			KeyboardUsage368 = 368,
			KeyboardUsage369 = 369,
			KeyboardUsage370 = 370,
			KeyboardUsage371 = 371,
			KeyboardUsage372 = 372,
			KeyboardUsage384 = 384,
			KeyboardUsage385 = 385,
			KeyboardUsage386 = 386,
			KeyboardUsage387 = 387,
			KeyboardUsage388 = 388,
			KeyboardUsage389 = 389,
			KeyboardUsage390 = 390,
			KeyboardUsage391 = 391,
			KeyboardUsage392 = 392,
			KeyboardUsage393 = 393,
			KeyboardUsage394 = 394,
			KeyboardUsage395 = 395,
			KeyboardUsage396 = 396,
			KeyboardUsage397 = 397,
			KeyboardUsage398 = 398,
			KeyboardUsage399 = 399,
			KeyboardUsage400 = 400,
			KeyboardUsage401 = 401,
			KeyboardUsage402 = 402,
			KeyboardUsage403 = 403,
			KeyboardUsage404 = 404,
			KeyboardUsage405 = 405,
			KeyboardUsage406 = 406,
			KeyboardUsage407 = 407,
			KeyboardUsage408 = 408,
			KeyboardUsage409 = 409,
			KeyboardUsage410 = 410,
			KeyboardUsage411 = 411,
			KeyboardUsage412 = 412,
			KeyboardUsage413 = 413,
			KeyboardUsage414 = 414,
			KeyboardUsage415 = 415,
			KeyboardUsage416 = 416,
			KeyboardUsage417 = 417,
			KeyboardUsage418 = 418,
			KeyboardUsage323 = 323,
			KeyboardUsage420 = 420,
			KeyboardUsage421 = 421,
			KeyboardUsage512 = 512,
			KeyboardUsage513 = 513,
			KeyboardUsage514 = 514,
			KeyboardUsage515 = 515,
			KeyboardUsage516 = 516,
			KeyboardUsage517 = 517,
			KeyboardUsage518 = 518,
			KeyboardUsage519 = 519,
			KeyboardUsage520 = 520,
			KeyboardUsage521 = 521,
			KeyboardUsage538 = 538,
			KeyboardUsage539 = 539,
			KeyboardUsage540 = 540,
			KeyboardUsage541 = 541,
			KeyboardUsage542 = 542,
			KeyboardUsage543 = 543,
			KeyboardUsage544 = 544,
			KeyboardUsage545 = 545,
			KeyboardUsage546 = 546,
			KeyboardUsage547 = 547,
			KeyboardUsage548 = 548,
			KeyboardUsage549 = 549,
			KeyboardUsage550 = 550,
			KeyboardUsage551 = 551,
			KeyboardUsage552 = 552,
			KeyboardUsage553 = 553,
			KeyboardUsage554 = 554,
			KeyboardUsage555 = 555,
			KeyboardUsage556 = 556,
			KeyboardUsage557 = 557,
			KeyboardUsage558 = 558,
			KeyboardUsage559 = 559,
			KeyboardUsage560 = 560,
			KeyboardUsage561 = 561,
			KeyboardUsage562 = 562,
			KeyboardUsage563 = 563,
			KeyboardUsage564 = 564,
			KeyboardUsage565 = 565,
			KeyboardUsage566 = 566,
			KeyboardUsage567 = 567,
			KeyboardUsage568 = 568,
			KeyboardUsage569 = 569,
			KeyboardUsage570 = 570,
			KeyboardUsage571 = 571,
			KeyboardUsage572 = 572,
			KeyboardUsage65535 = 65535
		}
	}

	public static class DigitizerUsagePage
	{
		/// <summary>
		/// Accepts 33 through 41 inclusive; 32 and 42 return false.
		/// </summary>
		public static bool IsDigitizerFingerUsage(ushort usage)
		{
			switch (usage)
			{
			case 33:
			case 34:
			case 35:
			case 36:
			case 37:
			case 38:
			case 39:
			case 40:
			case 41:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Accepts 42 through 54, which begins right after the finger range ends, so no usage
		/// passes both checks.
		/// </summary>
		public static bool IsDigitizerPenUsage(ushort usage)
		{
			switch (usage)
			{
			case 42:
			case 43:
			case 44:
			case 45:
			case 46:
			case 47:
			case 48:
			case 49:
			case 50:
			case 51:
			case 52:
			case 53:
			case 54:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Members 1–3, 32, 55, 57 and 65535 fall in neither the finger nor the pen set, so on page
		/// 5 they are neither axis nor button.
		/// </summary>
		public enum DigitizerUsage : ushort
		{
			DigitizerUsage1 = 1,
			DigitizerUsage2 = 2,
			DigitizerUsage3 = 3,
			DigitizerUsage32 = 32,
			DigitizerUsage33 = 33,
			DigitizerUsage34 = 34,
			DigitizerUsage35 = 35,
			DigitizerUsage36 = 36,
			DigitizerUsage37 = 37,
			DigitizerUsage38 = 38,
			DigitizerUsage39 = 39,
			DigitizerUsage40 = 40,
			DigitizerUsage41 = 41,
			DigitizerUsage42 = 42,
			DigitizerUsage43 = 43,
			DigitizerUsage44 = 44,
			DigitizerUsage45 = 45,
			DigitizerUsage46 = 46,
			DigitizerUsage47 = 47,
			DigitizerUsage48 = 48,
			DigitizerUsage49 = 49,
			DigitizerUsage50 = 50,
			DigitizerUsage51 = 51,
			DigitizerUsage52 = 52,
			DigitizerUsage53 = 53,
			DigitizerUsage54 = 54,
			DigitizerUsage55 = 55,
			DigitizerUsage57 = 57,
			DigitizerUsageMax = 65535
		}
	}
}
