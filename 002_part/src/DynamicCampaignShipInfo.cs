using UnityEngine;

/// <summary>
/// The campaign's ship information panel.
/// </summary>
public class DynamicCampaignShipInfo : MonoBehaviour
{
	public Material infoBackgroundMaterial;
}
