/*
 * Sorts HID elements into a single X axis slot, a single Y axis slot, a list of other axes and a
 * list of POV hat elements, then exposes them for lookup, counting, enumeration and a text dump.
 * TryClassifyElement is the only way elements get in, so the four stores only ever hold what it
 * accepted. GetAllElements and BuildDescription both walk the stores in the same order: X, Y,
 * other axes, then POVs. Dispose drops the lists, so it must be the last call on an instance.
 */
using Rewired;
using System;
using System.Collections.Generic;

internal sealed class ElementCollection {

    /// <summary>
    /// Page 1 is the HID Generic Desktop usage page, and 0x30 and 0x31 are its X and Y usages in
    /// the HID usage tables.
    /// </summary>
    private const ushort GenericDesktopUsagePage = 1;
    private const ushort UsageX = 0x30;
    private const ushort UsageY = 0x31;

    #region Private Members
    /// <summary>
    /// X axis element
    /// </summary>
    private HidElement xAxisElement;
    /// <summary>
    /// Y axis element
    /// </summary>
    private HidElement yAxisElement;
    /// <summary>
    /// Other axis elements
    /// </summary>
    private List<HidElement> otherAxisElements;
    /// <summary>
    /// POV elements
    /// </summary>
    private List<HidElement> povElements;
    #endregion

    #region Constructors

    /// <summary>
    /// The lists start empty rather than null, so the counts read zero and HasElements is false
    /// until an element is classified.
    /// </summary>
    public ElementCollection() {
        xAxisElement = null;
        yAxisElement = null;
        otherAxisElements = new List<HidElement>();
        povElements = new List<HidElement>();
    }
    #endregion

    #region Class Finalizer
    /// <summary>
    /// Runs Dispose, which only clears managed references; nothing native is released here.
    /// </summary>
    ~ElementCollection() {
        Dispose();
    }
    #endregion

    #region IDisposable
    /// <summary>
    /// Only nulls the references. After this, members that read the lists have nothing to read, so
    /// no other member should be called.
    /// </summary>
    public void Dispose() {
        xAxisElement = null;
        yAxisElement = null;
        otherAxisElements = null;
        povElements = null;
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// Returns true only if the element was stored. For example, a range-valued page 1, usage 0x30
    /// element fills xAxisElement; a second such element finds the slot taken and goes to
    /// otherAxisElements; an element whose page fails IsPrimaryPage returns false without being
    /// stored.
    /// </summary>
    public bool TryClassifyElement(HidElement element) {
        bool addedElement = false;
        HidUsage elementUsage = element.Usage;
        ushort usagePage = elementUsage.UsagePage;
        if(!HidUsageRouter.IsPrimaryPage(usagePage)) {
            return false;
        }
        ushort axisUsageID = elementUsage.Usage;
        // Only range-resolved values are treated as axes; any other element can be accepted only
        // as a hat switch.
        if(element.IsRangeResolvedValue) {
            if(usagePage == GenericDesktopUsagePage) {
                switch(axisUsageID) {
                    case UsageX:
                        if(xAxisElement == null) {
                            xAxisElement = element;
                            addedElement = true;
                        }
                        break;
                    case UsageY:
                        if(yAxisElement == null) {
                            yAxisElement = element;
                            addedElement = true;
                        }
                        break;
                }
            }
            // Catches both non-X/Y axes and any X or Y that arrives after its slot was already
            // filled.
            if(!addedElement) {
                otherAxisElements.Add(element);
                addedElement = true;
            }
        } else if(HidUsageRouter.IsHatSwitchUsage(usagePage, axisUsageID)) { // HID_USAGE_DESKTOP_HAT_SWITCH
            povElements.Add(element);
            addedElement = true;
        }
        return addedElement;
    }

    /// <summary>
    /// Builds a fresh list on each call, so callers can change it without touching the collection.
    /// </summary>
    public List<HidElement> GetAllElements() {
        List<HidElement> list = new List<HidElement>();
        if(xAxisElement != null) list.Add(xAxisElement);
        if(yAxisElement != null) list.Add(yAxisElement);
        for(int i = 0; i < otherAxisElements.Count; i++) {
            list.Add(otherAxisElements[i]);
        }
        for(int i = 0; i < povElements.Count; i++) {
            list.Add(povElements[i]);
        }
        return list;
    }
    #endregion

    #region Public Properties

    public HidElement XAxisElement {
        get {
            return xAxisElement;
        }
    }

    public HidElement YAxisElement {
        get {
            return yAxisElement;
        }
    }

    public int OtherAxisCount {
        get {
            return otherAxisElements.Count;
        }
    }

    /// <summary>
    /// The index is not checked here; an out-of-range value throws from the List indexer.
    /// </summary>
    public HidElement GetOtherAxisElement(int index) {
        return otherAxisElements[index];
    }

    /// <summary>
    /// Counts axes only; POV elements are left out, although GetAllElements includes them.
    /// </summary>
    public int ElementCount {
        get {
            return otherAxisElements.Count + (xAxisElement == null ? 0 : 1) + (yAxisElement == null ? 0 : 1);
        }
    }

    public int PovCount {
        get {
            return povElements.Count;
        }
    }

    public HidElement GetPovElement(int index) {
        return povElements[index];
    }

    /// <summary>
    /// Returns true as soon as any of the four stores holds something.
    /// </summary>
    public bool HasElements { // anyValid
        get {
            if(xAxisElement != null) return true;
            if(yAxisElement != null) return true;
            if(otherAxisElements.Count > 0) return true;
            if(povElements.Count > 0) return true;
            return false;
        }
    }
    #endregion

    /// <summary>
    /// Emits one indented block per element, with each usage value in decimal and hex, for example
    /// "usage = 48 (0x30)".
    /// </summary>
    public string BuildDescription() {
        string s = "";
        if(xAxisElement != null) {
            s += "    X Axis:\n" +
                "        usagePage = " + xAxisElement.Usage.UsagePage + " (0x" + xAxisElement.Usage.UsagePage.ToString("x") + ")\n" +
                "        usage = " + xAxisElement.Usage.Usage + " (0x" + xAxisElement.Usage.Usage.ToString("x") + ")\n";
        }
        if(yAxisElement != null) {
            s += "    Y Axis:\n" +
                "        usagePage = " + yAxisElement.Usage.UsagePage + " (0x" + yAxisElement.Usage.UsagePage.ToString("x") + ")\n" +
                "        usage = " + yAxisElement.Usage.Usage + " (0x" + yAxisElement.Usage.Usage.ToString("x") + ")\n";
        }
        for(int i = 0; i < otherAxisElements.Count; i++) {
            HidElement axis = otherAxisElements[i];
            // Null entries are skipped, but i still advances, so "Other Axis" numbers follow list
            // positions and can have gaps.
            if(axis == null) continue;
            s += "    Other Axis " + i + ":\n" +
                "        usagePage = " + axis.Usage.UsagePage + " (0x" + axis.Usage.UsagePage.ToString("x") + ")\n" +
                "        usage = " + axis.Usage.Usage + " (0x" + axis.Usage.Usage.ToString("x") + ")\n";
        }
        for(int i = 0; i < povElements.Count; i++) {
            HidElement pov = povElements[i];
            if(pov == null) continue;
            s += "    POV " + i + ":\n" +
                "        usagePage = " + pov.Usage.UsagePage + " (0x" + pov.Usage.UsagePage.ToString("x") + ")\n" +
                "        usage = " + pov.Usage.Usage + " (0x" + pov.Usage.Usage.ToString("x") + ")\n";
        }
        return s;
    }
}
