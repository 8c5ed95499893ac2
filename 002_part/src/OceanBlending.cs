using UnityEngine;

/// <summary>
/// The ocean's blending shader, switched off under the tactical map.
/// </summary>
public class OceanBlending : MonoBehaviour
{
}
