/*
 * Collects IOKit HID device and element properties into string-keyed dictionaries of boxed values.
 * AddDeviceProperties fills twelve fixed keys through the string and number helpers. Each helper
 * reads one device property, checks its Core Foundation type id, and converts it to a managed
 * string or long. BuildElementList walks an array of element refs and builds one dictionary per
 * HID element. For collection elements it recurses, nesting the children's list under "Elements".
 */
using System;
using System.Collections.Generic;

internal static class HidDeviceInfo
{
    public static void AddDeviceProperties(IntPtr device, Dictionary<string, object> properties)
    {
        if (device == IntPtr.Zero) throw new System.ArgumentNullException();
        if (properties == null) throw new System.ArgumentNullException();

        // Every call passes addDefault true, so a missing or wrongly typed property still gets a
        // key, holding an empty string or 0L. The dictionary must not already contain any of these
        // keys, because Dictionary.Add throws on a duplicate.
        AddStringProperty(device, properties, "Product", HidPropertyKeys.kIOHIDProductKey, true);
        AddStringProperty(device, properties, "Manufacturer", HidPropertyKeys.kIOHIDManufacturerKey, true);
        AddStringProperty(device, properties, "SerialNumber", HidPropertyKeys.kIOHIDSerialNumberKey, true);
        AddStringProperty(device, properties, "Transport", HidPropertyKeys.kIOHIDTransportKey, true);
        AddNumberProperty(device, properties, "VendorID", HidPropertyKeys.kIOHIDVendorIDKey, true);
        AddNumberProperty(device, properties, "ProductID", HidPropertyKeys.kIOHIDProductIDKey, true);
        AddNumberProperty(device, properties, "VersionNumber", HidPropertyKeys.kIOHIDVersionNumberKey, true);
        AddNumberProperty(device, properties, "LocationID", HidPropertyKeys.kIOHIDLocationIDKey, true);
        AddNumberProperty(device, properties, "PrimaryUsagePage", HidPropertyKeys.kIOHIDPrimaryUsagePageKey, true);
        AddNumberProperty(device, properties, "PrimaryUsage", HidPropertyKeys.kIOHIDPrimaryUsageKey, true);
        AddNumberProperty(device, properties, "MaxInputReportSize", HidPropertyKeys.kIOHIDMaxInputReportSizeKey, true);
        AddNumberProperty(device, properties, "MaxOutputReportSize", HidPropertyKeys.kIOHIDMaxOutputReportSizeKey, true);
    }

    /// <summary>
    /// Extracts an array of HID element property data as a list.
    /// </summary>
    public static List<object> BuildElementList(IntPtr[] elements, bool topLevelOnly)
    {
        // A null array returns null, not an empty list, and the recursive call below checks for
        // that.
        if (elements == null) return null;

        int index;

        List<object> list = new List<object>();

        for (index = 0; index < elements.Length; index++)
        {
            IntPtr element = elements[index];
            if (element == IntPtr.Zero) continue;

            NativeHandleValue typeId = CoreFoundationNative.CFGetTypeID(element);

            // Entries whose Core Foundation type is not an HID element are skipped, so a mixed
            // array yields dictionaries for elements only.
            if (typeId != HidNativeApi.IOHIDElementGetTypeID())
            {
                continue;
            }

            // This is only consulted when topLevelOnly is true; the recursive pass keeps every
            // child whether or not it has a parent.
            bool hasParent = (HidNativeApi.IOHIDElementGetParent(element) != IntPtr.Zero);

            if (topLevelOnly && hasParent)
            {
                // Only need top-level elements, child elements will be iterated through explicitly
                continue;
            }

            uint usagePage = HidNativeApi.IOHIDElementGetUsagePage(element);
            uint usage = HidNativeApi.IOHIDElementGetUsage(element);

            Dictionary<string, object> elementInfo = new Dictionary<string, object>();

            elementInfo.Add("UsagePage", usagePage);
            elementInfo.Add("Usage", usage);
            // The cookie's underlying Value is stored, not the wrapper type.
            elementInfo.Add("ElementCookie", HidNativeApi.IOHIDElementGetCookie(element).Value);
            // The native element ref itself is stored, so callers can reach the element from the
            // dictionary.
            elementInfo.Add("ElementRefPtr", element);
            elementInfo.Add("Name", CoreFoundationBridge.GetStringIfString(HidNativeApi.IOHIDElementGetName(element)));
            elementInfo.Add("HasNullState", HidNativeApi.IOHIDElementHasNullState(element));
            elementInfo.Add("HasPreferredState", HidNativeApi.IOHIDElementHasPreferredState(element));
            elementInfo.Add("IsArray", HidNativeApi.IOHIDElementIsArray(element));
            elementInfo.Add("IsRelative", HidNativeApi.IOHIDElementIsRelative(element));
            elementInfo.Add("IsWrapping", HidNativeApi.IOHIDElementIsWrapping(element));
            elementInfo.Add("ReportSize", HidNativeApi.IOHIDElementGetReportSize(element));
            // The logical range is stored as long values through LongValue.
            elementInfo.Add("Max", HidNativeApi.IOHIDElementGetLogicalMax(element).LongValue);
            elementInfo.Add("Min", HidNativeApi.IOHIDElementGetLogicalMin(element).LongValue);

            // Only collection elements get an "Elements" key; other elements have no such entry.
            if (HidNativeApi.IOHIDElementGetType(element) == HidPropertyKeys.IOHIDElementType.kIOHIDElementTypeCollection)
            {
                IntPtr[] children = CoreFoundationBridge.ToIntPtrArray(HidNativeApi.IOHIDElementGetChildren(element));

                if (children != null)
                {
                    // This passes false because every child of a collection has that collection as
                    // its parent, and with true all of them would be dropped.
                    List<object> childElements = BuildElementList(children, false);
                    if (childElements != null)
                    {
                        elementInfo.Add("Elements", childElements);
                    }
                }
            }

            list.Add(elementInfo);
        }

        return list;
    }

