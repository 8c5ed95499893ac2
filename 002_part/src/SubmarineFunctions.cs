/*
 * Moves a submarine's periscope toward a raised or resting local height each physics step, then
 * snaps it there, clears the flag and disables the component. Starting a move needs upScope or
 * downScope set and the component enabled. Raising takes priority if both flags are set.
 */
using UnityEngine;

public class SubmarineFunctions : MonoBehaviour {

	public Vessel parentVessel;

	//tier system for visibility
	public float[] depthTiers;
	public int currentDepth;

	//periscope stuff
	public GameObject periscope;
	public float periscopeHeight;
	public float periscopeRest;
	public bool upScope;
	public bool downScope;

	public ParticleSystem periWave;

	//diving stuff
	public bool canDisangage;

	void FixedUpdate () {
		if (upScope)
		{
			if (periscope.transform.localPosition.y < periscopeHeight)
			{
				// Rises about 0.02 units per second, so a 0.1 climb takes roughly five seconds.
				periscope.transform.Translate(Vector3.up * 0.02f * Time.deltaTime, Space.Self);
			}
			else if (periscope.transform.localPosition.y >= periscopeHeight)
			{
				// Snapping to the exact height removes any overshoot from the last step.
				periscope.transform.localPosition = new Vector3(periscope.transform.localPosition.x, periscopeHeight, periscope.transform.localPosition.z);
				upScope = false;
				enabled = false;
			}
		}
		else if (downScope)
		{
			if (periscope.transform.localPosition.y > periscopeRest)
			{
				periscope.transform.Translate(Vector3.up * -0.02f * Time.deltaTime, Space.Self);
			}
			else if (periscope.transform.localPosition.y <= periscopeRest)
			{
				periscope.transform.localPosition = new Vector3(periscope.transform.localPosition.x, periscopeRest, periscope.transform.localPosition.z);
				downScope = false;
				enabled = false;
			}
		}
	}
}
