/*
 * Refocuses on this transform: leaves aircraft-follow mode and restores the saved zoom, hides a
 * bearing label if the camera already targets it or recentres the sky object otherwise, then
 * refreshes the solution.
 */
using UnityEngine;

public class SetCameraTarget : MonoBehaviour {

	public SetCameraTarget(){}

	void SetCamera () {
		if (ManualCameraZoom.followingAircraft) {
			ManualCameraZoom.followingAircraft = false;
			ManualCameraZoom.distance = GameDataManager.lastcamerazoom;
		}
		UIFunctions uifunctions = GameObject.FindWithTag ("UIFunctionsObject").GetComponent<UIFunctions> ();
		if (ManualCameraZoom.target == transform) {
			uifunctions.bearinglabels [2].SetActive (false);
		} else {
			uifunctions.skyobjectcenterer.ForceSkyboxPosition(transform);
		}
		uifunctions.SolutionUpdate();
	}
}
