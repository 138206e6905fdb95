/*
 * Tracks what the player holds and wears and turns it into combat stats, models, animations and
 * attack-button UI. Setting RightHand, LeftHand, Ammo or an armour slot recalculates the matching
 * values straight away. Once the weapon is out, Attack plays the swing and starts the cooldown
 * that Update counts down. Ranged weapons take extra steps: the bow spawns an arrow model in
 * Attack and Shot launches it. The crossbow needs Reload to spawn a bolt and ReadyToShot to arm it
 * before Shot fires. Bow and crossbow damage depends on both RightHand and Ammo, and each setter
 * reads the other's field, so either order of assignment gives the same damage.
 */
using UnityEngine;

namespace Survival
{
	public class Weapons : MonoBehaviour
	{
		public PlayerController		character;

		public Animator				animator;

		public Sprite				fistSprite;

		// one-hand
		
		private ITEM				rightHand;
		/// <summary>
		/// Equips the right-hand item. The old model is destroyed first, so only one weapon model
		/// exists at a time. Null restores the fist stats. A non-null item that is not a weapon
		/// only removes the model and keeps the stats and button sprite from before.
		/// </summary>
		public ITEM					RightHand { 

			get {
				return rightHand;
			}

			set {

				rightHand = value;
							

				if(weaponModel != null) {
					Destroy(weaponModel);
				}

				if(rightHand != null) {

					if(rightHand.type == ITEM.ITEM_TYPE.Weapon) {

						// The weapon button shows the sprite looked up in the item database by the
						// item's num index.
						Game.Instance.gameUI.weaponButtonSprite.sprite = ITEMS_DB.Instance.items[rightHand.num].sprite;

						ITEM_WEAPON weapon = (ITEM_WEAPON)rightHand;

						damage = weapon.damage;
						treeDamage = weapon.treeDamage;
						stoneDamage = weapon.stoneDamage;

						// The prefab is loaded from Resources using the path in weapon.model and
						// then parented to a mount chosen by weapon type.
						weaponModel = Instantiate(Resources.Load<GameObject>(weapon.model));		

						// Each weapon type sets its own mount, cooldown in seconds and distance.
						// Weapon types not listed here get a model with no parent and keep the
						// previous delayTime and distance.
						switch(weapon.wType) {
							case ITEM.WeaponTYPE.Dagger:

								weaponModel.transform.SetParent(daggerPos, false);
							
								delayTime = 0.5f;
								distance = 1.6f;

							break;


							case ITEM.WeaponTYPE.OneHandAxe:
								weaponModel.transform.SetParent(oneHandPos, false);
								
								delayTime = 0.8f;
								distance = 2.1f;
							break;


							case ITEM.WeaponTYPE.OneHandHammer:
								
								weaponModel.transform.SetParent(oneHandPos, false);
								
								delayTime = 0.9f;
								distance = 2.1f;
							break;


							case ITEM.WeaponTYPE.TwoHandAxe:
								
								weaponModel.transform.SetParent(hammerPos, false);
								
								delayTime = 1.5f;
								distance = 2.6f;
								break;
								

							case ITEM.WeaponTYPE.TwoHandHammer:
								
								weaponModel.transform.SetParent(hammerPos, false);
								
								delayTime = 2f;
								distance = 2.6f;
								break;

							case ITEM.WeaponTYPE.Spear:
								
								weaponModel.transform.SetParent(spearPos, false);
								
								delayTime = 1.5f;
								distance = 3.1f;
								break;


							case ITEM.WeaponTYPE.Bow:
								
								weaponModel.transform.SetParent(bowPos, false);
								
								delayTime = 1.8f;
								distance = 0.1f;

								// The bow's damage includes the ammo only when arrows are loaded:
								// weapon damage 10 plus arrow damage 4 gives 14. Missing or wrong
								// ammo sets damage to 0.
								if(ammo != null && ammo.type == ITEM.ITEM_TYPE.Ammo) {
									ITEM_AMMO a = (ITEM_AMMO)ammo;
									if(a.aType == ITEM.AmmoTYPE.Arrow) {
										damage += a.damage;
									}
									else {
										damage = 0;
									}
								}
								else {
									damage = 0;
								}
								break;

							case ITEM.WeaponTYPE.Crossbow:
								
								weaponModel.transform.SetParent(crossbowPos, false);
								
								delayTime = 1.8f;
								distance = 0.1f;
								
								if(ammo != null && ammo.type == ITEM.ITEM_TYPE.Ammo) {
									ITEM_AMMO a = (ITEM_AMMO)ammo;
									if(a.aType == ITEM.AmmoTYPE.Bolt) {
										damage += a.damage;
									}
									else {
										damage = 0;
									}
								}
								else {
									damage = 0;
								}
								
								break;

						}

						
						// Parenting with worldPositionStays false still keeps the prefab's own
						// pose, so it is zeroed to sit exactly on the mount.
						weaponModel.transform.localPosition = Vector3.zero;
						weaponModel.transform.localRotation = Quaternion.Euler(Vector3.zero);
						
						
						// The model stays hidden until Used is set true.
						weaponModel.SetActive(false);

					}
					
					
				}
				else {
					// Fist defaults: 0.5 s cooldown, damage 5, tree and stone damage 2, distance
					// 1.6.
					delayTime = 0.5f;

					damage = 5;
					treeDamage = 2;
					stoneDamage = 2;

					distance = 1.6f;
					// This is checked because Awake assigns null before Game.Instance may exist.
					// The weapon branch above reads Game.Instance without a check.
					if(Game.Instance != null)
						Game.Instance.gameUI.weaponButtonSprite.sprite = fistSprite;
				}
			}
		}

