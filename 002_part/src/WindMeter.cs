using UnityEngine;

public class WindMeter : MonoBehaviour
{
	public void Start()
	{
	}
}
