/*
 * Returns the first decimal digit in the name as a float, so "7.1" gives 7. Without a digit it
 * returns -1.
 */
using UnityEngine;

public static partial class OSVersion {
	public static float GetIOSVersion (string iOSVerName) {
		float iOSVerFloat = -1.0f;
		string buffer = string.Empty;
		int i;
		
		for(i = 0; i < iOSVerName.Length; i++) {
			if (isNumber(iOSVerName[i])) {
				buffer += iOSVerName[i];
				iOSVerFloat = float.Parse(buffer);
				return iOSVerFloat;
			}
		}
		return iOSVerFloat;
	}

	static bool isNumber (char c) {
		return c >= '0' && c <= '9';
	}
}