		private ITEM				leftHand;
		/// <summary>
		/// Only the item with ID 100001 is treated as a torch and cast to ITEM_TORCH. Any other
		/// item, or null, resets and hides the torch.
		/// </summary>
		public ITEM				 	LeftHand { 
			get {
				return leftHand;
			}
			set {
				leftHand = value;
				
				bool activateFire = (leftHand != null && leftHand.ID == 100001);

				if(activateFire) {
					character.torchScript.ResetTorch((ITEM_TORCH)leftHand);
					character.torch.SetActive(true);
					// Animator layer 1 is mixed in at weight 0.94 and its TakeOut state is
					// restarted from time 0. A weight of 0 below mutes the layer.
					animator.SetLayerWeight(1, 0.94f);
					animator.Play("TakeOut", 1, 0);
				}
				else {
					character.torchScript.ResetTorch(null);
					character.torch.SetActive(false);
					animator.SetLayerWeight(1, 0.0f);
				}
			}
		}
		
		private ITEM				ammo;
		/// <summary>
		/// Recomputes ranged damage for the current right-hand weapon, using the same
		/// weapon-plus-ammo rule as RightHand. Arrow or bolt ammo that does not match the weapon
		/// gives 0. Setting null with a bow or crossbow gives 0. A non-null item that is not ammo
		/// changes nothing.
		/// </summary>
		public ITEM					Ammo	{ 
			get {
				return ammo;
			}
			set {
				ammo = value;

				if(ammo != null && ammo.type == ITEM.ITEM_TYPE.Ammo) {
					ITEM_AMMO a = (ITEM_AMMO)ammo;
					if(a.aType == ITEM.AmmoTYPE.Arrow || a.aType == ITEM.AmmoTYPE.Bolt) {
						if(rightHand != null && rightHand.type == ITEM.ITEM_TYPE.Weapon) {
							ITEM_WEAPON w = (ITEM_WEAPON)rightHand;
							if(w.wType == ITEM.WeaponTYPE.Bow) {
								damage = (a.aType == ITEM.AmmoTYPE.Arrow) ? w.damage + a.damage : 0;
							}
							else if(w.wType == ITEM.WeaponTYPE.Crossbow) {
								damage = (a.aType == ITEM.AmmoTYPE.Bolt) ? w.damage + a.damage : 0;
							}
						}
					}
				}
				else if(ammo == null && rightHand != null && rightHand.type == ITEM.ITEM_TYPE.Weapon) {
					ITEM_WEAPON w = (ITEM_WEAPON)rightHand;
					if(w.wType == ITEM.WeaponTYPE.Bow || w.wType == ITEM.WeaponTYPE.Crossbow) {
						damage = 0;
					}
				}
			}
		}


		// armour
		
		private ITEM				feet;
		/// <summary>
		/// Each armour slot setter stores the item and then resums armour over all four slots.
		/// </summary>
		public ITEM					Feet { 
			get {
				return feet;
			}
			set {
				feet = value;
				ResolveArmour();
			}
		}
		
		private ITEM				legs;
		public ITEM					Legs { 
			get {
				return legs;
			}
			set {
				legs = value;
				ResolveArmour();
			}
		}
		
