/*
 * Runs the first-person player in a survival game. It keeps health, satiety and oxygen, writes
 * each change to the game UI, and switches between modes that decide which buttons show and what
 * runs on each physics step. Update runs every frame while the game state is Game: it syncs button
 * visibility and the movement lock, drains or refills oxygen against waterHeight, and once per
 * second applies hunger and suffocation damage. FixedUpdate hands off to the look-at scan, to
 * Building.Instance or to the craft countdown. The scan remembers the container or building in
 * view, so the action and destroy buttons act on it, and HitTarget damages what the same sphere
 * cast finds, adds the resulting resources and wears the weapon. Start reads Game.Instance.gameUI
 * and Building.Instance, so both must already be set by then.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;

namespace Survival
{
    /// <summary>
    /// Implements HitableObject through GetHit, the same interface HitTarget uses to damage
    /// whatever it hits on the enemies layer.
    /// </summary>
    public class PlayerController : MonoBehaviour, HitableObject
    {
        /// <summary>
        /// Common allows attacking and runs the look-at scan. Building hands each physics step to
        /// Building.Instance. Craft locks movement and runs the craft timer. Battle has no
        /// FixedUpdate branch, and Update treats it like any other mode that is not Common.
        /// </summary>
        public enum PlayerMode { Common, Battle, Building, Craft}

        /// <summary>
        /// Set in Awake so other scripts and this class's own methods can reach the player. If a
        /// second instance wakes later, its Awake overwrites this one.
        /// </summary>
        public static PlayerController Instance;

        /// <summary>
        /// Set only by Death. Once true, Update skips all input and stat handling and GetHit
        /// ignores damage.
        /// </summary>
        private bool isDead = false;
        /// <summary>
        /// True while the last value given to Satiety was zero or below. Each one-second tick then
        /// removes 5% of maxHealth.
        /// </summary>
        private bool isHungry = false;
        /// <summary>
        /// True while the last value given to Oxygen was zero or below. Each one-second tick then
        /// removes 10% of maxHealth.
        /// </summary>
        private bool isGipoxy = false;
        /// <summary>
        /// Seconds counted down after death, while the state is Action, before Game.Instance.Lose
        /// is called.
        /// </summary>
        private float endDelay = 3f;


        /// <summary>
        /// World Y height. While the player's transform is below it, oxygen drains and the level is
        /// flagged as under water.
        /// </summary>
        public float waterHeight;
        public FirstPersonController fps;
        public float maxHealth;
        private float _health;
        /// <summary>
        /// Computes the change against the old value before clamping. Any set at or below zero
        /// triggers Death. The value is clamped to 0..maxHealth and cached as a fraction, the bar
        /// is updated, and the damage overlay rises only when health went down.
        /// </summary>
        public float Health
        {
            get { return _health; }
            set
            {
                // Taken from the unclamped value, so an overkill counts in full. For example, with
                // health at 10, setting it to -20 gives a change of -30.
                float healthChange = value - _health;

                // Runs on every set at or below zero, including repeated hits after death. Death
                // only sets the game state and isDead.
                if (value <= 0)
                {
                    Death();
                }

                _health = Mathf.Clamp(value, 0f, maxHealth);
                relativeHeath = _health / maxHealth;

                Game.Instance.gameUI.healthBar.fillAmount = relativeHeath;

                // Below 30% of maxHealth the bar's highlight object and its tweener turn on. Both
                // turn off again once health is back at 30% or more.
                Game.Instance.gameUI.healthBarHighlight.SetActive(relativeHeath < 0.3f);
                Game.Instance.gameUI.healthBarTweener.Enabled = relativeHeath < 0.3f;

                if (healthChange < 0)
                {
                    // Each hit raises the overlay by five times the fraction of maxHealth lost.
                    // Its floor is max(0, 0.5 - relative health), so low health keeps it partly
                    // visible. For example, with maxHealth 100, alpha 0 and health going from 80
                    // to 70: the change is -10, 0.1 × 5 adds 0.5, and the floor is 0, so alpha
                    // becomes 0.5.
                    redRectAlpha = Mathf.Clamp(redRectAlpha - (healthChange / maxHealth) * 5f, Mathf.Max(0f, 0.5f - relativeHeath), 1f);
                    Game.Instance.gameUI.redRect.color = new Color(1f, 1f, 1f, redRectAlpha);
                }
            }
        }

        /// <summary>
        /// Opacity of the red damage overlay. The Health setter raises it, and UpdateRedRect fades
        /// it toward the floor tied to missing health.
        /// </summary>
        private float redRectAlpha = 0f;
        /// <summary>
        /// Health as a 0..1 fraction, cached for the overlay floor in the setter and in
        /// UpdateRedRect.
        /// </summary>
        private float relativeHeath = 1f;

        private float _satiety;
        private float relativeSatiety = 1f;
        /// <summary>
        /// Satiety runs on a 0..100 scale. isHungry is decided from the requested value before
        /// clamping, so any positive value clears it. The bar fill is satiety × 0.01, and the
        /// highlight turns on below 35.
        /// </summary>
        public float Satiety
        {
            get { return _satiety; }
            set
            {
                if (value <= 0f)
                {
                    isHungry = true;
                }
                else
                {
                    isHungry = false;
                }

                _satiety = Mathf.Clamp(value, 0f, 100f);
                relativeSatiety = _satiety * 0.01f;

                Game.Instance.gameUI.satietyBar.fillAmount = relativeSatiety;

                Game.Instance.gameUI.satietyBarHighlight.SetActive(relativeSatiety < 0.35f);
                Game.Instance.gameUI.satietyBarTweener.Enabled = relativeSatiety < 0.35f;
            }
        }

        private float _oxygen;
        /// <summary>
        /// Oxygen is capped at 20. Update removes 1 per second under water and adds 4 per second
        /// above it, so a full supply lasts 20 seconds submerged and refills from zero in 5
        /// seconds. isGipoxy is decided from the requested value before clamping.
        /// </summary>
        public float Oxygen
        {
            get { return _oxygen; }
            set
            {
                if (value <= 0f)
                {
                    isGipoxy = true;
                }
                else
                {
                    isGipoxy = false;
                }

                _oxygen = Mathf.Clamp(value, 0f, 20f);
   
                // The bar appears as soon as oxygen drops below 19.9 and hides at 19.9 or above,
                // just before the refill reaches 20. The activeSelf checks avoid calling SetActive
                // again with the state the bar already has.
                if (_oxygen < 19.9f)
                {
                    if (!Game.Instance.gameUI.oxygenBarGO.activeSelf)
                    {
                        Game.Instance.gameUI.oxygenBarGO.SetActive(true);
                    }
                }
                else
                {
                    if (Game.Instance.gameUI.oxygenBarGO.activeSelf)
                    {
                        Game.Instance.gameUI.oxygenBarGO.SetActive(false);
                    }
                }
                float relativeOxygen = _oxygen / 20f;
                Game.Instance.gameUI.oxygenBar.fillAmount = relativeOxygen;
            }
        }

        /// <summary>
        /// Collects frame time. Once it passes one second, Update applies one stat tick and
        /// subtracts 1, keeping the remainder.
        /// </summary>
        private float statsIncTimer = 0f;

        /// <summary>
        /// Starts as Common in Start. It changes only through CraftItem, StartBuilding, CancelCraft
        /// and CancelBuilding.
        /// </summary>
        private PlayerMode mode;

        /// <summary>
        /// Provides Used, the damage values, distance and the two hand slots that the weapon button
        /// and HitTarget read and change.
        /// </summary>
        public Weapons weapons;
        public float arrowVelocity;
        public float boltVelocity;
        public float boomerangVelocity;
        /// <summary>
        /// Set and cleared by the pointer-down and pointer-up entries made in Start. Update calls
        /// Attack every frame while it is true in Common mode, and clears it in any other mode or
        /// game state.
        /// </summary>
        private bool isAttack = false;
        private EventTrigger.Entry attackBeginButtonEntry;
        private EventTrigger.Entry attackEndButtonEntry;

        /// <summary>
        /// Layer indices, not masks. Start combines them into layerMask, and UpdateCommonMode and
        /// HitTarget compare a hit collider's layer against each one.
        /// </summary>
        public int enemiesLayer;
        public int treesLayer;
        public int stonesLayer;
        public int containerLayer;
        public int buildingsLayer;
        /// <summary>
        /// Bit mask with one bit for each of the five layers above. Both sphere casts use it.
        /// </summary>
        private int layerMask = 0;

        /// <summary>
        /// Its position, forward direction and radius define the sphere cast: 2 units long for the
        /// look-at scan, weapons.distance long in HitTarget.
        /// </summary>
        public SphereCollider sphereForCast;

        /// <summary>
        /// Remembered targets for the action and destroy buttons. The scan overwrites them when it
        /// finds a new one but never clears them when nothing is in view. Only DestroyBuilding
        /// resets currentBuilding.
        /// </summary>
        private GameObject currentContainer;
        private GameObject currentBuilding;

        /// <summary>
        /// Set by other code. While bowTargetLabelTimer is positive and nothing else is in view,
        /// the scan shows this animal's health label.
        /// </summary>
        [HideInInspector]
        public Animal bowTarget;
        [HideInInspector]
        public float bowTargetLabelTimer = 0f;


        public CharacterInventory inventory;

        /// <summary>
        /// Crafting state. craftTimer is the seconds left on the current unit, craftingItemCount is
        /// the number of units requested, and craftingItemNum is the number already delivered.
        /// </summary>
        float craftTimer = 0f;
        CraftingItem craftingItem;
        int craftingItemCount;
        int craftingItemNum;
        /// <summary>
        /// Set by the rewarded-ad callback. The next craft step then delivers every remaining unit
        /// at once.
        /// </summary>
        public bool skipCraft = false;

        public GameObject torch;
        /// <summary>
        /// Put out on every frame spent under water. Its TimeValue feeds the torch button fill
        /// during the scan.
        /// </summary>
        public Torch torchScript;

        /// <summary>
        /// One on-screen button whose Type selects which of the four callbacks given in Start it
        /// runs.
        /// </summary>
        ActionButton actionButton;

        /// <summary>
        /// Invoked by OpenContainer and UseBonfire only when assigned. While null, those buttons do
        /// nothing.
        /// </summary>
        public UnityEngine.Events.UnityAction<Container, bool> openContaierAction;
        public UnityEngine.Events.UnityAction useBonfireAction;

        private void Awake()
        {
            // Set in Awake, before any Start, so other scripts' Start methods can already use
            // Instance.
            Instance = this;
        }

        // Use this for initialization
        void Start()
        {
            // The attack button is held rather than clicked, so pointer-down and pointer-up
            // entries are added to its EventTrigger to set and clear isAttack.
            attackBeginButtonEntry = new EventTrigger.Entry();
            attackBeginButtonEntry.eventID = EventTriggerType.PointerDown;
            attackBeginButtonEntry.callback.AddListener((eventData) => { isAttack = true; });
            Game.Instance.gameUI.attackButton.triggers.Add(attackBeginButtonEntry);

            attackEndButtonEntry = new EventTrigger.Entry();
            attackEndButtonEntry.eventID = EventTriggerType.PointerUp;
            attackEndButtonEntry.callback.AddListener((eventData) => { isAttack = false; });
            Game.Instance.gameUI.attackButton.triggers.Add(attackEndButtonEntry);

            Game.Instance.gameUI.weaponButton.onClick.AddListener(OnWeaponButton);

            // The build button is wired straight to Building.Instance.OK. It is visible only in
            // Building mode.
            Game.Instance.gameUI.buildButton.onClick.AddListener(Building.Instance.OK);

            Game.Instance.gameUI.bagButton.onClick.AddListener(OnOpenBagButton);

            // The callbacks are passed in this order: container, bonfire, harvest, door. The scan
            // picks among them by setting actionButton.Type.
            actionButton = new ActionButton(Game.Instance.gameUI.actionButtonSprite,
                                            Game.Instance.gameUI.actionButton,
                                            OpenContainer, UseBonfire, Harvest, UseDoor);

            Game.Instance.gameUI.destroingButton.onClick.AddListener(DestroyBuilding);

            Game.Instance.gameUI.healthButton.onClick.AddListener(OnHealthButton);
            Game.Instance.gameUI.satietyButton.onClick.AddListener(OnSatietyButton);
            Game.Instance.gameUI.skipCraftButton.onClick.AddListener(OnSkipCraftButton);
            // Shift binds tighter than OR, so each layer index becomes one bit. For example,
            // layers 8 and 9 give 256 | 512 = 768.
            layerMask = 1 << enemiesLayer | 1 << treesLayer | 1 << stonesLayer | 1 << containerLayer | 1 << buildingsLayer;

            mode = PlayerMode.Common;
        }

        void Update()
        {
            // Everything in this branch runs only in the Game state. After Death the state becomes
            // Action, and the end-delay block further down takes over.
            if (Game.Instance.state == Game.GameState.Game)
            {
                if (!isDead)
                {
                    // Attack is called every frame while the button is held.
                    if (isAttack && mode == PlayerMode.Common)
                    {
                        Attack();
                    }

                    // The attack button exists only in Common mode. Both checks read activeSelf
                    // first, so SetActive is called only when the state has to change.
                    if (!Game.Instance.gameUI.attackButton.gameObject.activeSelf && mode == PlayerMode.Common)
                    {
                        Game.Instance.gameUI.attackButton.gameObject.SetActive(true);
                    }
                    if (Game.Instance.gameUI.attackButton.gameObject.activeSelf && mode != PlayerMode.Common)
                    {
                        Game.Instance.gameUI.attackButton.gameObject.SetActive(false);
                    }
                    // second action button
                    if (Game.Instance.gameUI.actionButton.gameObject.activeSelf && mode != PlayerMode.Common)
                    {
                        // This only hides the button. UpdateCommonMode decides when to show it.
                        Game.Instance.gameUI.actionButton.gameObject.SetActive(false);
                    }
                    // Drops a held attack when the mode changes, so returning to Common does not
                    // resume attacking without a new press.
                    if (isAttack && mode != PlayerMode.Common)
                    {
                        isAttack = false;
                    }

                    // OK button
                    if (!Game.Instance.gameUI.buildButton.gameObject.activeSelf && mode == PlayerMode.Building)
                    {
                        Game.Instance.gameUI.buildButton.gameObject.SetActive(true);
                    }
                    if (Game.Instance.gameUI.buildButton.gameObject.activeSelf && mode != PlayerMode.Building)
                    {
                        Game.Instance.gameUI.buildButton.gameObject.SetActive(false);
                    }

                    // move off in craft mode
                    if (mode == PlayerMode.Craft && !fps.locked)
                    { 
                        // fps.locked stops movement. CraftItem also sets it, and this keeps it
                        // matched to the mode each frame, unlocking as soon as the mode leaves
                        // Craft.
                        fps.locked = true;
                    }
                    if (mode != PlayerMode.Craft && fps.locked)
                    {
                        fps.locked = false;
                    }

                    //cancel button
                    if (!Game.Instance.gameUI.сancelButton.gameObject.activeSelf)
                    {
                        // Shown in Building and Craft modes. StartBuilding or CraftItem has
                        // already attached the matching listener.
                        if (mode == PlayerMode.Building || mode == PlayerMode.Craft)
                        {
                            Game.Instance.gameUI.сancelButton.gameObject.SetActive(true);
                        }
                    }
                    // Hidden in every other mode.
                    if (Game.Instance.gameUI.сancelButton.gameObject.activeSelf && mode != PlayerMode.Building && mode != PlayerMode.Craft)
                    {
                        Game.Instance.gameUI.сancelButton.gameObject.SetActive(false);
                    }

                    // oxygen
                    if (transform.position.y < waterHeight)
                    {
                        // Drains one unit per second of frame time until zero. The torch is put
                        // out on each frame spent below waterHeight.
                        if (_oxygen > 0f)
                        {
                            Oxygen -= Time.deltaTime;
                        }
                        // Level is told every frame whether the player is under water.
                        Level.Instance.UnderWater = true;
                        torchScript.Extinguish();
                    }
                    else
                    {
                        if (_oxygen < 20f)
                        {
                            // Refills at four units per second until the cap of 20.
                            Oxygen += 4f * Time.deltaTime;
                        }
                        Level.Instance.UnderWater = false;
                    }

                    // Uses greater-than and subtracts only 1, so a long frame that pushes the
                    // timer to 3.2 gives one tick now and one on each following frame until the
                    // remainder is under 1. With maxHealth 100, hunger costs 5 and suffocation 10
                    // per tick, both together 15. Otherwise 0.444 is regained, about 225 ticks
                    // from zero to full.
                    if (statsIncTimer > 1f)
                    {
                        if (isHungry)
                        {
                            Health -= 0.05f * maxHealth;
                        }

                        if (isGipoxy)
                        {
                            Health -= 0.1f * maxHealth;
                        }
                        
                        if (!isHungry && !isGipoxy)
                        {
                            Health += 0.00444444f * maxHealth;
                        }

                        // Satiety falls by a third each second, so it goes from 100 to zero in 300
                        // ticks.
                        Satiety -= 0.3333333f;

                        statsIncTimer -= 1f;
                    }
                    else
                    {
                        statsIncTimer += Time.deltaTime;
                    }
                }

                // Runs even after death, so the overlay keeps fading while the end delay counts
                // down.
                UpdateRedRect(Time.deltaTime);
            }
            else if (isAttack)
            {
                // Releasing the button is missed outside the Game state, so the held attack is
                // cleared here.
                isAttack = false;
            }

            if (Game.Instance.state == Game.GameState.Action && isDead)
            {
                // Counts down endDelay, then calls Lose once. Destroy(this) removes only this
                // component, so Update stops running and Lose is not repeated.
                if (endDelay < 0)
                {
                    Game.Instance.Lose();
                    Destroy(this);
                }
                else
                {
                    endDelay -= Time.deltaTime;
                }
            }
        }

        void FixedUpdate()
        {
            // Runs per physics step and only in the Game state. Battle mode falls through the
            // switch and does nothing.
            if (Game.Instance.state == Game.GameState.Game)
            {
                switch (mode)
                {
                    case PlayerMode.Common:
                        UpdateCommonMode();
                        break;
                    case PlayerMode.Building:

                        Building.Instance.UpdateBuilding();
                        break;
                    case PlayerMode.Craft:
                        UpdateCraftMode();
                        break;
                }
            }
        }

        public void OnFPSMove()
        {
        }

        public void OnFPSRotation()
        {
        }

        /// <summary>
        /// Runs each physics step in Common mode. It looks for something to label in this order:
        /// the aimed sphere cast, then a body-height capsule cast for containers, then the bow
        /// target, and otherwise SetNone. hasNotNone records whether a label was set. The action
        /// and destroy buttons are hidden at the end unless a branch enabled them during this step.
        /// </summary>
        void UpdateCommonMode()
        {
            Ray sphereRay = new Ray(sphereForCast.transform.position, sphereForCast.transform.forward);
            RaycastHit sphereHit = new RaycastHit();


            // Both the sphere cast and the capsule cast reach 2 units.
            const float maxDist = 2f;
            bool hasNotNone = false;

            bool actionButtonIsEnable = false;
            bool destroingButtonIsEnable = false;

            // Hits only colliders on the five layers in layerMask and reports the first one along
            // the ray.
            if (Physics.SphereCast(sphereRay, sphereForCast.radius, out sphereHit, maxDist, layerMask))
            {
                // sphereCast
                if (sphereHit.collider.gameObject.layer == enemiesLayer)
                {
                    // Enemies are found through the collider's attached Rigidbody, so the Animal
                    // component may sit higher than the collider. Without a Rigidbody or an
                    // Animal, nothing is labelled and the fallbacks below still run.
                    Animal enemy = sphereHit.collider.attachedRigidbody != null ? sphereHit.collider.attachedRigidbody.gameObject.GetComponent<Animal>() : null;
                    if (enemy != null)
                    {
                        hasNotNone = true;
                        Game.Instance.gameUI.objectLabel.SetEnemy(enemy.Health / enemy.maxHealth, enemy.name);
                    }
                }

                else if (sphereHit.collider.gameObject.layer == treesLayer)
                {
                    Tree tree = sphereHit.collider.gameObject.GetComponent<Tree>();
                    if (tree != null)
                    {
                        hasNotNone = true;
                        // Clamp01 keeps the label fill in 0..1 even if durability falls outside
                        // 0..max.
                        Game.Instance.gameUI.objectLabel.SetTree(Mathf.Clamp01(tree.instance.durability / tree.instance.maxDurability), tree.instance.name);
                    }
                }

                else if (sphereHit.collider.gameObject.layer == stonesLayer)
                {
                    Stone stone = sphereHit.collider.gameObject.GetComponent<Stone>();
                    if (stone != null)
                    {
                        hasNotNone = true;
                        Game.Instance.gameUI.objectLabel.SetStone(Mathf.Clamp01(stone.instance.durability / stone.instance.maxDurability), stone.instance.name);
                    }
                }

                else if (sphereHit.collider.gameObject.layer == containerLayer)
                {
                    Container container = sphereHit.collider.gameObject.GetComponent<Container>();
                    if (container != null)
                    {
                        // Stored for OpenContainer, which the Hand-type action button calls.
                        currentContainer = sphereHit.collider.gameObject;

                        if (!Game.Instance.gameUI.actionButton.gameObject.activeSelf)
                        {
                            Game.Instance.gameUI.actionButton.gameObject.SetActive(true);
                        }

                        actionButton.Type = ActionButton.ActionButtonType.Hand;

                        actionButtonIsEnable = true;

                        hasNotNone = true;

                        Game.Instance.gameUI.objectLabel.SetContainer(container.name);
                    }
                }
                else if (sphereHit.collider.gameObject.layer == buildingsLayer)
                {
                    // A building is always labelled and always enables the destroy button,
                    // whatever its tag. The tag then decides the action button.
                    hasNotNone = true;
                    currentBuilding = sphereHit.collider.gameObject;
                    destroingButtonIsEnable = true;

                    if (!Game.Instance.gameUI.destroingButton.gameObject.activeSelf)
                    {
                        Game.Instance.gameUI.destroingButton.gameObject.SetActive(true);
                    }

                    // The label shows the tag in upper case. Only the garden passes a progress
                    // fraction; all the others pass 0.
                    if (sphereHit.collider.gameObject.tag == "Bonfire")
                    {
                        Game.Instance.gameUI.objectLabel.SetBuilding(0f, sphereHit.collider.gameObject.tag.ToUpper());

                        if (!Game.Instance.gameUI.actionButton.gameObject.activeSelf)
                        {
                            Game.Instance.gameUI.actionButton.gameObject.SetActive(true);
                        }

                        actionButton.Type = ActionButton.ActionButtonType.Bonfire;

                        actionButtonIsEnable = true;
                    }
                    else if (sphereHit.collider.gameObject.tag == "Garden")
                    {
                        Garden garden = sphereHit.collider.gameObject.GetComponent<Garden>();
                        if (garden != null)
                        {
                            // For example, a timer of 30 with a growthTime of 60 shows 0.5. The
                            // harvest action is offered only once IsEnd is true.
                            float growthFraction = garden.timer / garden.growthTime;
                            Game.Instance.gameUI.objectLabel.SetBuilding(growthFraction, sphereHit.collider.gameObject.tag.ToUpper());
                            if (garden.IsEnd)
                            {
                                if (!Game.Instance.gameUI.actionButton.gameObject.activeSelf)
                                {
                                    Game.Instance.gameUI.actionButton.gameObject.SetActive(true);
                                }

                                actionButton.Type = ActionButton.ActionButtonType.Pumpkin;

                                actionButtonIsEnable = true;
                            }
                        }
                        else
                        {
                            if (Game.Instance.gameUI.actionButton.gameObject.activeSelf)
                            {
                                Game.Instance.gameUI.actionButton.gameObject.SetActive(false);
                            }
                            Game.Instance.gameUI.objectLabel.SetBuilding(0f, sphereHit.collider.gameObject.tag.ToUpper());
                        }
                    }
                    else if (sphereHit.collider.gameObject.tag == "Door")
                    {
                        // Door looks up the component on the parent of the hit collider, the same
                        // place UseDoor looks, so the two stay consistent.
                        Door door = sphereHit.collider.gameObject.transform.parent != null ?
                                        sphereHit.collider.gameObject.transform.parent.GetComponent<Door>() : null;

                        if (door != null)
                        {
                            if (!Game.Instance.gameUI.actionButton.gameObject.activeSelf)
                            {
                                Game.Instance.gameUI.actionButton.gameObject.SetActive(true);
                            }

                            actionButtonIsEnable = true;

                            actionButton.Type = ActionButton.ActionButtonType.Door;
                        }
                        else
                        {
                            if (Game.Instance.gameUI.actionButton.gameObject.activeSelf)
                            {
                                Game.Instance.gameUI.actionButton.gameObject.SetActive(false);
                            }
                        }
                        Game.Instance.gameUI.objectLabel.SetBuilding(0f, sphereHit.collider.gameObject.tag.ToUpper());
                    }
                    else
                    {
                        if (Game.Instance.gameUI.actionButton.gameObject.activeSelf)
                        {
                            Game.Instance.gameUI.actionButton.gameObject.SetActive(false);
                        }

                        Game.Instance.gameUI.objectLabel.SetBuilding(0f, sphereHit.collider.gameObject.tag.ToUpper());
                    }
                }
            }

            // Runs only when the sphere cast labelled nothing. It sweeps a capsule 3 units tall
            // with radius 0.5 along the player's forward, against the container layer only, and
            // catches containers in front of the body that the aimed cast missed.
            if (!hasNotNone && Physics.CapsuleCast(transform.position - 1.5f * Vector3.up, transform.position + 1.5f * Vector3.up, 0.5f, transform.forward, out sphereHit, maxDist, 1 << containerLayer))
            {
                Container container = sphereHit.collider.gameObject.GetComponent<Container>();
                if (container != null)
                {
                    if (!Game.Instance.gameUI.actionButton.gameObject.activeSelf)
                    {
                        Game.Instance.gameUI.actionButton.gameObject.SetActive(true);
                    }

                    hasNotNone = true;

                    Game.Instance.gameUI.objectLabel.SetContainer(container.name);

                    actionButtonIsEnable = true;

                    actionButton.Type = ActionButton.ActionButtonType.Hand;

                    currentContainer = sphereHit.collider.gameObject;
                }
            }
            //bow
            if (!hasNotNone && bowTargetLabelTimer > 0f)
            {
                // The timer counts down in physics steps while nothing else is labelled. If the
                // target is gone, setting the timer to -1 ends the bow label at once.
                bowTargetLabelTimer -= Time.fixedDeltaTime;
                if (bowTarget != null)
                {
                    hasNotNone = true;
                    Game.Instance.gameUI.objectLabel.SetEnemy(bowTarget.Health / bowTarget.maxHealth, bowTarget.name);
                }
                else
                {
                    bowTargetLabelTimer = -1f;
                }
            }


            if (!hasNotNone)
            {
                // Clears the label on each step where nothing was found.
                Game.Instance.gameUI.objectLabel.SetNone();
            }

            // Hidden here when no branch during this step asked for the button.
            if (!actionButtonIsEnable && Game.Instance.gameUI.actionButton.gameObject.activeSelf)
            {
                Game.Instance.gameUI.actionButton.gameObject.SetActive(false);
            }

            if (!destroingButtonIsEnable && Game.Instance.gameUI.destroingButton.gameObject.activeSelf)
            {
                Game.Instance.gameUI.destroingButton.gameObject.SetActive(false);
            }

            // The torch fill is updated only when the UI provides that image.
            if (Game.Instance.gameUI.torchButtonFilling != null)
            { 
                Game.Instance.gameUI.torchButtonFilling.fillAmount = torchScript.TimeValue();
            }
        }


        public void Attack()
        {
            // Attacking is left entirely to weapons.
            weapons.Attack();
        }

        public void OnWeaponButton()
        {
            // The weapon button toggles between putting the weapon away and taking it out.
            if (weapons.Used)
            {
                TakeInWeapon();
            }
            else
            {
                TakeOutWeapon();
            }
        }
        public void TakeInWeapon()
        {
            weapons.Used = false;
        }
        /// <summary>
        /// Ends building and crafting first, so holding a weapon and those modes never overlap.
        /// </summary>
        public void TakeOutWeapon()
        {
            CancelBuilding();
            CancelCraft();
            weapons.Used = true;
        }

        /// <summary>
        /// Runs each physics step in Craft mode and takes one of three paths. A skip request
        /// finishes everything at once, a running timer counts down, and a timer at zero delivers
        /// one unit and then starts the next or ends crafting.
        /// </summary>
        void UpdateCraftMode()
        {
            if (skipCraft)
            {
                // remaining counts the units still owed, including the one in progress. That unit's
                // ingredients were already taken, so only remaining-1 more sets are deducted. For
                // example, with a count of 5 and 1 unit made, remaining is 4: 3 sets are deducted and 4 ×
                // item count is added. If an ingredient is missing from the inventory, crafting is
                // cancelled and nothing is added.
                int remaining = craftingItemCount - craftingItemNum;
                if (remaining > 1)
                {
                    foreach (CraftingIngredient ing in craftingItem.ingredients)
                    {
                        bool found = false;
                        foreach (ITEM it in inventory.items)
                        {
                            if (it.ID == ing.itemInBD.item.ID)
                            {
                                // The break after a match matters. It stops at the first ITEM with
                                // that ID and leaves the foreach before it can move on through a
                                // list that Remove has just changed.
                                found = true;
                                it.count -= ing.count * (remaining - 1);
                                InventoryMessageLine.AddMessage(ing.itemInBD.sprite, -ing.count * (remaining - 1));
                                if (it.count < 1)
                                {
                                    inventory.items.Remove(it);
                                }
                                break;
                            }
                        }
                        if (!found)
                        {
                            CancelCraft();
                            return;
                        }
                    }
                }
                // With remaining at 1 no ingredients are taken, and only the unit already in
                // progress is added.
                inventory.AddItemFromDB(craftingItem.itemInBD.item, craftingItem.count * remaining);
                InventoryMessageLine.AddMessage(craftingItem.itemInBD.sprite, craftingItem.count * remaining);
                // Cleared before CancelCraft, so the next craft runs on its timer.
                skipCraft = false;
                CancelCraft();
            }
            else if (craftTimer > 0f)
            {
                craftTimer -= Time.fixedDeltaTime;
                // For example, with a unit time of 5 and 2 seconds left, the bar fills to 1 - 0.4
                // = 0.6.
                Game.Instance.gameUI.processProgressBar.fillAmount = 1f-Mathf.Clamp01(craftTimer / craftingItem.time);
            }
            else
            {
                // Timer done: this unit's output is added, and then the delivered count goes up.
                inventory.AddItemFromDB(craftingItem.itemInBD.item, craftingItem.count);
                InventoryMessageLine.AddMessage(craftingItem.itemInBD.sprite, craftingItem.count);
                // For example, with a count of 3, the third delivery makes craftingItemNum 3 and
                // crafting ends.
                if (++craftingItemNum >= craftingItemCount)
                {
                    CancelCraft();
                }
                else
                {
                    // Each next unit's ingredients are taken when that unit starts, the same way
                    // CraftItem takes them for the first one. If one is missing from the
                    // inventory, crafting is cancelled before the timer restarts.
                    foreach(CraftingIngredient ing in craftingItem.ingredients)
                    {
                        bool found = false;
                        foreach (ITEM it in inventory.items)
                        {
                            if (it.ID == ing.itemInBD.item.ID)
                            {
                                found = true;
                                it.count -= ing.count;
                                InventoryMessageLine.AddMessage(ing.itemInBD.sprite, -ing.count);
                                if (it.count < 1)
                                {
                                    inventory.items.Remove(it);
                                }
                                break;
                            }
                        }
                        if (!found)
                        {
                            CancelCraft();
                            return;
                        }

                    }
                    craftTimer = craftingItem.time;
                    Game.Instance.gameUI.processProgressBar.fillAmount = 0f;
                    // Shows how many units have been delivered out of the total.
                    Game.Instance.gameUI.processText.text = "Making: " + craftingItemNum.ToString() + "/" + craftingItemCount.ToString();
                }
                // Plays after each delivered unit, but not when the ingredient check returned
                // early.
                UISounds.PlaySound("inventory");
            }
        }

        /// <summary>
        /// Enters Craft mode and sets up the progress UI. It then takes one set of ingredients for
        /// the first unit only, since UpdateCraftMode takes the sets for later units. An ingredient
        /// missing from the inventory cancels crafting straight away.
        /// </summary>
        public void CraftItem(CraftingItem itemToCraft, int count)
        {
            weapons.Used = false;
            fps.locked = true;
            mode = PlayerMode.Craft;

            craftingItemNum = 0;
            craftingItemCount = count;
            craftingItem = itemToCraft;
            craftTimer = craftingItem.time;

            Game.Instance.gameUI.processUI.SetActive(true);

            Game.Instance.gameUI.processProgressBar.fillAmount = 0f;
            Game.Instance.gameUI.processImage.sprite = craftingItem.itemInBD.sprite;
            Game.Instance.gameUI.processText.text = "Making: " + "0" + "/" + count.ToString();

            foreach (CraftingIngredient ing in craftingItem.ingredients)
            {
                bool found = false;
                foreach (ITEM it in inventory.items)
                {
                    if (it.ID == ing.itemInBD.item.ID)
                    {
                        found = true;
                        it.count -= ing.count;
                        InventoryMessageLine.AddMessage(ing.itemInBD.sprite, -ing.count);
                        if (it.count < 1)
                        {
                            inventory.items.Remove(it);
                        }
                        break;
                    }
                }
                if (!found)
                {
                    CancelCraft();
                    return;
                }
            }

            // Clearing all listeners first makes the cancel button run only CancelCraft, with no
            // CancelBuilding left over.
            Game.Instance.gameUI.сancelButton.onClick.RemoveAllListeners();
            Game.Instance.gameUI.сancelButton.onClick.AddListener(CancelCraft);

            Game.Instance.gameUI.сancelButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sets the mode to Common whatever it was before and unlocks movement. Besides the cancel
        /// button, GetHit calls it on every hit, and TakeOutWeapon, StartBuilding and
        /// OnOpenBagButton call it too.
        /// </summary>
        public void CancelCraft()
        {
            fps.locked = false;
            mode = PlayerMode.Common;

            Game.Instance.gameUI.processUI.SetActive(false);

            Game.Instance.gameUI.сancelButton.onClick.RemoveAllListeners();
            Game.Instance.gameUI.сancelButton.gameObject.SetActive(false);
        }

        /** building **/

        public void StartBuilding(ITEM_BUILDING _buildingItem)
        {
            // Any running craft is ended first, which also drops its cancel listener before
            // building installs its own.
            CancelCraft();

            Game.Instance.gameUI.objectLabel.SetNone();
            Instance.TakeInWeapon();

            // The button icon comes from ITEMS_DB, indexed by the building item's num.
            Game.Instance.gameUI.buildButtonSprite.sprite = ITEMS_DB.Instance.items[_buildingItem.num].sprite;
            Game.Instance.gameUI.buildButtonSprite.enabled = true;
            Game.Instance.gameUI.buildButtonCountText.text = _buildingItem.count.ToString();

            Building.Instance.building = _buildingItem;
            Building.Instance.inventory = this.inventory;

            // In Building mode, FixedUpdate calls Building.Instance.UpdateBuilding on every step
            // and Update shows the build button.
            Instance.mode = PlayerMode.Building;

            Game.Instance.gameUI.сancelButton.onClick.RemoveAllListeners();
            // As with crafting, the listeners are replaced so the cancel button ends only
            // building.
            Game.Instance.gameUI.сancelButton.onClick.AddListener(CancelBuilding);

            Game.Instance.gameUI.сancelButton.gameObject.SetActive(true);
        }

        public void CancelBuilding()
        {
            // Called even when not building, from TakeOutWeapon and OnOpenBagButton, so
            // Building.Instance.Cancel is reached in any mode.
            Building.Instance.Cancel();

            mode = PlayerMode.Common;

            Game.Instance.gameUI.сancelButton.onClick.RemoveAllListeners();
            Game.Instance.gameUI.сancelButton.gameObject.SetActive(false);
        }

        /** ui **/

        public void OnOpenBagButton()
        {
            // Opening the bag ends both building and crafting.
            CancelBuilding();
            CancelCraft();
        }

        void UpdateRedRect(float deltaTime)
        {
            // Fades at 0.5 per second down to the floor max(0, 0.5 - health fraction) and never
            // raises alpha. For example, at 20% health the floor is 0.3, so an alpha of 0.8
            // reaches 0.3 after one second and stays there.
            if (redRectAlpha > Mathf.Max(0f, 0.5f - relativeHeath))
            {
                redRectAlpha = Mathf.Clamp(redRectAlpha - deltaTime * 0.5f, Mathf.Max(0f, 0.5f - relativeHeath), 1f);
                Game.Instance.gameUI.redRect.color = new Color(1f, 1f, 1f, redRectAlpha);
            }
        }


        /** Container **/
        public void OpenContainer()
        {
            // Acts on the container remembered by the last scan. The action is invoked only if the
            // object still has a Container.
            if (currentContainer != null)
            {
                Container container = currentContainer.GetComponent<Container>();
                if (container != null && openContaierAction != null)
                {
                    openContaierAction(container, true);
                }
            }
        }

        /** Building **/
        public void UseBonfire()
        {
            // Needs some building to have been in view. The bonfire behaviour itself lives in
            // useBonfireAction.
            if (currentBuilding != null && useBonfireAction != null)
            {
                useBonfireAction();
            }
        }

        public void Harvest()
        {
            // Adds one of item ID 20004 to the inventory. Reassigning garden.Type to its own value
            // runs the Garden's Type setter again.
            if (currentBuilding != null)
            {
                Garden garden = currentBuilding.GetComponent<Garden>();
                if (garden != null)
                {
                    
                    ITEM harvestedItem = inventory.AddItemFromDB_R(20004, 1);
                    InventoryMessageLine.AddMessage(ITEMS_DB.Instance.items[harvestedItem.num].sprite, 1);
                    garden.Type = garden.Type;
                }
            }
        }

        /** Door **/
        public void UseDoor()
        {
            // The door is looked up on the building's parent and given the player's position.
            if (currentBuilding != null)
            {
                if (currentBuilding.transform.parent != null)
                {
                    Door door = currentBuilding.transform.parent.GetComponent<Door>();
                    if (door != null)
                    {
                        door.UseDoor(transform.position);
                    }
                }
            }
        }

        /** destroing **/

        public void DestroyBuilding()
        {
            // Clears the reference after handing the object to Building.Instance, so a second
            // press does nothing until the scan sets it again.
            if (currentBuilding != null)
            {
                Building.Instance.DestroyBuilding(currentBuilding);
                currentBuilding = null;
            }
        }



        /** hit **/
        public void HitTarget()
        {
            // Uses the same sphere as the scan, but reaches weapons.distance. Each layer branch
            // applies damage scaled by a random factor between 0.8 and 1.2, and any hit on the
            // mask also wears the right-hand weapon. A miss only plays a sound.
            Ray sphereRay = new Ray(sphereForCast.transform.position, sphereForCast.transform.forward);
            RaycastHit sphereHit = new RaycastHit();


            if (Physics.SphereCast(sphereRay, sphereForCast.radius, out sphereHit, weapons.distance, layerMask))
            {
                // sphereCast
                if (sphereHit.collider.gameObject.layer == enemiesLayer)
                {
                    HitableObject enemy = sphereHit.collider.attachedRigidbody != null ? sphereHit.collider.attachedRigidbody.gameObject.GetComponent<HitableObject>() : null;
                    if (enemy != null)
                    {
                        // For example, a damage of 10 lands anywhere from 8 to 12.
                        enemy.GetHit(weapons.damage * Random.Range(0.8f, 1.2f));
                        UISounds.PlaySoundWithAudioSource("bag");
                    }
                }

                else if (sphereHit.collider.gameObject.layer == treesLayer)
                {
                    Tree tree = sphereHit.collider.gameObject.GetComponent<Tree>();
                    // A tree already marked as destroing takes no damage.
                    if (tree != null && !tree.destroing)
                    {
                        // CeilToInt rounds the scaled damage up. For example, 10 × 0.85 = 8.5
                        // removes 9.
                        tree.instance.durability -= Mathf.CeilToInt(weapons.treeDamage * Random.Range(0.8f, 1.2f));
                        if (tree.instance.durability <= 0f)
                        {
                            int count = 0;
                            // When durability runs out, a tree with fewer than 5 wood, or less
                            // than a quarter of its maximum, falls and gives all it has left.
                            // Otherwise it gives 1 to 3 (the integer Range excludes 4) and is
                            // restored to full durability. For example, with a maximum of 20, 6
                            // wood gives 1 to 3 and 4 wood makes it fall.
                            if (tree.instance.woodCount < tree.instance.maxWoodCount * 0.25f ||
                                tree.instance.woodCount < 5)
                            {
                                count = tree.instance.woodCount;
                                Vector3 direction = tree.transform.position - transform.position;
                                // Zeroing y keeps the fall direction horizontal, pointing from the
                                // player to the tree.
                                direction.y = 0f;
                                tree.DestroyTree(direction);

                            }
                            else
                            {
                                count = Random.Range(1, 4);
                                tree.instance.durability = tree.instance.maxDurability;
                            }
                            tree.instance.woodCount -= count;

                            // Two items are added by fixed IDs, each with the same count as the
                            // wood taken.
                            ITEM firstItem = inventory.AddItemFromDB_R(10002, count);
                            ITEM secondItem = inventory.AddItemFromDB_R(10003, count);
                            InventoryMessageLine.AddMessage(ITEMS_DB.Instance.items[firstItem.num].sprite, count);
                            InventoryMessageLine.AddMessage(ITEMS_DB.Instance.items[secondItem.num].sprite, count);
                            UISounds.PlaySound("food");
                        }
                        // Plays on every tree hit. The resource sound above is extra and plays
                        // only when wood is given.
                        UISounds.PlaySoundWithAudioSource("tree");
                    }
                }

                else if (sphereHit.collider.gameObject.layer == stonesLayer)
                {
                    Stone stone = sphereHit.collider.gameObject.GetComponent<Stone>();
                    if (stone != null)
                    {
                        stone.instance.durability -= Mathf.CeilToInt(weapons.stoneDamage * Random.Range(0.8f, 1.2f));
                        if (stone.instance.durability <= 0f)
                        {
                            int count = 0;
                            // A stone with fewer than 5 left gives all of it, and its model object
                            // is destroyed.
                            if (stone.instance.stoneCount < 5)
                            {
                                count = stone.instance.stoneCount;
                                stone.instance.destroyed = true;

                                Destroy(stone.instance.instance);

                            }
                            else
                            {
                                count = Random.Range(1, 4);
                                stone.instance.durability = stone.instance.maxDurability;

                                // The stage is picked from stoneCount before this hit's yield is
                                // subtracted further down.
                                int state = 0;
                                // This picks the model stage from the remaining stone. range is an
                                // integer quotient of the maximum count. The loop takes the first
                                // stage i where stoneCount > maxStoneCount - (i+1)*range, or the
                                // last stage if none matches. For example, with a max of 20, a
                                // count of 12 and 4 models, range is 5. Stage 0 tests 12 > 15,
                                // false; stage 1 tests 12 > 10, true,
                                // so the stage is 1.
                                int range = stone.instance.maxStoneCount / stone.instance.models.Length;

                                for (int i = 0; i < stone.instance.models.Length; i++)
                                {
                                    state = i;
                                    if (stone.instance.stoneCount > stone.instance.maxStoneCount - (i + 1) * range)
                                    {
                                        break;
                                    }
                                }

                                // A new stage swaps the model. The new model is created at the
                                // stored position and rotation under the same parent, the hit
                                // object is destroyed, and a new Stone component shares the same
                                // instance data, so durability and counts carry over.
                                if (state != stone.instance.state)
                                {
                                    stone.instance.state = state;
                                    stone.instance.instance = Instantiate(stone.instance.models[stone.instance.state], stone.instance.position, stone.instance.rotation);
                                    stone.instance.instance.transform.parent = sphereHit.collider.gameObject.transform.parent;

                                    Destroy(sphereHit.collider.gameObject);

                                    stone.instance.instance.name = stone.instance.id.ToString();
                                    stone.instance.instance.name = "Stone_";
                                    stone.instance.renderer = stone.instance.instance.GetComponent<Renderer>();
                                    Stone newStone = stone.instance.instance.AddComponent<Stone>();
                                    newStone.instance = stone.instance;
                                }

                            }
                            stone.instance.stoneCount -= count;

                            ITEM minedItem = inventory.AddItemFromDB_R(10001, count);
                            InventoryMessageLine.AddMessage(ITEMS_DB.Instance.items[minedItem.num].sprite, count);
                            UISounds.PlaySound("food");
                        }
                        UISounds.PlaySoundWithAudioSource("mining");
                    }
                }
                // Every hit on the mask wears a right-hand weapon by 0.3, even when no component
                // was found. For example, a durability of 1 breaks on the fourth hit (1, 0.7, 0.4,
                // 0.1, -0.2).
                if (weapons.RightHand != null && weapons.RightHand.type == ITEM.ITEM_TYPE.Weapon)
                {
                    ITEM_WEAPON w = (ITEM_WEAPON)weapons.RightHand;
                    w.durability -= 0.3f;

                    if (w.durability <= 0f)
                    {
                        w.durability = 0f;
                        w.broken = true;
                        // The broken weapon goes back into the inventory, flagged broken, at
                        // durability 0.
                        inventory.items.Add(w);

                        // If both hands hold the same object, the left-hand slot is cleared as
                        // well.
                        if (weapons.LeftHand == weapons.RightHand)
                        {
                            weapons.LeftHand = null;
                        }

                        weapons.RightHand = null;
                        // Assigning Used its own value runs its setter again after the hands
                        // changed.
                        weapons.Used = weapons.Used;
                    }
                }
            }
            else
            {
                UISounds.PlaySound("attack");
            }
        }

        /** HitableObject **/
        public void GetHit(float _damage)
        {
            // Damage is ignored after death, but CancelCraft runs either way, so any hit ends
            // crafting.
            if (!isDead)
            {
                Health -= _damage;
                UISounds.PlaySoundWithAudioSource("bag");
            }
            CancelCraft();
        }

        void Death()
        {
            // Switching to Action ends the Game branch of Update and starts the endDelay countdown
            // there.
            Game.Instance.state = Game.GameState.Action;
            isDead = true;
        }

        public void OnHealthButton()
        {
            // Uses Unity Ads. If the placement is not ready, the press does nothing. Each of the
            // three ad buttons differs only in its callback.
            if (Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions { resultCallback = HealthCallbackhanler };
                Advertisement.Show("rewardedVideo", options);
            }
        }

        public void OnSatietyButton()
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions { resultCallback = SatietyCallbackhanler };
                Advertisement.Show("rewardedVideo", options);
            }
        }

        public void OnSkipCraftButton()
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions { resultCallback = SkipCraftCallbackhanler };
                Advertisement.Show("rewardedVideo", options);
            }
        }

        void HealthCallbackhanler(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    Debug.Log("Ad Finished. Rewarding player...");
                    // Only a finished ad refills health to maxHealth. Skipped and failed results
                    // are only logged.
                    Health = maxHealth;
                    break;
                case ShowResult.Skipped:
                    Debug.Log("Ad Skipped");
                    break;
                case ShowResult.Failed:
                    Debug.Log("Ad failed");
                    break;
            }
        }

        void SatietyCallbackhanler(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    // Only a finished ad refills satiety to its cap of 100.
                    Satiety = 100f;
                    break;
                case ShowResult.Skipped:
                    break;
                case ShowResult.Failed:
                    break;
            }
        }

        void SkipCraftCallbackhanler(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    // Read only by UpdateCraftMode in Craft mode, so the flag stays set until the
                    // next craft step.
                    skipCraft = true;
                    break;
                case ShowResult.Skipped:
                    break;
                case ShowResult.Failed:
                    break;
            }
        }
    }
}
