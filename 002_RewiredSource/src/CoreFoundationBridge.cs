/*
 * Reads values out of a Core Foundation dictionary held as a raw pointer and turns them into
 * managed strings, numbers, booleans and pointers. The Add*Entry methods first check with
 * CFDictionaryContainsKey that a Core Foundation key is present. They then call the matching
 * Get*Value method and store its result in a managed Dictionary under a separate, caller-chosen
 * name. The Get*Value methods look up a key and convert the value without checking its Core
 * Foundation type. The *If* methods take a value pointer directly and compare its type ID first,
 * returning a default when it does not match.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static class CoreFoundationBridge {
	/// <summary>
	/// The Core Foundation lookup key is the domain argument, while key is only the name used in
	/// the managed dictionary. If the lookup key is absent, an empty-string placeholder is added
	/// when throwOnItemNotFound is true, and nothing is added when it is false. GetStringValue is
	/// called with true because presence has already been confirmed. Dictionary.Add throws if the
	/// managed name is already there, so each name can be filled once.
	/// </summary>
	public static void AddStringEntry(Dictionary<string, object> dictionary, IntPtr preferences, string key, CFString domain, bool throwOnItemNotFound = false) {
		if(dictionary == null) throw new ArgumentNullException();
		// The CFString is rejected both when the object is null and when its converted pointer is
		// zero.
		if(key == null || key == string.Empty || preferences == IntPtr.Zero || domain == null || (IntPtr)domain == IntPtr.Zero) throw new ArgumentNullException();
		
		// not safe to throw if the dictionary doesn't contain the key ever
		if(!CoreFoundationNative.CFDictionaryContainsKey(preferences, (IntPtr)domain)) {
			if(throwOnItemNotFound) dictionary.Add(key, string.Empty);
			return;
		}
		dictionary.Add(key, GetStringValue(preferences, domain, true));
	}
	
	/// <summary>
	/// Same flow as AddStringEntry, with 0L as the placeholder for an absent key.
	/// </summary>
	public static void AddInt64Entry(Dictionary<string, object> dictionary, IntPtr preferences, string key, CFString domain, bool throwOnItemNotFound = false) {
		if(dictionary == null) throw new ArgumentNullException();
		if(preferences == IntPtr.Zero || domain == null || (IntPtr)domain == IntPtr.Zero || key == null || key == string.Empty) throw new ArgumentNullException();
		
		// not safe to throw if the dictionary doesn't contain the key ever
		if(!CoreFoundationNative.CFDictionaryContainsKey(preferences, (IntPtr)domain)) {
			if(throwOnItemNotFound) dictionary.Add(key, 0L);
			return;
		}
		
		dictionary.Add(key, GetInt64Value(preferences, domain, true));
	}
	
	/// <summary>
	/// Same flow as AddStringEntry, with 0u as the placeholder for an absent key.
	/// </summary>
	public static void AddUInt32Entry(Dictionary<string, object> dictionary, IntPtr preferences, string key, CFString domain, bool throwOnItemNotFound = false) {
		if(dictionary == null) throw new ArgumentNullException();
		if(preferences == IntPtr.Zero || domain == null || (IntPtr)domain == IntPtr.Zero || key == null || key == string.Empty) throw new ArgumentNullException();
		
		// not safe to throw if the dictionary doesn't contain the key ever
		if(!CoreFoundationNative.CFDictionaryContainsKey(preferences, (IntPtr)domain)) {
			if(throwOnItemNotFound) dictionary.Add(key, 0u);
			return;
		}
		
		dictionary.Add(key, GetUInt32Value(preferences, domain, true));
	}
	
	/// <summary>
	/// Same flow as AddStringEntry, with IntPtr.Zero as the placeholder for an absent key.
	/// </summary>
	public static void AddIntPtrEntry(Dictionary<string, object> dictionary, IntPtr preferences, string key, CFString domain, bool throwOnItemNotFound = false) {
		if(dictionary == null) throw new ArgumentNullException();
		if(preferences == IntPtr.Zero || domain == null || (IntPtr)domain == IntPtr.Zero || key == null || key == string.Empty) throw new ArgumentNullException();
		
		// not safe to throw if the dictionary doesn't contain the key ever
		if(!CoreFoundationNative.CFDictionaryContainsKey(preferences, (IntPtr)domain)) {
			if(throwOnItemNotFound) dictionary.Add(key, IntPtr.Zero);
			return;
		}
		
		dictionary.Add(key, GetIntPtrValue(preferences, domain, true));
	}
	
	/// <summary>
	/// Same flow as AddStringEntry, with false as the placeholder for an absent key.
	/// </summary>
	public static void AddBooleanEntry(Dictionary<string, object> dictionary, IntPtr preferences, string key, CFString domain, bool throwOnItemNotFound = false) {
		if(dictionary == null) throw new ArgumentNullException();
		if(key == null || key == string.Empty || preferences == IntPtr.Zero || domain == null || (IntPtr)domain == IntPtr.Zero) throw new ArgumentNullException();
		
		// not safe to throw if the dictionary doesn't contain the key ever
		if(!CoreFoundationNative.CFDictionaryContainsKey(preferences, (IntPtr)domain)) {
			if(throwOnItemNotFound) dictionary.Add(key, false);
			return;
		}
		
		dictionary.Add(key, GetBooleanValue(preferences, domain, true));
	}
	
	#region General

	/// <summary>
	/// A zero pointer and a non-number object both give 0, so a result of 0 cannot tell them apart
	/// from a stored zero.
	/// </summary>
	public static uint GetUInt32IfNumber(IntPtr cfNumber) {
		if(cfNumber == IntPtr.Zero) return 0;
		if(CoreFoundationNative.CFGetTypeID(cfNumber) != CoreFoundationNative.CFNumberGetTypeID()) return 0;
		
		return CoreFoundationNative.CFNumberGetUInt32Value(cfNumber);
	}

	public static long GetInt64IfNumber(IntPtr cfNumber) {
		if(cfNumber == IntPtr.Zero) return 0;
		if(CoreFoundationNative.CFGetTypeID(cfNumber) != CoreFoundationNative.CFNumberGetTypeID()) return 0;
		
		return CoreFoundationNative.CFNumberGetLongValue(cfNumber);
	}

	/// <summary>
	/// A zero pointer and a non-boolean object both give false.
	/// </summary>
	public static bool GetBooleanIfBoolean(IntPtr cfBoolean) {
		if(cfBoolean == IntPtr.Zero) return false;
		if(CoreFoundationNative.CFGetTypeID(cfBoolean) != CoreFoundationNative.CFBooleanGetTypeID()) return false;
		return CoreFoundationNative.CFBooleanGetValue(cfBoolean);
	}

	public static string GetStringIfString(IntPtr cfString) {
		if(cfString == IntPtr.Zero) return string.Empty;
		// The type ID is cast to int before it is compared with the ID that CFString reports for
		// strings.
		if((int)CoreFoundationNative.CFGetTypeID(cfString) != CFString.CFStringGetTypeID()) return string.Empty;
		
		return CFString.GetStringFromCFString(cfString);
	}
	
	public static IntPtr[] ToIntPtrArray(IntPtr cfArray) {
		// A zero pointer gives null, not an empty array.
		if(cfArray == IntPtr.Zero) return null;
		
		// The element count is narrowed to int, and the elements are copied as raw pointers in
		// array order.
		IntPtr[] array = new IntPtr[(int)CoreFoundationNative.CFArrayGetCount(cfArray)];
		for(int i = 0; i < array.Length; i++) array[i] = CoreFoundationNative.CFArrayGetValueAtIndex(cfArray, (CFIndex)i);
		return array;
	}
	

	public static uint GetUInt32Value(IntPtr dictionary, CFString key, bool throwOnItemNotFound = true) {
		if(dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero) throw new ArgumentNullException();
		IntPtr cfValue = CoreFoundationNative.CFDictionaryGetValue(dictionary, (IntPtr)key);
		// When throwOnItemNotFound is true, a missing key raises an exception whose message uses
		// the key's managed text. The value's type is not checked before it is read as a number.
		if(cfValue == IntPtr.Zero) {
			if(throwOnItemNotFound) throw new Exception("Dictionary key \"" + key.value + "\" not found!");
		}
		
		return CoreFoundationNative.CFNumberGetUInt32Value(cfValue);
	}
	
	public static long GetInt64Value(IntPtr dictionary, CFString key, bool throwOnItemNotFound = true) {
		if(dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero) throw new ArgumentNullException();
		IntPtr cfValue = CoreFoundationNative.CFDictionaryGetValue(dictionary, (IntPtr)key);
		if(cfValue == IntPtr.Zero) {
			if(throwOnItemNotFound) throw new Exception("Dictionary key \"" + key.value + "\" not found!");
		}
		
		// The stored byte size decides how the number is read. An 8-byte number is read directly,
		// and a 4-byte value of -5 is read as int and widened to -5L. Any other size, such as 2,
		// throws with the size in the message.
		long size = CoreFoundationNative.CFNumberGetByteSize(cfValue);
		if(size == 8) return CoreFoundationNative.CFNumberGetLongValue(cfValue);
		if(size == 4) {
			return (long)CoreFoundationNative.CFNumberGetIntValue(cfValue);
		}
		throw new Exception("Unexpected number of bytes in CFNumber: " + size);
	}
	
	public static bool GetBooleanValue(IntPtr dictionary, CFString key, bool throwOnItemNotFound = true) {
		if(dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero) throw new ArgumentNullException();
		IntPtr cfValue = CoreFoundationNative.CFDictionaryGetValue(dictionary, (IntPtr)key);
		if(cfValue == IntPtr.Zero) {
			if(throwOnItemNotFound) throw new Exception("Dictionary key \"" + key.value + "\" not found!");
		}
		
		// The value is passed to CFBooleanGetValue without checking its type.
		return CoreFoundationNative.CFBooleanGetValue(cfValue);
	}
	
	public static string GetStringValue(IntPtr dictionary, CFString key, bool throwOnItemNotFound = true) {
		if(dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero) throw new ArgumentNullException();
		IntPtr cfValue = CoreFoundationNative.CFDictionaryGetValue(dictionary, (IntPtr)key);
		if(cfValue == IntPtr.Zero) {
			if(throwOnItemNotFound) throw new Exception("Dictionary key \"" + key.value + "\" not found!");
		}
		
		// The value is converted to text without checking its type.
		return CFString.GetStringFromCFString(cfValue);
	}
	
	public static IntPtr GetIntPtrValue(IntPtr dictionary, CFString key, bool throwOnItemNotFound = true) {
		if(dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero) throw new ArgumentNullException();
		IntPtr cfValue = CoreFoundationNative.CFDictionaryGetValue(dictionary, (IntPtr)key);
		if(cfValue == IntPtr.Zero) {
			if(throwOnItemNotFound) throw new Exception("Dictionary key \"" + key.value + "\" not found!");
		}

		// The pointer itself is returned without conversion, so the caller decides what kind of
		// object it is.
		return cfValue;
	}

	#endregion
}
