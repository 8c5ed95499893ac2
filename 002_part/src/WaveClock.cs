using UnityEngine;

public class WaveClock : MonoBehaviour
{
	public void Start()
	{
	}
}
