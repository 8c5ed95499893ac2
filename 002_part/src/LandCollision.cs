/*
 * Reacts to objects entering a land trigger and picks a case by the entering object's exact name.
 * Bomb-carrying aircraft are killed, counted as a hit and replaced by an explosion at their
 * position. Listed projectiles, bombs and torpedoes are flagged as having hit land. An object
 * named Select Handle runs the active player's ship aground, forcing it to sink and ending the
 * player's turn.
 */
using UnityEngine;

public class LandCollision : MonoBehaviour {
	void OnTriggerEnter(Collider otherObject) {
		// Names must match exactly, including the (Clone) suffix, and any other name falls through
		// all three cases and is ignored.
		if ((otherObject.name == "usn_aircraft bomb(Clone)")||(otherObject.name == "usn_aircraft2 bomb(Clone)")||(otherObject.name == "ijn_aircraft bomb(Clone)")) {
			Aircraft airship = otherObject.GetComponent<Aircraft>();
			airship.KillAircraft();
			airship.projectile.alreadyHit++;
			airship.projectile.explodeSprite++;
            GameObject explosion = ObjectPoolManager.CreatePooled(airship.projectile.Explosion[0], airship.transform.position, Quaternion.identity);
		}
		else if ((otherObject.name == "usn_projectile(Clone)0")||(otherObject.name == "usn_bomb(Clone)")||(otherObject.name == "usn_heavy_bomb(Clone)")||(otherObject.name == "usn_torpedo(Clone)")||(otherObject.name == "usn_aerial_torpedo(Clone)")||(otherObject.name == "ijn_projectile(Clone)0")||(otherObject.name == "ijn_bomb(Clone)")||(otherObject.name == "ijn_heavy_bomb(Clone)")||(otherObject.name == "usn_projectile(Clone)1")||(otherObject.name == "ijn_projectile(Clone)1")||(otherObject.name == "usn_projectile(Clone)2")||(otherObject.name == "ijn_projectile(Clone)2")||(otherObject.name == "usn_projectile(Clone)3")||(otherObject.name == "ijn_projectile(Clone)3")||(otherObject.name == "usn_projectile(Clone)4")||(otherObject.name == "ijn_projectile(Clone)4")||(otherObject.name == "usn_projectile(Clone)5")||(otherObject.name == "ijn_projectile(Clone)5")) {
			Projectile projectile = otherObject.GetComponent<Projectile>();
			projectile.landhit = true;
		}
		else if (otherObject.name == "Select Handle") {
			// Acts on the active player slot's vessel, whichever object carried the handle.
			Vessel vesselsvar = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
			GameDataManager.PlayersTurn = false;
			//no speed
			vesselsvar.shipSpeed.y = 0f;
			//not screening
			vesselsvar.aheadtimer = 0f;
			vesselsvar.moveAhead = false;
			//flooding out
			vesselsvar.bouyancyCompartments[8].compartmentCurrentDamage = vesselsvar.bouyancyCompartments[8].compartmentMaximumDamage;
			vesselsvar.bouyancyCompartments[9].compartmentCurrentDamage = vesselsvar.bouyancyCompartments[9].compartmentMaximumDamage;
			// Set sinking
			vesselsvar.WakeVessel(20f);
			if (vesselsvar.submerged) {
				vesselsvar.surfacing = true;	// If submerged, then surface and sink
			}
			// playersunk is counted only on the first change into sinking, so a ship that is
			// already sinking is not counted twice.
			if (!vesselsvar.isSinking) {
				GameDataManager.playersunk++;
			}
			vesselsvar.isSinking = true;
			vesselsvar.takenaction = 2;
			vesselsvar.vesselTotalDamage = 5f;	//to stop the game acknowledging if another surrender happens on same ship
			vesselsvar.damagesystem.screechSound.PlayOneShot(vesselsvar.damagesystem.screeches[0]);
			vesselsvar.vesselTotalFlooding = 2f;

			GameDataManager.freeLookMode = 2;
			// UIFunctions is looked up by tag on each grounding, so an object tagged
			// UIFunctionsObject must exist in the scene.
			UIFunctions uiloader = GameObject.FindWithTag("UIFunctionsObject").GetComponent<UIFunctions>();
			uiloader.CompleteActionButton.StartTransition("Bring In Forward");
		}
	}
}
