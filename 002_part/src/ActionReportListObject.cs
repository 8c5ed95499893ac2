using UnityEngine;

/// <summary>
/// One row of the after-action report: a ship of each side and its status.
/// </summary>
public class ActionReportListObject : MonoBehaviour
{
	public SpriteText shipClassNameAllies;
	public SpriteText statusPointsAllies;
	public SpriteText shipClassNameAxis;
	public SpriteText statusPointsAxis;
}