		private ITEM				body;
		public ITEM					Body { 
			get {
				return body;
			}
			set {
				body = value;
				ResolveArmour();
			}
		}
		
		private ITEM				head;
		public ITEM					Head { 
			get {
				return head;
			}
			set {
				head = value;
				ResolveArmour();
			}
		}
		

		private GameObject			weaponModel;
		public Transform			daggerPos;
		public Transform			oneHandPos;

		public Transform			spearPos;

		public Transform			hammerPos;

		public Transform			bowPos;

		public Transform			bowArrowPos;
		
		public Transform			crossbowPos;
		public Transform			crossbowBoltModelPos;
		public Transform			crossbowBoltShotPos;
		
		public Transform			boomerangPos;

		private GameObject			bowArrowModel;
		private GameObject			crossbowBoltModel;

		private GameObject			boomerangModel;

		/// <summary>
		/// Set only by ReadyToShot. It is cleared when the weapon is taken out and when a bolt is
		/// fired, so the crossbow must be armed again each time.
		/// </summary>
		private bool				readyToShot = false;

		private bool				used;
		/// <summary>
		/// Shows or hides the weapon model and switches the attack UI. True plays the take-out clip
		/// on layer 0 for the current weapon, or the hands clip when the right hand is empty. False
		/// plays "None" and hides the attack button and aim.
		/// </summary>
		public bool					Used {
			get {
				return used;
			}
			set {

				used = value;

				if(weaponModel != null)
					weaponModel.SetActive(used);

				if (used) {

					readyToShot = false;

					// The cast assumes any non-null right-hand item is an ITEM_WEAPON.
					ITEM.WeaponTYPE wType = (rightHand == null) ? ITEM.WeaponTYPE.Hands : ((ITEM_WEAPON)rightHand).wType;
					
					switch(wType)
					{
					case ITEM.WeaponTYPE.Hands:
						animator.Play("TakeOut_Hands", 0, 0);
						break;

					case ITEM.WeaponTYPE.Dagger:
						animator.Play("TakeOut_Dagger", 0, 0);
						break;

					case ITEM.WeaponTYPE.OneHandAxe:
						animator.Play("TakeOut_OneHand", 0, 0);
						break;

					case ITEM.WeaponTYPE.OneHandHammer:
						animator.Play("TakeOut_OneHand", 0, 0);
						break;

					case ITEM.WeaponTYPE.TwoHandAxe:
						animator.Play("TakeOut_Hammer", 0, 0);
						break;

					case ITEM.WeaponTYPE.TwoHandHammer:
						animator.Play("TakeOut_Hammer", 0, 0);
						break;

					case ITEM.WeaponTYPE.Spear:
						animator.Play("TakeOut_Spear", 0, 0);
						break;

					case ITEM.WeaponTYPE.Bow:
						animator.Play("TakeOut_Bow", 0, 0);
						break;

					case ITEM.WeaponTYPE.Crossbow:
						animator.Play("TakeOut_Crossbow", 0, 0);
						break;
					}


					// Only the bow and crossbow show the aim marker and an ammo count on the
					// attack button.
					bool aiming =	wType == ITEM.WeaponTYPE.Bow || 
									wType == ITEM.WeaponTYPE.Crossbow;

					Game.Instance.gameUI.aim.SetActive(aiming);




					Game.Instance.gameUI.attackButtonCountText.gameObject.SetActive(aiming);

					if(aiming) {
						

						switch (wType) {

						case ITEM.WeaponTYPE.Bow:
							// With matching ammo the button shows the stack count and the ammo
							// sprite. Otherwise it shows "0" and an empty-quiver sprite.
							if(ammo != null && ammo.type == ITEM.ITEM_TYPE.Ammo) {
								if(((ITEM_AMMO)ammo).aType == ITEM.AmmoTYPE.Arrow) {
									Game.Instance.gameUI.attackButtonCountText.text = ammo.count.ToString();
									Game.Instance.gameUI.attackButtonSprite.sprite = ITEMS_DB.Instance.items[ammo.num].sprite;
								}
								else {
									Game.Instance.gameUI.attackButtonCountText.text = "0";
									Game.Instance.gameUI.attackButtonSprite.sprite = Resources.Load<Sprite>("Pics/ArrowEmpty");
								}
							}
							else {
								Game.Instance.gameUI.attackButtonCountText.text = "0";
								Game.Instance.gameUI.attackButtonSprite.sprite = Resources.Load<Sprite>("Pics/ArrowEmpty");
							}
							break;

						case ITEM.WeaponTYPE.Crossbow:
							if(ammo != null && ammo.type == ITEM.ITEM_TYPE.Ammo) {
								if(((ITEM_AMMO)ammo).aType == ITEM.AmmoTYPE.Bolt) {
									Game.Instance.gameUI.attackButtonCountText.text = ammo.count.ToString();
									Game.Instance.gameUI.attackButtonSprite.sprite = ITEMS_DB.Instance.items[ammo.num].sprite;
								}
								else {
									Game.Instance.gameUI.attackButtonCountText.text = "0";
									Game.Instance.gameUI.attackButtonSprite.sprite = Resources.Load<Sprite>("Pics/BoltEmpty");
								}
							}
							else {
								Game.Instance.gameUI.attackButtonCountText.text = "0";
								Game.Instance.gameUI.attackButtonSprite.sprite = Resources.Load<Sprite>("Pics/BoltEmpty");
							}
							break;
						}

					}
					else {
						// Melee weapons reuse the sprite that the RightHand setter placed on the
						// weapon button.
						Game.Instance.gameUI.attackButtonSprite.sprite = Game.Instance.gameUI.weaponButtonSprite.sprite;
					}

					Game.Instance.gameUI.attackButtonSprite.gameObject.SetActive(true);

				}
				else {
					animator.Play("None", 0, 0);
					Game.Instance.gameUI.attackButtonSprite.gameObject.SetActive(false);
					Game.Instance.gameUI.aim.SetActive(false);
				}
			}
		}


