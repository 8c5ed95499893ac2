/*
 * Sorts a string array in place and returns that same array.
 */
using UnityEngine;

public class SortArray : MonoBehaviour {

	public string[] SortInputArray (string[] input) {
		System.Array.Sort(input);
		return input;
	}
}
