using UnityEngine;

/// <summary>
/// One of the sea's two swell clocks: value swings between -amplitude and amplitude once a
/// period; Start restarts it at a random phase.
/// </summary>
public class WaveClock : MonoBehaviour
{
	public float period = 8f;
	public float amplitude = 1f;
	public float value;
	float time;

	public void Start()
	{
		time = Random.value * period;
	}

	void Update()
	{
		time += Time.deltaTime;
		value = amplitude * Mathf.Sin(time / period * 2f * Mathf.PI);
	}
}