		void Awake()
		{
			// Assigning through the property applies the fist stats and sprite before any other
			// code runs.
			RightHand = null;
		}

		void Start ()
		{
		
		}

		/// <summary>
		/// Remaining cooldown in seconds. Attack works only once this is at or below 0.
		/// </summary>
		private float delayTimer;

		/// <summary>
		/// Cooldown length set by RightHand for the equipped weapon and copied into delayTimer on
		/// each attack.
		/// </summary>
		private float delayTime;

		#region Weapons Attack Params.

		public int damage;

		public int treeDamage;

		public int stoneDamage;

		public int armour;

		public float distance;


		#endregion

		void Update ()
		{
			// The cooldown only counts down while the game is in its Game state, so it freezes in
			// any other state.
			if(Game.Instance.state == Game.GameState.Game) {

				if(delayTimer > 0) {
					delayTimer -= Time.deltaTime;
				}
			}
		}

		/// <summary>
		/// резолв брони по всем элементам для воина.
		/// </summary>
		public void ResolveArmour() {
			// Broken pieces add nothing. For example, feet 3, body 10 but broken and head 5 give
			// armour 8. Each slot that is not empty is cast to ITEM_ARMOUR.
			int total = 0;
			if(feet != null) {
				ITEM_ARMOUR a = (ITEM_ARMOUR)feet;
				total += a.broken ? 0 : a.armour;
			}

			if(legs != null) {
				ITEM_ARMOUR a = (ITEM_ARMOUR)legs;
				total += a.broken ? 0 : a.armour;
			}

			if(body != null) {
				ITEM_ARMOUR a = (ITEM_ARMOUR)body;
				total += a.broken ? 0 : a.armour;
			}

			if(head != null) {
				ITEM_ARMOUR a = (ITEM_ARMOUR)head;
				total += a.broken ? 0 : a.armour;
			}

			armour = total;
		}

