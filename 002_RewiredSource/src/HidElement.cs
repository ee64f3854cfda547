/*
 * Builds a tree of HID element descriptions from nested property dictionaries, one node per
 * dictionary, with children built recursively from its "Elements" list. The constructor reads
 * usage and report size. For axis usages and multi-bit button usages it then resolves a usable
 * min/max range, falling back to one derived from report size when the declared range is too
 * narrow. Callers read values and range through the properties, map negative raw values into the
 * unsigned range with ApplySignAdjust, dump the tree with Describe or ToString, and sort with
 * CompareByUsage.
 */
using System;
using System.Collections.Generic;

internal sealed class HidElement {
    public const string ElementRefPtrKey = "ElementRefPtr";

    private Dictionary<string, object> __properties;
    private HidUsage _usage;
    private List<HidElement> _children;
    private IntPtr _hidElementRef;
    /// <summary>
    /// Set only for axis usages whose range was resolved; it never coexists with
    /// _isMultiBitButtonValue, because the constructor returns before setting it for multi-bit
    /// buttons.
    /// </summary>
    private readonly bool _isRangeResolvedValue;
    private readonly bool _isMultiBitButtonValue;
    /// <summary>
    /// Resolved range; once either flag above is set, MinValue and MaxValue return these instead of
    /// the dictionary's Min and Max.
    /// </summary>
    private long _minValue;
    private long _maxValue;
    /// <summary>
    /// True only when ResolveRange had to synthesize a range from report size.
    /// </summary>
    private bool _applySignAdjust;
    /// <summary>
    /// 2 to the power of report size for sizes 1 to 31, e.g. 256 for 8 bits; stays 0 otherwise,
    /// which makes ApplySignAdjust a no-op.
    /// </summary>
    private int _unsignedMax;
    private uint _reportSize;

    public string UsageLabel { get { return _usage.FullDescription; } }
    public uint Cookie {
        get {
            // A missing cookie reads as 0.
            if (!__properties.ContainsKey("ElementCookie")) return 0;
            return (uint)__properties["ElementCookie"];
        }
    }
    public HidUsage Usage { get { return _usage; } }
    public List<HidElement> Children { get { return _children; } }

    public string Name { get { return (string)__properties["Name"]; } }

    public bool HasNullState { get { return (bool)__properties["HasNullState"]; } }
    public bool HasPreferredState { get { return (bool)__properties["HasPreferredState"]; } }
    public bool IsArray { get { return (bool)__properties["IsArray"]; } }
    public bool IsRelative { get { return (bool)__properties["IsRelative"]; } }
    public bool IsWrapping { get { return (bool)__properties["IsWrapping"]; } }
    public long MaxValue { get { return (_isRangeResolvedValue || _isMultiBitButtonValue) ? _maxValue : (long)__properties["Max"]; } }
    public long MinValue { get { return (_isRangeResolvedValue || _isMultiBitButtonValue) ? _minValue : (long)__properties["Min"]; } }
    public UInt32 ReportSize { get { return (uint)__properties["ReportSize"]; } }
    public IntPtr ElementRef { get { return _hidElementRef; } }
    public bool IsRangeResolvedValue { get { return _isRangeResolvedValue; } }
    public bool IsMultiBitButtonValue { get { return _isMultiBitButtonValue; } }

    public Dictionary<string, object> Properties { get { return __properties; } }

    public HidElement(Dictionary<string, object> properties) {
        __properties = properties;
        uint usagePage = Rewired.Utils.CollectionTools.GetDictionaryValueSafe<uint>(__properties, "UsagePage");
        uint usage = Rewired.Utils.CollectionTools.GetDictionaryValueSafe<uint>(__properties, "Usage");
        _usage = new HidUsage((ushort)usagePage, (ushort)usage);
        if (properties.ContainsKey(ElementRefPtrKey)) {
            _hidElementRef = (IntPtr)properties[ElementRefPtrKey];
        }
        if (__properties.ContainsKey("Elements")) {
            _children = CreateChildren((List<object>)__properties["Elements"]);
        } else {
            _children = new List<HidElement>();
        }
        // Must be set before ShouldResolveRange, since IsMultiBitButton tests _reportSize.
        _reportSize = ReportSize;
        if (_reportSize > 0 && _reportSize < 32) _unsignedMax = 1 << (int)_reportSize;
        // Elements that are neither axes nor multi-bit buttons keep the dictionary's Min and Max
        // and leave both flags false.
        if (!ShouldResolveRange((ushort)usagePage, (ushort)usage, out _isMultiBitButtonValue)) return;
        ResolveRange();
        if (_isMultiBitButtonValue) return;
        _isRangeResolvedValue = true;
    }

    public static List<HidElement> CreateChildren(List<object> elements) {
        List<HidElement> children = new List<HidElement>();
        for (int i = 0; i < elements.Count; i++) {
            Dictionary<string, object> childProperties = (Dictionary<string, object>)elements[i];
            children.Add(new HidElement(childProperties));
        }
        return children;
    }