    /// <summary>
    /// Helper function for grabbing the string data from a IOHIDDevice.
    /// </summary>
    public static void AddStringProperty(IntPtr device, Dictionary<string, object> properties, string key, CFString propertyKey, bool addDefault = false)
    {
        if (device == IntPtr.Zero) throw new System.ArgumentNullException();
        if (properties == null) throw new System.ArgumentNullException();

        // An empty key is rejected with the same ArgumentNullException as a null one.
        if (key == null || key == string.Empty) throw new System.ArgumentNullException();
        if (propertyKey == null || (IntPtr)propertyKey == IntPtr.Zero) throw new System.ArgumentNullException();

        IntPtr property = HidNativeApi.IOHIDDeviceGetProperty(device, (IntPtr)propertyKey);
        if (property != IntPtr.Zero)
        {
            // A property that exists but is not a CFString is treated as missing and falls through
            // to the default branch.
            if (CoreFoundationNative.CFGetTypeID(property) == CFString.CFStringGetTypeID())
            {
                properties.Add(key, CFString.GetStringFromCFString(property));
                return;
            }
        }

        // When addDefault is false, a missing property leaves the key absent instead of adding a
        // placeholder.
        if (addDefault)
        {
            properties.Add(key, string.Empty);
        }
    }

    /// <summary>
    /// Helper function for grabbing the integer long value of a given property from a
    /// IOHIDDevice.
    /// </summary>
    public static void AddNumberProperty(IntPtr device, Dictionary<string, object> properties, string key, CFString propertyKey, bool addDefault = false)
    {
        if (device == IntPtr.Zero) throw new System.ArgumentNullException();
        if (properties == null) throw new System.ArgumentNullException();

        if (key == null || key == string.Empty) throw new System.ArgumentNullException();
        if (propertyKey == null || (IntPtr)propertyKey == IntPtr.Zero) throw new System.ArgumentNullException();

        long byteSize;
        long value;

        IntPtr property = HidNativeApi.IOHIDDeviceGetProperty(device, (IntPtr)propertyKey);
        if (property != IntPtr.Zero)
        {
            if (CoreFoundationNative.CFGetTypeID(property) == CoreFoundationNative.CFNumberGetTypeID())
            {
                // The byte size picks the getter. A 4-byte number is read as an int and widened to
                // long, and an 8-byte number is read directly as a long.
                byteSize = CoreFoundationNative.CFNumberGetByteSize(property);

                if (byteSize == 4)
                {
                    value = CoreFoundationNative.CFNumberGetIntValue(property);
                }
                else if (byteSize == 8)
                {
                    value = CoreFoundationNative.CFNumberGetLongValue(property);
                }
                else
                {
                    // Any other size throws. Inside AddDeviceProperties this stops the run midway,
                    // and the keys already added stay in the dictionary.
                    throw new System.Exception("Unexpected number of bytes in CFNumber: " + byteSize);
                }
                // The value is always boxed as long, whatever its native size, so readers must
                // unbox it as long.
                properties.Add(key, value);
                return;
            }
        }

        if (addDefault)
        {
            // The default is cast to long so it boxes as the same type a real value would.
            properties.Add(key, (long)0);
        }
    }
}
