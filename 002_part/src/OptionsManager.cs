/*
 * Loads, applies, edits and saves player options and opens help pages. OptionsStart reads
 * options.dat with BinaryFormatter, or falls back to defaults. It then applies volumes, camera
 * sensitivity, quality level, vsync and antialiasing, and hides the panels. BringInOptions copies
 * that state into the sliders and toggles. AcceptOptions copies the toggles back into
 * optionsSettings, and SaveOptions writes the file and runs OptionsStart again, so saved values go
 * through the same apply path. optionsSettings indices are read by position: 7 wind on shells, 10
 * vsync, 11 antialiasing, 12 zoom buttons, 14 combat music, 16 quality step.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class OptionsManager : MonoBehaviour
{
	public void OptionsStart()
	{
		// SetHUDSize moves objects relative to where they already are, so this flag keeps a second
		// call from shifting them twice.
		if (!this.screenSet)
		{
			this.SetHUDSize();
			this.screenSet = true;
		}
		// The static panel reference is set here, and the other methods use it, so OptionsStart
		// must run before them.
		OptionsManager.optionsPanel = this.optionsPanelObject;
		if (File.Exists(Application.persistentDataPath + "/options.dat"))
		{
			// Set before any BinaryFormatter use so that Mono uses its reflection-based
			// serializer.
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			// The binder accepts only the OptionsData type name. Anything else throws a
			// SerializationException, which is not caught here, so the rest of OptionsStart is
			// skipped.
			binaryFormatter.Binder = new OptionsManager.OptionsBinder();
			OptionsManager.OptionsData optionsData;
			using (FileStream fileStream = File.Open(Application.persistentDataPath + "/options.dat", FileMode.Open))
			{
				optionsData = (OptionsManager.OptionsData)binaryFormatter.Deserialize(fileStream);
			}
			GameDataManager.currentvolume = optionsData.volume;
			GameDataManager.currentmusicvolume = optionsData.musicVolume;
			GameDataManager.camerasensitivity = optionsData.cameraSensitivity;
			ManualCameraZoom.sensitivity = GameDataManager.camerasensitivity;
			this.uifunctions.gamedatamanager.optionsSettings = optionsData.optionsSettings;
			if (optionsData.optionsSettings[7])
			{
				GameDataManager.windOnShells = true;
			}
			else
			{
				GameDataManager.windOnShells = false;
			}
			// SaveOptions writes an empty spare array when the quality level is 0 or 1, so a
			// length of 0 keeps the current ocean detail level.
			if (optionsData.optionsSpareFloat.Length > 0)
			{
				this.uifunctions.levelloadmanager.cetoOceanDetailLevel = optionsData.optionsSpareFloat[0];
			}
		}
		else
		{
			// No file yet: use the default volumes and a 20-entry settings array that is all
			// false.
			GameDataManager.currentvolume = 1f;
			GameDataManager.currentmusicvolume = 0.75f;
			GameDataManager.camerasensitivity = 0.5f;
			ManualCameraZoom.sensitivity = GameDataManager.camerasensitivity;
			GameDataManager.combatmusic = true;
			this.uifunctions.gamedatamanager.optionsSettings = new bool[20];
		}
		if (GameDataManager.currentmusicvolume > 0f)
		{
			if (!this.uifunctions.music.isPlaying)
			{
				this.uifunctions.music.Play();
			}
			this.uifunctions.music.volume = GameDataManager.currentmusicvolume;
		}
		else
		{
			this.uifunctions.music.Stop();
		}
		this.uifunctions.loadError.SetActive(false);
		this.uifunctions.oceansound.volume = GameDataManager.currentvolume;
		// Index 16 steps an even quality level up by one (0 to 1, 2 to 3); when it is off, it
		// steps 1 back to 0 and 3 back to 2. Other levels stay as they are.
		if (this.uifunctions.gamedatamanager.optionsSettings[16])
		{
			if (QualitySettings.GetQualityLevel() == 0)
			{
				QualitySettings.SetQualityLevel(1);
			}
			else if (QualitySettings.GetQualityLevel() == 2)
			{
				QualitySettings.SetQualityLevel(3);
			}
		}
		else if (QualitySettings.GetQualityLevel() == 1)
		{
			QualitySettings.SetQualityLevel(0);
		}
		else if (QualitySettings.GetQualityLevel() == 3)
		{
			QualitySettings.SetQualityLevel(2);
		}
		if (this.uifunctions.gamedatamanager.optionsSettings[10])
		{
			QualitySettings.vSyncCount = 1;
		}
		else
		{
			QualitySettings.vSyncCount = 0;
		}
		if (this.uifunctions.gamedatamanager.optionsSettings[11])
		{
			QualitySettings.antiAliasing = 8;
		}
		else
		{
			QualitySettings.antiAliasing = 0;
		}
		// Clearing musicInit stops slider callbacks from changing live volumes while the panel is
		// hidden.
		this.musicInit = false;
		OptionsManager.optionsPanel.SetActive(false);
		this.helpMenu.SetActive(false);
		this.helpTemplate.SetActive(false);
	}

	/// <summary>
	/// Destroys the open help page and returns to the help menu. Unity adds "(Clone)" to
	/// instantiated names, so this check finds the credits page and moves music back to track 2,
	/// the options menu track. In combat the HUD camera goes back to the height that SetHUDSize
	/// recorded.
	/// </summary>
	private void CloseHelpTemplate()
	{
		if (this.currentHelp.name == "help_credits(Clone)" && this.uifunctions.music.isPlaying)
		{
			this.uifunctions.SwitchMusicTrack(2);
		}
		if (this.optionsInCombat)
		{
			this.uifunctions.HUDCamera.transform.position = new Vector3(0f, this.HUDCameraHeight, -97.5f);
		}
		UnityEngine.Object.Destroy(this.currentHelp.gameObject);
		this.helpMenu.SetActive(true);
		this.helpTemplate.SetActive(false);
		GC.Collect();
	}

	/// <summary>
	/// In combat the HUD camera moves to a fixed spot while a help page is shown; CloseHelpTemplate
	/// moves it back.
	/// </summary>
	private void OpenHelpTemplate()
	{
		this.helpMenu.SetActive(false);
		this.helpTemplate.SetActive(true);
		if (this.optionsInCombat)
		{
			this.uifunctions.HUDCamera.transform.position = new Vector3(0f, 1f, -60f);
		}
	}

	/// <summary>
	/// Each Help method loads its prefab by Resources path, places it at helpPosition, stores it as
	/// currentHelp for CloseHelpTemplate, and then switches panels.
	/// </summary>
	private void HelpAircraft()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_aircraft"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void HelpBattleOfAtlantic()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_battle_of_atlantic"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void HelpCamera()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_camera"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void HelpCampaign()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_campaign"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void HelpCredits()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_credits"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
		// musicVolumeValue is only updated by AdjustMusicVolume, so this copies the last value set
		// on the music slider.
		GameDataManager.currentmusicvolume = this.musicVolumeValue;
		this.uifunctions.SwitchMusicTrack(0);
	}

	private void HelpDamageControl()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_damage_control"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void HelpGunnery()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_gunnery"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void HelpMove()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_movement"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void HelpShipyard()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_shipyard"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void HelpSingleBattle()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_single_battle"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void HelpControls()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_controls"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void HelpTacticalMap()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_tactical_map"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void HelpTorpedoes()
	{
		this.currentHelp = (UnityEngine.Object.Instantiate(Resources.Load("help/help_torpedoes"), this.helpPosition.position, Quaternion.identity) as GameObject);
		this.OpenHelpTemplate();
	}

	private void QuitApp()
	{
		Application.Quit();
	}

	/// <summary>
	/// Shifts left and right HUD objects outward by an amount based on screen aspect and fills the
	/// static deadZones.
	/// </summary>
	public void SetHUDSize()
	{
		float screenLong = Screen.width;
		float screenShort = Screen.height;
		// Swapping sides makes the ratio at least 1 in either orientation.
		if (screenShort > screenLong)
		{
			screenLong = Screen.height;
			screenShort = Screen.width;
		}
		// 1.25 is the fallback when a screen dimension is zero, and it gives an offset of 0.
		float aspectRatio = 1.25f;
		if (screenLong > 0f && screenShort > 0f)
		{
			aspectRatio = screenLong / screenShort;
			if (aspectRatio < 1f)
			{
				aspectRatio = screenShort / screenLong;
			}
		}
		// At 1920x1080 the ratio is 1.778, so deadZones becomes (172.8, 164.1) and the offset is
		// (1.778 - 1.25) * 180 = 95. Left objects move -95 and right objects +95 along their own
		// right axis. A ratio below 1.25 gives a negative offset, which moves them inward.
		OptionsManager.deadZones.x = screenLong * 0.09f;
		OptionsManager.deadZones.y = screenShort * (aspectRatio / 11.7f);
		float offset = 1f;
		offset = (aspectRatio - 1.25f) * 180f;
		this.screenSetValue = offset;
		for (int i = 0; i < this.leftScreenObjects.Length; i++)
		{
			this.leftScreenObjects[i].Translate(Vector3.right * -offset);
		}
		for (int j = 0; j < this.rightScreenObjects.Length; j++)
		{
			this.rightScreenObjects[j].Translate(Vector3.right * offset);
		}
		for (int k = 0; k < this.leftScreenGUIElements.Length; k++)
		{
			this.leftScreenGUIElements[k].Translate(Vector3.right * -offset);
		}
		for (int l = 0; l < this.rightScreenGUIElements.Length; l++)
		{
			this.rightScreenGUIElements[l].Translate(Vector3.right * offset);
		}
		// Recorded after the shifts; CloseHelpTemplate restores the camera to this height.
		this.HUDCameraHeight = this.HUDCameraObject.transform.position.y;
	}

	/// <summary>
	/// The settings array is stored by reference from GameDataManager, so it holds whatever
	/// AcceptOptions last wrote. After writing, OptionsStart reloads the same file and applies it.
	/// </summary>
	public void SaveOptions()
	{
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		FileStream fileStream = File.Create(Application.persistentDataPath + "/options.dat");
		OptionsManager.OptionsData optionsData = new OptionsManager.OptionsData();
		optionsData.volume = this.volumeSlider.Value;
		optionsData.musicVolume = this.musicSlider.Value;
		optionsData.cameraSensitivity = this.sensitivitySlider.Value;
		optionsData.optionsSettings = this.uifunctions.gamedatamanager.optionsSettings;
		optionsData.gameVersion = this.uifunctions.gamedatamanager.gameVersion;
		optionsData.optionsSpareFloat = new float[0];
		// The ocean detail value is saved and applied only when the quality level is above 1,
		// which matches when BringInOptions shows its toggle.
		if (QualitySettings.GetQualityLevel() > 1)
		{
			optionsData.optionsSpareFloat = new float[1];
			optionsData.optionsSpareFloat[0] = this.cetoDetailLevel.StateNum;
			this.uifunctions.levelloadmanager.cetoOceanDetailLevel = optionsData.optionsSpareFloat[0];
			this.uifunctions.levelloadmanager.SetCetoOceanDetail((int)this.uifunctions.levelloadmanager.cetoOceanDetailLevel);
		}
		binaryFormatter.Serialize(fileStream, optionsData);
		fileStream.Close();
		this.OptionsStart();
	}

	/// <summary>
	/// optionsInCombat must be set before BringInOptions, which reads it to place the panel; the
	/// menu variant below does the same.
	/// </summary>
	private void BringInOptionsCombat()
	{
		this.optionsInCombat = true;
		this.BringInOptions();
	}

	private void BringInOptionsMenu()
	{
		this.optionsInCombat = false;
		this.BringInOptions();
	}

	/// <summary>
	/// The credits button is hidden during combat.
	/// </summary>
	private void BringInHelp()
	{
		OptionsManager.optionsPanel.SetActive(false);
		this.helpMenu.SetActive(true);
		if (this.optionsInCombat)
		{
			this.creditsButton.SetActive(false);
		}
		else
		{
			this.creditsButton.SetActive(true);
		}
	}

	private void CloseHelp()
	{
		OptionsManager.optionsPanel.SetActive(true);
		this.helpMenu.SetActive(false);
	}

	/// <summary>
	/// Loads each toggle from optionsSettings at the same index, so optionsButtons must not be
	/// longer than that array (20 by default). It then places the panel for the menu or for combat,
	/// fills the sliders from GameDataManager, and sets musicInit so slider moves take effect at
	/// once.
	/// </summary>
	private void BringInOptions()
	{
		for (int i = 0; i < this.optionsButtons.Length; i++)
		{
			if (!this.uifunctions.gamedatamanager.optionsSettings[i])
			{
				this.optionsButtons[i].SetToggleState(0);
			}
			else
			{
				this.optionsButtons[i].SetToggleState(1);
			}
		}
		if (!this.optionsInCombat)
		{
			this.uifunctions.panelManager.DismissImmediate();
			// The menu and combat positions differ; the help menu follows the panel either way.
			OptionsManager.optionsPanel.transform.localPosition = new Vector3(-52.05043f, 0f, -50f);
			this.helpMenu.transform.position = OptionsManager.optionsPanel.transform.position;
			this.uifunctions.SwitchMusicTrack(2);
		}
		else
		{
			OptionsManager.optionsPanel.transform.localPosition = new Vector3(-52.05043f, -1614f, -206.4f);
			this.helpMenu.transform.position = OptionsManager.optionsPanel.transform.position;
		}
		OptionsManager.optionsPanel.SetActive(true);
		this.uifunctions.dialogueBox.gameObject.SetActive(false);
		this.volumeSlider.Value = GameDataManager.currentvolume;
		this.musicSlider.Value = GameDataManager.currentmusicvolume;
		this.sensitivitySlider.Value = GameDataManager.camerasensitivity;
		if (QualitySettings.GetQualityLevel() > 1)
		{
			this.cetoDetailLevel.SetToggleState((int)this.uifunctions.levelloadmanager.cetoOceanDetailLevel);
		}
		else
		{
			this.cetoDetailLevel.gameObject.SetActive(false);
		}
		this.musicInit = true;
	}

	/// <summary>
	/// Nothing is saved here. OptionsStart reloads the file, which undoes slider volume changes
	/// that were applied live.
	/// </summary>
	private void CancelOptions()
	{
		if (this.optionsInCombat)
		{
			this.uifunctions.QuitLevelNo();
			this.optionsInCombat = false;
		}
		else
		{
			this.uifunctions.panelManager.BringInImmediate("Main Menu");
		}
		this.OptionsStart();
	}

	/// <summary>
	/// Runs only while the panel is open. It applies the music slider at once, starts playback when
	/// the volume rises above zero and stops it at exactly zero.
	/// </summary>
	private void AdjustMusicVolume()
	{
		if (this.musicInit)
		{
			this.musicVolumeValue = this.musicSlider.Value;
			this.uifunctions.music.volume = this.musicVolumeValue;
			if (!this.uifunctions.music.isPlaying && this.uifunctions.music.volume > 0f)
			{
				this.uifunctions.music.Play();
			}
			else if (this.uifunctions.music.isPlaying && this.uifunctions.music.volume == 0f)
			{
				this.uifunctions.music.Stop();
			}
		}
	}

	/// <summary>
	/// Same as AdjustMusicVolume, but for the ocean sound using the effects slider.
	/// </summary>
	private void AdjustEffectsVolume()
	{
		if (this.musicInit)
		{
			this.effectsVolumeValue = this.volumeSlider.Value;
			this.uifunctions.oceansound.volume = this.effectsVolumeValue;
			if (!this.uifunctions.oceansound.isPlaying && this.uifunctions.oceansound.volume > 0f)
			{
				this.uifunctions.oceansound.Play();
			}
			else if (this.uifunctions.oceansound.isPlaying && this.uifunctions.oceansound.volume == 0f)
			{
				this.uifunctions.oceansound.Stop();
			}
		}
	}

	/// <summary>
	/// A toggle with state 0 becomes false and any other state becomes true. The settings are then
	/// saved and reapplied. In combat, index 14 chooses between stopping the music and playing
	/// track 4 (night) or 3 (day). In the menu, track 0 plays only if music was already playing.
	/// Index 12 shows or hides the zoom buttons.
	/// </summary>
	private void AcceptOptions()
	{
		this.musicInit = false;
		for (int i = 0; i < this.optionsButtons.Length; i++)
		{
			if (this.optionsButtons[i].StateNum == 0)
			{
				this.uifunctions.gamedatamanager.optionsSettings[i] = false;
			}
			else
			{
				this.uifunctions.gamedatamanager.optionsSettings[i] = true;
			}
		}
		this.SaveOptions();
		OptionsManager.optionsPanel.SetActive(false);
		if (this.optionsInCombat)
		{
			this.uifunctions.QuitLevelNo();
			if (!this.uifunctions.gamedatamanager.optionsSettings[14])
			{
				this.uifunctions.music.Stop();
			}
			else if (GameDataManager.isNight)
			{
				this.uifunctions.SwitchMusicTrack(4);
			}
			else
			{
				this.uifunctions.SwitchMusicTrack(3);
			}
		}
		else
		{
			this.uifunctions.panelManager.BringInImmediate("Main Menu");
			if (this.uifunctions.music.isPlaying)
			{
				this.uifunctions.SwitchMusicTrack(0);
			}
		}
		if (this.uifunctions.gamedatamanager.optionsSettings[12])
		{
			this.uifunctions.zoomButtons.SetActive(true);
			return;
		}
		this.uifunctions.zoomButtons.SetActive(false);
	}
	
	public UIFunctions uifunctions;
	
	public GameObject optionsPanelObject;
	
	/// <summary>
	/// Static copy of optionsPanelObject, set by OptionsStart.
	/// </summary>
	public static GameObject optionsPanel;
	
	public UISlider volumeSlider;
	
	public UISlider musicSlider;
	
	public UISlider sensitivitySlider;
	
	public bool combatMusic;
	
	public bool musicInit;
	
	public float musicVolumeValue;
	
	public float effectsVolumeValue;
	
	public float ambientEffectsModifier;
	
	public UIStateToggleBtn[] optionsButtons;
	
	public bool screenSet;
	
	public float screenSetValue;
	
	public Camera GUICameraObject;
	
	public Camera HUDCameraObject;
	
	public Transform[] leftScreenObjects;
	
	public Transform[] rightScreenObjects;
	
	public Transform[] leftScreenGUIObjects;
	
	public Transform[] rightScreenGUIObjects;
	
	public Transform[] leftScreenGUIElements;
	
	public Transform[] rightScreenGUIElements;
	
	/// <summary>
	/// Filled by SetHUDSize: x is 9% of the long side, and y is the short side times the aspect
	/// ratio divided by 11.7.
	/// </summary>
	public static Vector2 deadZones;
	
	public bool optionsInCombat;
	
	public GameObject helpMenu;
	
	public GameObject helpTemplate;
	
	public GameObject creditsButton;
	
	public GameObject currentHelp;
	
	public Transform helpPosition;
	
	public float HUDCameraHeight;
	
	public UIStateToggleBtn cetoDetailLevel;
	
	/// <summary>
	/// The record written to options.dat. BinaryFormatter matches fields by name and type, so
	/// renaming or retyping one stops files that already exist from loading.
	/// </summary>
	[Serializable]
	private class OptionsData
	{
		public float gameVersion;
		
		public float volume;
		
		public float musicVolume;
		
		public float cameraSensitivity;
		
		public bool combatMusic;
		
		public bool[] optionsSettings;
		
		public float[] optionsSpareFloat;
	}

	/// <summary>
	/// Limits deserialization of options.dat to OptionsData by comparing the full type name; the
	/// assembly name is ignored.
	/// </summary>
	private sealed class OptionsBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(OptionsManager.OptionsData).FullName)
			{
				return typeof(OptionsManager.OptionsData);
			}
			throw new SerializationException("Unexpected type in options file: " + typeName);
		}
	}
}
