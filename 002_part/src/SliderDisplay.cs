using UnityEngine;

//UI Scripts goes on an empty object, and there is the UISlider with this script.
[AddComponentMenu("Scripts/UI/SliderDisplay")]
public class SliderDisplay : MonoBehaviour {
	
	public UISlider slider;
	public float length;

	void LateUpdate () {
		// Maps slider Value 0..1 onto -length..+length, e.g. Value 0.75 with length 10 gives 5.
		float translation = length * (slider.Value - 0.5f) * 2.0f;
		transform.localPosition = new Vector3(translation, 0.0f, 0.0f);
	}
}
