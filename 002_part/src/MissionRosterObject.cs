/*
 * Holds one mission's setup as public fields: roster list UI references, rn and km ship and slot
 * arrays, spawn distance and rotations, map position, time, environment, air strikes, aircraft and
 * briefing text. It has no methods, so other code reads and writes these fields directly.
 */
using UnityEngine;

public class MissionRosterObject : MonoBehaviour
{
	public UIListItemContainer container;
	
	public UIButton missionToggle;
	
	public int missionID;
	
	public SpriteText missionName;
	
	public SpriteText missionNumber;
	
	public SpriteText stars;
	
	public int[] rnShipClasses;
	
	public int[] rnShipInstances;
	
	public int[] kmShipClasses;
	
	public int[] kmShipInstances;
	
	public int[] rnSlots;
	
	public int[] kmSlots;
	
	public float distance;
	
	public float globalSpawnRotation;
	
	public Vector2 localSpawnRotation;
	
	public Vector2 mapPosition;
	
	public string date;
	
	public int equivalentTurn;
	
	public string timeofday;
	
	public int environment;
	
	public int initiative;
	
	public int missionZone;
	
	public int alliedairstrikes;
	
	public int axisairstrikes;
	
	public int alliedloadout;
	
	public int axisloadout;
	
	public string alliedaircraft;
	
	public string axisaircraft;
	
	public string briefing;
}
