using System;
using UnityEngine;

public static class RandomExtras {
	/// <summary>
	/// Distinct picks while possible; beyond the range size values repeat. Slots start at min-1 so
	/// they never match a real pick.
	/// </summary>
	public static int[] PickNumbers(int min, int maxExclusive, int howMany) {
		if (howMany < 1)
			howMany = 1;
		int[] result = new int[howMany];
		if (maxExclusive <= min) {
			Debug.LogError("pickNumbers() function got wrong arguments!!!");
			return result;
		}
		if (howMany > maxExclusive - min)
			Debug.LogWarning("(howMany > maxExclusive - min) => Some numbers will duplicate!");

		for (int i=0; i<howMany; i++)
			result[i] = min-1;  // just initializations

		for (int i=0; i<howMany; i++) {
			int picked = result[i];
			
			// The duplicate check scans the whole array, including unfilled min-1 slots, which no
			// pick can equal.
			if (i < maxExclusive-min) {	// 'i' cannot be bigger than there are acceptable numbers :), otherwise - infinite loop :)
				while (ObjectFinding.IndexOf(picked, result) != -1)	// it means already picked that one
					picked = UnityEngine.Random.Range(min, maxExclusive);
			} else {	// it has to  duplicate after picking all possible, so we return random
				picked = UnityEngine.Random.Range(min, maxExclusive);
			}

			result[i] = picked;
		}
		return result;
	}
}
