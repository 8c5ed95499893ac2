using UnityEngine;

//This just holds the objects within the container. It is a prefab instance
//When the container is assigned the shipdata, it will copy the shipdata to
//this prefab instance.
public class ShipRosterObject : MonoBehaviour
{
	/// <summary>
	/// Nothing here fills these fields; whatever assigns the ship data must set every text and the
	/// index.
	/// </summary>
	public UIListItemContainer container;
	public UIButton shipToggle;
	public UIButton shipToggle2;
	public SpriteText shipClass;
	public SpriteText shipName;
	public SpriteText shipDamage;
	public SpriteText shipLocation;
	public int shipIndex;
	public GameObject portIcon;
}
