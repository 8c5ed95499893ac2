/*
 * Draws an unlabeled one-unit GUI button at the top-left corner on every OnGUI call.
 */
using UnityEngine;

public class OnGUITest : MonoBehaviour
{
	private void OnGUI()
	{
		GUI.Button(new Rect(0f, 0f, 1f, 1f), string.Empty);
	}
}
