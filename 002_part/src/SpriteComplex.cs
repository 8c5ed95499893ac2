using UnityEngine;

/// <summary>
/// Applies the growth and fade that SpriteComplex2 holds to its sprite.
/// </summary>
public class SpriteComplex : SpriteComplex2
{
}
