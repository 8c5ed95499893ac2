using UnityEngine;

/// <summary>
/// Holds settings only; another script must apply the growth and fade values.
/// </summary>
public class SpriteComplex2 : MonoBehaviour {
	
	//components
	public PackedSprite sprite;

	//var will not need to be changed in inspector if the model of the explosion is consistent
	public Color basecolor;
	public float startwidth;
	public float startheight;
	public float growthrate;
	public float faderate;
	public float a;
	public float b;
	public float fadeafter;
	public float expandafter;
	public float timer;

	public bool nightfade;
}
