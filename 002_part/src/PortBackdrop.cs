/*
 * Sets up a port background from the campaign's current zone and a weather index.
 * SetupPortBackground gives the cloud layer a random facing, picks the water layer's texture by
 * zone, then tints the water layer and top gradient from the colour array for that weather.
 * Colours and textures come from inspector-assigned fields, so these must be filled before the
 * call.
 */
using System;
using UnityEngine;

public class PortBackdrop : MonoBehaviour
{
		public DynamicCampaign dynamicccampaign;
		public ManualSprite cloudLayer;
		public ManualSprite waterLayer;
		public PackedSprite topGradient;
		public Material waterLayerMaterial;
		public Material cloudLayerMaterial;
		/// <summary>
		/// Each weather colour array is read at index 0 for the water layer and index 1 for the top
		/// gradient, so each needs at least two entries.
		/// </summary>
		public Color32[] clearColors;
		public Color32[] scatteredColours;

		public Color32[] brokenColors;

		public Color32[] overcastColours;

		public Color32[] rainyColors;

		public Color32[] stormColors;

		public Color32[] snowColours;

		public Color32[] snowstormColors;

		public bool[] displayClouds;

		public void SetupPortBackground(int weatherType)
		{
				// The cloud layer is turned to 0 or 180 degrees about Y with equal odds, giving
				// two possible views of the same clouds.
				float cloudYaw = 0;
				if (UnityEngine.Random.value < 0.5f) {
						cloudYaw = 180;
				}
				this.cloudLayer.transform.localRotation = Quaternion.Euler(0f, cloudYaw, 0f);
				cloudYaw = 0;
				if (UnityEngine.Random.value < 0.5f) {
						cloudYaw = 180;
				}
				// Zones 9 and 30 load the same texture. Any zone not listed here makes no
				// SetTexture call, so the material keeps whatever texture it already has.
				if (this.dynamicccampaign.currentZone == 9) {
						this.waterLayerMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/port_background_scapaflow"));
				} else if (this.dynamicccampaign.currentZone == 15) {
						this.waterLayerMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/port_background_portsmouth"));
				} else if (this.dynamicccampaign.currentZone == 18) {
						this.waterLayerMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/port_background_ulster"));
				} else if (this.dynamicccampaign.currentZone == 29) {
						this.waterLayerMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/port_background_halifax"));
				} else if (this.dynamicccampaign.currentZone == 30) {
						this.waterLayerMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/port_background_scapaflow"));
				} else if (this.dynamicccampaign.currentZone == 10) {
						this.waterLayerMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/port_background_tromso"));
				} else if (this.dynamicccampaign.currentZone == 16) {
						this.waterLayerMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/port_background_kiel"));
				} else if (this.dynamicccampaign.currentZone == 22) {
						this.waterLayerMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/port_background_bergen"));
				}
				// Weather 0 to 7 each pick one colour array; any other value leaves both colours
				// as they were.
				switch (weatherType) {
				case 0:
						this.waterLayer.SetColor(this.clearColors [0]);
						this.topGradient.SetColor(this.clearColors [1]);
						break;
				case 1:
						this.waterLayer.SetColor(this.scatteredColours [0]);
						this.topGradient.SetColor(this.scatteredColours [1]);
						break;
				case 2:
						this.waterLayer.SetColor(this.brokenColors [0]);
						this.topGradient.SetColor(this.brokenColors [1]);
						break;
				case 3:
						this.waterLayer.SetColor(this.overcastColours [0]);
						this.topGradient.SetColor(this.overcastColours [1]);
						break;
				case 4:
						this.waterLayer.SetColor(this.rainyColors [0]);
						this.topGradient.SetColor(this.rainyColors [1]);
						break;
				case 5:
						this.waterLayer.SetColor(this.stormColors [0]);
						this.topGradient.SetColor(this.stormColors [1]);
						break;
				case 6:
						this.waterLayer.SetColor(this.snowColours [0]);
						this.topGradient.SetColor(this.snowColours [1]);
						break;
				case 7:
						this.waterLayer.SetColor(this.snowstormColors [0]);
						this.topGradient.SetColor(this.snowstormColors [1]);
						break;
				}
		}

}