		/// <summary>
		/// Nothing happens unless the weapon is out (used) and the cooldown has expired.
		/// </summary>
		public void Attack()
		{
			if(used) {
				if(delayTimer <= 0f) {

					if(rightHand != null && rightHand.type == ITEM.ITEM_TYPE.Weapon) {
						ITEM_WEAPON weapon = (ITEM_WEAPON)rightHand;
						switch(weapon.wType) {
						case ITEM.WeaponTYPE.Dagger:
							// Random.Range(0f, 1f) > 0.5f picks between the two attack clips with
							// about even odds.
							animator.Play(Random.Range(0f, 1f) > 0.5f ? "Attack_1_Dagger" : "Attack_2_Dagger", 0, 0);
							delayTimer = delayTime;

						break;
						case ITEM.WeaponTYPE.OneHandAxe:
							animator.Play(Random.Range(0f, 1f) > 0.5f ? "Attack_1_OneHand" : "Attack_2_OneHand", 0, 0);
							delayTimer = delayTime;

						break;
						case ITEM.WeaponTYPE.OneHandHammer:
							animator.Play(Random.Range(0f, 1f) > 0.5f ? "Attack_1_OneHand" : "Attack_2_OneHand", 0, 0);
							delayTimer = delayTime;
							
						break;
						case ITEM.WeaponTYPE.TwoHandAxe:
							animator.Play("Attack_Hammer", 0, 0);
							delayTimer = delayTime;
							break;

						case ITEM.WeaponTYPE.TwoHandHammer:
							animator.Play("Attack_Hammer", 0, 0);
							delayTimer = delayTime;
							break;
						
						case ITEM.WeaponTYPE.Spear:
							animator.Play("Attack_Spear", 0, 0);
							delayTimer = delayTime;
						break;
					
						case ITEM.WeaponTYPE.Bow:
							// The bow attacks only with arrows loaded. It starts the cooldown and
							// places a fresh arrow model on bowArrowPos, replacing any held
							// projectile, and Shot then launches that model.
							if(ammo != null && ammo.type == ITEM.ITEM_TYPE.Ammo && ((ITEM_AMMO)ammo).aType == ITEM.AmmoTYPE.Arrow) {
								animator.Play("Attack_Bow", 0, 0);
								delayTimer = delayTime;
		
								DeleteArrows();
								bowArrowModel = Instantiate(Resources.Load<GameObject>(((ITEM_AMMO)ammo).model));
								bowArrowModel.transform.SetParent(bowArrowPos, false);
								bowArrowModel.transform.localPosition = Vector3.zero;
								bowArrowModel.transform.localRotation = Quaternion.Euler(Vector3.zero);
							}
						
						break;
						
						case ITEM.WeaponTYPE.Crossbow:
								// The crossbow fires at once through Shot and does not start the
								// cooldown here. readyToShot and the need for a new bolt limit
								// repeat shots instead.
								Shot();
						
						break;
						}
					}
					else {
						if(leftHand == null) {
							animator.Play(Random.Range(0f, 1f) > 0.5f ? "Attack_1_Hands" : "Attack_2_Hands", 0, 0);
						}
						else {
							// When the left hand holds something, only the first hands clip is
							// used.
							animator.Play("Attack_1_Hands", 0, 0);
						}
						delayTimer = delayTime;
					}
				}
			}
		}

		/// <summary>
		/// Destroys whichever held projectile models currently exist, so a new one never stacks on
		/// an old one.
		/// </summary>
		void DeleteArrows() {
			if(bowArrowModel != null)
				Destroy(bowArrowModel);
			
			if(crossbowBoltModel != null)
				Destroy(crossbowBoltModel);
			
			if(boomerangModel != null)
				Destroy(boomerangModel);
		}

