/*
 * Every frame, keeps an ocean transform under a point 6 units ahead of this object. When that
 * point is more than 5 units away on the horizontal plane, the ocean moves there, its local x and
 * z snap to multiples of gridsize, and moved is set.
 */
using UnityEngine;

public class OceanTiling : MonoBehaviour
{
	public float gridsize;
	
	public float x;
	
	public float z;
	
	public float distance;
	
	public bool moved;
	
	public Transform oceanposition;
	
	private void Update()
	{
		Vector3 target = base.transform.position + base.transform.forward * 6f;
		// Both points use y = 1000, so the distance ignores height.
		target = new Vector3(target.x, 1000f, target.z);
		this.distance = Vector3.Distance(target, new Vector3(this.oceanposition.position.x, 1000f, this.oceanposition.position.z));
		if (this.distance > 5f)
		{
			this.oceanposition.position = new Vector3(target.x, this.oceanposition.position.y, target.z);
			// With gridsize 10 and local x 27: Round(2.7) = 3, so x becomes 30.
			this.x = Mathf.Round(this.oceanposition.localPosition.x / this.gridsize) * this.gridsize;
			this.z = Mathf.Round(this.oceanposition.localPosition.z / this.gridsize) * this.gridsize;
			this.oceanposition.localPosition = new Vector3(this.x, this.oceanposition.localPosition.y, this.z);
			this.moved = true;
		}
	}
}