    public string ResolveName(string name) {
        return name;
    }

    /// <summary>
    /// With report size 8 and a synthesized range, -1 becomes -1 + 256 = 255; non-negative values,
    /// and elements whose declared range was kept, pass through unchanged.
    /// </summary>
    public int ApplySignAdjust(int val) {
        if (_applySignAdjust && val < 0) val += _unsignedMax;
        return val;
    }

    public string Describe(string title, string indent) {
        string result = title + ":\n"
            + indent + "DDHidElement:\n"
            + indent + "usagePage = " + Usage.UsagePage + "\n"
            + indent + "usage = " + Usage.Name + "\n"
            + indent + "cookie = " + Cookie + "\n"
            + indent + "name = " + Name + "\n"
            + indent + "hasNullState = " + HasNullState + "\n"
            + indent + "hasPreferredState = " + HasPreferredState + "\n"
            + indent + "isArray = " + IsArray + "\n"
            + indent + "isRelative = " + IsRelative + "\n"
            + indent + "isWrapping = " + IsWrapping + "\n"
            + indent + "maxValue = " + MaxValue + "\n"
            + indent + "minValue = " + MinValue + "\n"
            + indent + "elementRef = " + ElementRef + "\n"
            + indent + "bitSize = " + ReportSize + "\n"
            + indent + "unsignedMax = " + _unsignedMax + "\n";
        int index = 0;
        foreach (HidElement child in _children) {
            // Each level adds four spaces of indent and labels the child with its position.
            result += child.Describe(indent + "Child element [" + index + "]", indent + "    ");
            index++;
        }
        return result;
    }

    public override string ToString() {
        string result = "DDHidElement:\nusagePage = " + Usage.UsagePage
            + "\nusage = " + Usage.Name
            + "\ncookie = " + Cookie
            + "\nname = " + Name
            + "\nhasNullState = " + HasNullState
            + "\nhasPreferredState = " + HasPreferredState
            + "\nisArray = " + IsArray
            + "\nisRelative = " + IsRelative
            + "\nisWrapping = " + IsWrapping
            + "\nmaxValue = " + MaxValue
            + "\nminValue = " + MinValue
            + "\nelementRef = " + ElementRef
            + "\nbitSize = " + ReportSize
            + "\nunsignedMax = " + _unsignedMax
            + "\n";
        // Children are appended flat, each after a blank line, with no indent.
        foreach (HidElement child in _children) {
            result += "\n";
            result += child.ToString();
        }
        return result;
    }

    private bool ShouldResolveRange(ushort usagePage, ushort usage, out bool isMultiBitButton) {
        isMultiBitButton = false;
        // The axis check comes first, so an axis leaves isMultiBitButton false whatever its report
        // size.
        if (HidUsageRouter.IsAxisUsage(usagePage, usage)) return true;
        return IsMultiBitButton(usagePage, usage, out isMultiBitButton);
    }

    private bool IsMultiBitButton(ushort usagePage, ushort usage, out bool isMultiBitButton) {
        isMultiBitButton = false;
        // A one-bit or unsized element is treated as an ordinary button, not a multi-bit one.
        if (_reportSize <= 1) return false;
        isMultiBitButton = HidUsageRouter.IsButtonUsage(Usage.UsagePage, Usage.Usage);
        return isMultiBitButton;
    }

    private void ResolveRange() {
        // For an axis both flags are still false here, so MinValue and MaxValue read the
        // dictionary. For a multi-bit button the flag is already set, so both read 0 and the range
        // always comes from report size. A declared range spanning at least 2, such as 0 to 1023,
        // is kept.
        if (MinValue <= MaxValue && MaxValue - MinValue >= 2) {
            _minValue = MinValue;
            _maxValue = MaxValue;
            return;
        }
        // E.g. report size 10 gives 0 to 1023; a size of 1, or of 32 and above, falls back to 0 to
        // 65535.
        if (ReportSize > 1 && ReportSize < 32) {
            int range = 1 << (int)ReportSize;
            _minValue = 0;
            _maxValue = range - 1;
        } else {
            _minValue = 0;
            _maxValue = 65535;
        }
        _applySignAdjust = true;
    }

    /// <summary>
    /// Orders by usage page, then by usage within a page, in the form List.Sort accepts as a
    /// Comparison.
    /// </summary>
    public static int CompareByUsage(HidElement a, HidElement b) {
        uint usagePageA = a.Usage.UsagePage;
        uint usageA = a.Usage.Usage;
        uint usagePageB = b.Usage.UsagePage;
        uint usageB = b.Usage.Usage;
        if (usagePageA < usagePageB) return -1;
        if (usagePageA > usagePageB) return 1;
        if (usageA < usageB) return -1;
        if (usageA > usageB) return 1;
        return 0;
    }
}