		public void Shot()
		{
			// Launches the arrow model that Attack prepared. If no model is held, nothing happens.
			if(rightHand != null && rightHand.type == ITEM.ITEM_TYPE.Weapon && ((ITEM_WEAPON)rightHand).wType == ITEM.WeaponTYPE.Bow) {
				if(bowArrowModel != null) {
					// The projectile gets a light Rigidbody with isKinematic and useGravity both
					// set true, and an Arrow component configured with lifetime, layers and the
					// current damage.
					var arrowBody = bowArrowModel.AddComponent<Rigidbody>();
					arrowBody.mass = 0.1f;
					arrowBody.isKinematic = arrowBody.useGravity = true;

					Arrow arrow 	= bowArrowModel.AddComponent<Arrow>();

					arrow.lifeTime 			= 10f;
					arrow.enemyLayer 			= 15;
					arrow.collisionLayers 		= new int[]{11, 12, 13, 14, 15};
					arrow.damage 				= damage;
					// The projectile prefab must have at least one child, or GetChild(0) throws.
					arrow.child 				= bowArrowModel.transform.GetChild(0).gameObject;
					arrow.trail 				= bowArrowModel.GetComponent<TrailRenderer>();
						
					// Launch velocity is the camera's forward direction scaled by the character's
					// arrowVelocity.
					arrow.StartArrow(Camera.main.transform.forward * character.arrowVelocity);

					// detach from body
					bowArrowModel.transform.parent = null;
					bowArrowModel = null;

					UISounds.PlaySound("attack");

					// When the count does not exceed 1 the stack is dropped and the empty sprite
					// is shown, so the next Attack finds no ammo.
					if(ammo.count > 1) {
						ammo.count--;
						Game.Instance.gameUI.attackButtonCountText.text = ammo.count.ToString();
					}
					else {
						DeleteArrows();
						ammo = null;

						Game.Instance.gameUI.attackButtonCountText.text = "0";
						Game.Instance.gameUI.attackButtonSprite.sprite = Resources.Load<Sprite>("Pics/ArrowEmpty");
					}
				}
			}
			else if(rightHand != null && rightHand.type == ITEM.ITEM_TYPE.Weapon && ((ITEM_WEAPON)rightHand).wType == ITEM.WeaponTYPE.Crossbow) {
				// Fires only after Reload has spawned a bolt and ReadyToShot has armed it. The
				// bolt is detached and moved to the world pose of crossbowBoltShotPos before
				// launch.
				if(readyToShot && crossbowBoltModel != null) {
					readyToShot = false;

					crossbowBoltModel.transform.parent = null;
					crossbowBoltModel.transform.position = crossbowBoltShotPos.position;
					crossbowBoltModel.transform.rotation = crossbowBoltShotPos.rotation;

					var boltBody = crossbowBoltModel.AddComponent<Rigidbody>();
					boltBody.mass = 0.1f;
					boltBody.isKinematic = boltBody.useGravity = true;
					
					Arrow bolt 	= crossbowBoltModel.AddComponent<Arrow>();
					
					bolt.lifeTime 			= 10f;
					bolt.enemyLayer 			= 15;
					bolt.collisionLayers 		= new int[]{11, 12, 13, 14, 15};
					bolt.damage 				= damage;
					bolt.child 				= crossbowBoltModel.transform.GetChild(0).gameObject;
					bolt.trail 				= crossbowBoltModel.GetComponent<TrailRenderer>();
					
					// Bolt speed comes from PlayerController.Instance, while the bow uses the
					// character field.
					bolt.StartArrow(Camera.main.transform.forward * PlayerController.Instance.boltVelocity);

					crossbowBoltModel = null;

					animator.Play("Attack_Crossbow", 0, 0);

					UISounds.PlaySound("attack");

					// Same stack rule as the bow: one shot uses one unit, and the last unit clears
					// the ammo and shows the empty bolt sprite.
					if(ammo.count > 1) {
						ammo.count--;
						Game.Instance.gameUI.attackButtonCountText.text = ammo.count.ToString();
					}
					else {
						DeleteArrows();
						ammo = null;
						
						Game.Instance.gameUI.attackButtonCountText.text = "0";
						Game.Instance.gameUI.attackButtonSprite.sprite = Resources.Load<Sprite>("Pics/BoltEmpty");
					}
				}
			}
		}

		/// <summary>
		/// Clears any held projectile first. For a crossbow with bolts loaded, it then spawns a
		/// bolt model at crossbowBoltModelPos. This method reads rightHand.type without a null
		/// check, so it expects a right-hand item.
		/// </summary>
		public void Reload()
		{
			DeleteArrows();

			if(rightHand.type == ITEM.ITEM_TYPE.Weapon && ((ITEM_WEAPON)rightHand).wType == ITEM.WeaponTYPE.Crossbow) {
				if(ammo != null && ammo.type == ITEM.ITEM_TYPE.Ammo && ((ITEM_AMMO)ammo).aType == ITEM.AmmoTYPE.Bolt) {
					crossbowBoltModel = Instantiate(Resources.Load<GameObject>(((ITEM_AMMO)ammo).model));
					crossbowBoltModel.transform.SetParent(crossbowBoltModelPos, false);
					crossbowBoltModel.transform.localPosition = Vector3.zero;
					crossbowBoltModel.transform.localRotation = Quaternion.Euler(Vector3.zero);
				}
			}
		}

		/// <summary>
		/// Arms the crossbow only when a bolt model is present. For any other weapon readyToShot is
		/// left unchanged.
		/// </summary>
		public void ReadyToShot()
		{
			if(rightHand != null && rightHand.type == ITEM.ITEM_TYPE.Weapon && ((ITEM_WEAPON)rightHand).wType == ITEM.WeaponTYPE.Crossbow) {
				readyToShot = crossbowBoltModel != null;
			}
		}

		/// <summary>
		/// Passes the hit on to the PlayerController singleton.
		/// </summary>
		public void HitTarget() {
			PlayerController.Instance.HitTarget();
		}
	}
}
