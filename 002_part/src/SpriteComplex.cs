using UnityEngine;

/// <summary>
/// Applies the growth and fade that SpriteComplex2 holds: after expandafter seconds the sprite grows
/// by growthrate a second (a holds the growth), after fadeafter seconds it fades from basecolor by
/// faderate a second (b holds the fade), darkened at night when nightfade is set.
/// </summary>
public class SpriteComplex : SpriteComplex2
{
	void Start () {
		timer = 0f;
	}

	void Update () {
		timer += Time.deltaTime;
		if (timer > expandafter) {
			a += growthrate * Time.deltaTime;
			sprite.SetSize(startwidth + a, startheight + a);
		}
		if (timer > fadeafter) {
			b += faderate * Time.deltaTime;
			Color tint = nightfade ? Environment.whiteLevel : Color.white;
			sprite.SetColor(new Color(basecolor.r * tint.r, basecolor.g * tint.g, basecolor.b * tint.b, Mathf.Clamp01(basecolor.a - b)));
		}
	}
}
