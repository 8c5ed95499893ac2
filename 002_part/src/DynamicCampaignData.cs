using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Writes and reads the campaign (campaign.dat), each navy's chain (chain0.dat, chain1.dat) and
/// the chain completion flags (complete.dat) under Application.persistentDataPath, with
/// BinaryFormatter as OptionsManager writes options.dat. LoadCompleteData reads them all at
/// start-up; the campaign and chain screens apply what was read.
/// </summary>
public class DynamicCampaignData : MonoBehaviour
{
	public DynamicCampaign dynamiccampaign;
	public Database database;

	// The chain keeps its own fleet; everything else of the campaign is saved with it.
	static readonly string[] chainFields = { "playerShipClasses", "playerShipInstances", "playerXP", "currentRenown", "playerChainScores" };

	SaveData campaign;
	SaveData[] chains = new SaveData[2];

	public void LoadCompleteData()
	{
		SaveData complete = Read("complete.dat");
		if (complete != null)
		{
			GameDataManager.rnChainComplete = (bool)complete.Get("rnChainComplete");
			GameDataManager.kmChainComplete = (bool)complete.Get("kmChainComplete");
		}
		UnlockChainClasses();
		campaign = Read("campaign.dat");
		chains[0] = Read("chain0.dat");
		chains[1] = Read("chain1.dat");
	}

	public void SaveCompleteData()
	{
		var complete = new SaveData();
		complete.Set("rnChainComplete", GameDataManager.rnChainComplete);
		complete.Set("kmChainComplete", GameDataManager.kmChainComplete);
		Write("complete.dat", complete);
		UnlockChainClasses();
	}

	// A navy's chain won makes the class its victory names available: it joins the classes the
	// shipyard shows in the campaign and the single battles, and stays out of the chains'.
	public void UnlockChainClasses()
	{
		database.rnRenderOrder = Unlock(database.rnRenderOrder, database.rnDatabaseShipData, "Lion", GameDataManager.rnChainComplete && !GameDataManager.chainMode);
		database.kmRenderOrder = Unlock(database.kmRenderOrder, database.kmDatabaseShipData, "H-39", GameDataManager.kmChainComplete && !GameDataManager.chainMode);
	}

	static int[] Unlock(int[] renderOrder, DatabaseShipData[] table, string shipclass, bool available)
	{
		for (int i = 0; i < table.Length; i++)
		{
			if (table[i].shipclass != shipclass)
				continue;
			int at = Array.IndexOf(renderOrder, i);
			if (available && at < 0)
				return MissionManager.Append(renderOrder, i);
			// The class was put last.
			if (!available && at >= 0)
				Array.Resize(ref renderOrder, at);
		}
		return renderOrder;
	}

	public void Save()
	{
		campaign = new SaveData();
		campaign.Set("playerNavy", GameDataManager.playerNavy);
		campaign.Set("playerRosterDamage", Flatten(database.playerRosterDamage));
		campaign.Set("enemyRosterDamage", Flatten(database.enemyRosterDamage));
		foreach (FieldInfo field in CampaignFields())
			campaign.Set(field.Name, Copy(field.GetValue(dynamiccampaign)));
		Write("campaign.dat", campaign);
	}

	public void SaveChain()
	{
		var chain = new SaveData();
		foreach (string name in chainFields)
			chain.Set(name, Copy(typeof(DynamicCampaign).GetField(name).GetValue(dynamiccampaign)));
		chains[GameDataManager.playerNavy] = chain;
		Write("chain" + GameDataManager.playerNavy + ".dat", chain);
	}

	/// <summary>
	/// Puts the campaign read at start-up (or saved since) back into play; false when there is none.
	/// </summary>
	public bool ApplyCampaign()
	{
		if (campaign == null)
			return false;
		GameDataManager.playerNavy = (int)campaign.Get("playerNavy");
		Unflatten((int[])campaign.Get("playerRosterDamage"), database.playerRosterDamage);
		Unflatten((int[])campaign.Get("enemyRosterDamage"), database.enemyRosterDamage);
		foreach (FieldInfo field in CampaignFields())
			field.SetValue(dynamiccampaign, Copy(campaign.Get(field.Name)));
		return true;
	}

	/// <summary>
	/// Puts the navy's chain fleet, renown and scores back into play; false when it has none.
	/// </summary>
	public bool ApplyChain(int navy)
	{
		if (chains[navy] == null)
			return false;
		foreach (string name in chainFields)
			typeof(DynamicCampaign).GetField(name).SetValue(dynamiccampaign, Copy(chains[navy].Get(name)));
		return true;
	}

	// The campaign's own state: every public number, flag, text and list of them on DynamicCampaign.
	static List<FieldInfo> CampaignFields()
	{
		var fields = new List<FieldInfo>();
		foreach (FieldInfo f in typeof(DynamicCampaign).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type value = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (value.IsPrimitive || value == typeof(string))
				fields.Add(f);
		}
		return fields;
	}

	static object Copy(object value)
	{
		return value is Array array ? array.Clone() : value;
	}

	static int[] Flatten(int[][] rows)
	{
		int[] flat = new int[rows.Length * rows[0].Length];
		for (int i = 0; i < rows.Length; i++)
			rows[i].CopyTo(flat, i * rows[i].Length);
		return flat;
	}

	static void Unflatten(int[] flat, int[][] into)
	{
		for (int i = 0; i < into.Length; i++)
			Array.Copy(flat, i * into[i].Length, into[i], 0, into[i].Length);
	}

	static SaveData Read(string file)
	{
		string path = Application.persistentDataPath + "/" + file;
		if (!File.Exists(path))
			return null;
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		binaryFormatter.Binder = new SaveBinder();
		using (FileStream fileStream = File.Open(path, FileMode.Open))
			return (SaveData)binaryFormatter.Deserialize(fileStream);
	}

	static void Write(string file, SaveData data)
	{
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		using (FileStream fileStream = File.Create(Application.persistentDataPath + "/" + file))
			binaryFormatter.Serialize(fileStream, data);
	}

	/// <summary>
	/// Named values; the file layout is the names and the values' own types.
	/// </summary>
	[Serializable]
	private class SaveData
	{
		public List<string> names = new List<string>();
		public List<object> values = new List<object>();

		public void Set(string name, object value)
		{
			names.Add(name);
			values.Add(value);
		}

		public object Get(string name)
		{
			return values[names.IndexOf(name)];
		}
	}

	private sealed class SaveBinder : SerializationBinder
	{
		/// <summary>
		/// Only SaveData and the runtime's own types are read.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(SaveData).FullName)
				return typeof(SaveData);
			Type type = typeof(int).Assembly.GetType(typeName);
			if (type != null)
				return type;
			throw new SerializationException("Unexpected type in save file: " + typeName);
		}
	}
}
