using UnityEngine;

/// <summary>
/// Writes and reads the campaign, the chain and the completion flags under
/// Application.persistentDataPath.
/// </summary>
public class DynamicCampaignData : MonoBehaviour
{
	public void LoadCompleteData()
	{
	}

	public void SaveCompleteData()
	{
	}

	public void Save()
	{
	}

	public void SaveChain()
	{
	}
}
