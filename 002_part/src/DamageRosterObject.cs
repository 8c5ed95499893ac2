/*
 * Holds the UI references for one damage roster row: container, toggle, name and damage text.
 */
using UnityEngine;
public class DamageRosterObject : MonoBehaviour {
	public UIListItemContainer container;
	public UIButton damageToggle;
	public SpriteText systemName;
	public SpriteText systemDamage;
}
