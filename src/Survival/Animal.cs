/*
 * Drives a wild animal's AI as a state machine stepped in FixedUpdate. It idles and wanders around
 * its spawn point, and it reacts to the player by chasing or fleeing according to its behavior
 * type. Attacks run as an animator-driven cycle: TryHit raises the Hitting flag, HitTarget applies
 * damage, and EndHitting clears the flag and starts a cooldown that Update counts down. Damage
 * arrives through GetHit, which picks a reaction before lowering Health; reaching zero runs Death,
 * which turns the body into a lootable container filled from the awards table. Hide and Unhide
 * suspend the AI and the rendering.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survival
{
    public class Animal : MonoBehaviour, HitableObject
    {
        public string name;
        private AnimalAIState state;
        public AnimalCharacteristics characteristics;
        private Animator m_Animator;
        
        public float maxHealth;
        private float _health;


        /// <summary>
        /// Within aggressionDistance an Aggressive animal starts a chase and an Afraid one flees;
        /// leaveDistance is where a chase is dropped and flight stops, and walkRadius bounds the
        /// wander points around startPos.
        /// </summary>
        public float aggressionDistance;
        public float leaveDistance;
        public float walkRadius;
        

        /// <summary>
        /// These are set in Start from the agent's stopping distance, and the gap between them
        /// keeps Attack and Chase from flipping back and forth: a stoppingDistance of 1 gives
        /// Attack below 1.4 and a return to Chase only above 1.8.
        /// </summary>
        private float attackDistanceMin, attackDistanceMax;

        private Vector3 startPos;
        private Vector3 walkTargetPos;
        private bool isHitting;

        private Transform target;

        private float waitWalkTimer;
        public float damage;
        /// <summary>
        /// Seconds left before the next hit may start; it starts negative so the first attack needs
        /// no wait.
        /// </summary>
        private float attackDelay = -1;


        public AnimalAward[] awards;

        public int containerLayer;
        public SkinnedMeshRenderer skin;
        public bool needHide;
        public bool deathCounted;

        public bool IsDead
        {
            get
            {
                return state == AnimalAIState.Death;
            }
        }
        public NavMeshAgent agent { get; private set; }
        public ThirdPersonCharacter character { get; private set; }

        public float Health
        {
            get
            {
                return _health;
            }
            // Death runs before the clamp when the new value is zero or less. For example, 30
            // health minus 40 damage passes -10, triggers Death and stores 0; values above
            // maxHealth are stored as maxHealth.
            set
            {
                if (value <= 0) Death();
                _health = Mathf.Clamp(value, 0, maxHealth);
            }
        }

        public bool isHidded { get; private set; }
        
        private void Start()
        {
            agent = GetComponentInChildren<NavMeshAgent>();
            character = GetComponent<ThirdPersonCharacter>();
            attackDistanceMin = agent.stoppingDistance * 1.4f;
            attackDistanceMax = agent.stoppingDistance * 1.8f;
            // The agent moves the position but does not rotate the transform, and without auto
            // braking it keeps its speed all the way to the destination.
            agent.autoBraking = false;
            agent.updateRotation = false;
            agent.updatePosition = true;
            m_Animator = GetComponent<Animator>();
            _health = maxHealth;
            startPos = transform.position;
            // Starting in Wait gives the first wander a 2 to 8 second timer around the spawn point
            // recorded above.
            Wait();
            // Hide uses m_Animator, which is assigned above, so a hide requested through needHide
            // before Start is carried out here.
            if (needHide)
            {
                needHide = false;
                Hide();
            }
        }

        private void Update()
        {
            // The hit cooldown runs only during play and stops counting once it goes negative.
            if(Game.Instance.state == Game.GameState.Game && attackDelay >= 0)
            {
                attackDelay -= Time.deltaTime;
            }

            // An animal that has fallen far below the world is destroyed.
            if(transform.position.y < -5000)
            {
                Destroy(gameObject);
            }
        }

        private void FixedUpdate()
        {
            if(Game.Instance.state == Game.GameState.Game)
            {
                // A hidden animal keeps its state untouched until Unhide.
                if (isHidded) return;

                // -100 marks that there is no player; CheckPlayerForAttack needs a positive
                // distance, so no reaction is triggered then.
                float playerDist = PlayerController.Instance != null ? Vector3.Distance(PlayerController.Instance.transform.position, transform.position) : -100;
                float dist = 0;
                switch (state)
                {
                    case AnimalAIState.None:

                        character.Move(Vector3.zero, false, false);

                        break;
                    case AnimalAIState.Wait:

                        character.Move(Vector3.zero, false, false);

                        if (characteristics.behavior == AnimalCharacteristics.BehaviorType.Aggressive)
                        {
                            if (CheckPlayerForAttack(playerDist))
                            {
                                Chase(PlayerController.Instance.transform);
                            }
                        }
                        else if (characteristics.behavior == AnimalCharacteristics.BehaviorType.Afraid)
                        {
                            if (CheckPlayerForAttack(playerDist))
                            {
                                Survive();
                            }
                        }

                        waitWalkTimer -= Time.fixedDeltaTime;
                        if (waitWalkTimer < 0)
                        {
                            // Picks a point on a disc of walkRadius around startPos: gamma π/2
                            // with dist 4 gives the offset (4, 0, 0).
                            float gamma = Random.Range(0, Mathf.PI * 2);
                            dist = Random.Range(0, walkRadius);
                            walkTargetPos = startPos + new Vector3(dist * Mathf.Sin(gamma), 0, dist * Mathf.Cos(gamma));
                            Walk();
                        }

                        break;
                    case AnimalAIState.Walk:

                        agent.SetDestination(walkTargetPos);

                        character.Move(agent.desiredVelocity, false, false);

                        if (characteristics.behavior == AnimalCharacteristics.BehaviorType.Aggressive)
                        {
                            if (CheckPlayerForAttack(playerDist))
                            {
                                Chase(PlayerController.Instance.transform);
                            }
                        }
                        else if (characteristics.behavior == AnimalCharacteristics.BehaviorType.Afraid)
                        {
                            if (CheckPlayerForAttack(playerDist))
                            {
                                Survive();
                            }
                        }


                        waitWalkTimer -= Time.fixedDeltaTime;

                        // Horizontal distance only, so a height difference between the animal and
                        // the wander point does not delay arrival.
                        dist = Mathf.Sqrt((transform.position.x - walkTargetPos.x) * (transform.position.x - walkTargetPos.x) + (transform.position.z - walkTargetPos.z) * (transform.position.z - walkTargetPos.z));

                        // The animal waits again once its timer expires or it is near the target,
                        // so an unreachable target does not keep it walking.
                        if (waitWalkTimer < 0 || dist < attackDistanceMin)
                        {
                            Wait();
                        }

                        break;
                    case AnimalAIState.Chase:

                        if (target != null)
                        {
                            float dist2target = Vector3.Distance(transform.position, target.position);

                            // Closer than attackDistanceMin starts an attack; beyond leaveDistance
                            // the chase is dropped and the animal resumes walking toward its last
                            // wander point with a fresh timer.
                            if (dist2target < attackDistanceMin)
                            {
                                Attack(target);
                            }
                            else if (dist2target > leaveDistance)
                            {
                                Walk();
                            }

                            // The destination is refreshed every step so the path follows the
                            // moving player, and the animal still moves this step even if the
                            // state just changed.
                            agent.SetDestination(PlayerController.Instance.transform.position);

                            character.Move(agent.desiredVelocity, false, false);
                        }
                        else
                        {
                            Wait();
                        }

                        break;
                    case AnimalAIState.Attack:

                        character.Move(Vector3.zero, false, false);

                        if (target != null)
                        {
                            // Uses the target's x and z with the animal's own height, so it turns
                            // without tilting.
                            transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z));
                        }

                        // isHitting is cleared only by EndHitting, so the distance and cooldown
                        // checks are skipped while a hit is in progress.
                        if (!isHitting)
                        {
                            if (target != null)
                            {
                                float dist2target = Vector3.Distance(transform.position, target.position);

                                // The target must move past attackDistanceMax, not just
                                // attackDistanceMin, before the chase resumes.
                                if (dist2target > attackDistanceMax)
                                {
                                    Chase(target);
                                }
                                else
                                {
                                    // A hit starts only after the cooldown set by EndHitting has
                                    // run out; a target without a HitableObject component sends
                                    // the animal back to Wait.
                                    if (attackDelay < 0)
                                    {
                                        HitableObject hitable = target.GetComponent<HitableObject>();
                                        if (hitable != null)
                                        {
                                            TryHit();
                                        }
                                        else
                                        {
                                            Wait();
                                        }
                                    }
                                }

                                
                                character.Move(Vector3.zero, false, false);
                            }
                            else
                            {
                                Wait();
                            }
                        }

                        break;
                    case AnimalAIState.Survive:

                        // Survive reads the player's position, so flight continues only while a
                        // player exists.
                        if (PlayerController.Instance != null)
                        {
                            agent.SetDestination(walkTargetPos);

                            character.Move(agent.desiredVelocity, false, false);

                            waitWalkTimer -= Time.fixedDeltaTime;

                            // Horizontal distance, as in the Walk branch.
                            dist = Mathf.Sqrt((transform.position.x - walkTargetPos.x) * (transform.position.x - walkTargetPos.x) + (transform.position.z - walkTargetPos.z) * (transform.position.z - walkTargetPos.z));

                            // When the flee point is reached or the 2 second timer lapses, the
                            // animal calms down only if the player is beyond leaveDistance;
                            // otherwise it picks a new flee point from where it stands.
                            if (waitWalkTimer < 0 || dist < attackDistanceMin)
                            {
                                if (playerDist > leaveDistance)
                                {
                                    Wait();
                                }
                                else
                                {
                                    Survive();
                                }
                            }
                        }
                        else
                        {
                            Walk();
                        }
                        break;
                    case AnimalAIState.Eating:
                        break;
                    case AnimalAIState.Death:

                        // The dead body stays while a player exists and is removed otherwise.
                        if (PlayerController.Instance == null)
                        {
                            Destroy(gameObject);
                        }

                        break;
                }
            }
        }


        #region hiddable
        /// <summary>
        /// Деактивация объекта
        /// </summary>
        public void Hide()
        {
            isHidded = true;
            // m_Animator is assigned in Start, and only agent is checked for null here. Update
            // keeps running while the animal is hidden, so the cooldown and the fall check
            // continue.
            m_Animator.enabled = false;
            skin.enabled = false;
            if (agent != null) agent.enabled = false;
        }
        

        /// <summary>
        /// Активация объекта
        /// </summary>
        public void Unhide()
        {
            isHidded = false;
            m_Animator.enabled = true;
            skin.enabled = true;
            if (agent != null) agent.enabled = true;
        }
        #endregion



        #region actions
        private bool CheckPlayerForAttack(float dist)
        {
            // Distances of zero or less, including the -100 used when no player exists, never
            // count as in range.
            return dist > 0 && dist < aggressionDistance;
        }

        public void GetHit(float _damage)
        {
            // A dead animal ignores further hits.
            if (state != AnimalAIState.Death)
            {
                float dist;
                // The reaction is chosen before health drops, so a lethal hit still sets Chase or
                // Survive, and Death then replaces it with the Death state. Within leaveDistance,
                // Defend and Aggressive animals fight back and the rest flee; farther away every
                // type flees.
                if (PlayerController.Instance != null)
                {
                    dist = Vector3.Distance(transform.position, PlayerController.Instance.transform.position);
                    if (dist < leaveDistance)
                    {
                        if (characteristics.behavior == AnimalCharacteristics.BehaviorType.Defend
                            || characteristics.behavior == AnimalCharacteristics.BehaviorType.Aggressive)
                        {
                            Chase(PlayerController.Instance.transform);
                        }
                        else
                        {
                            Survive();
                        }
                    }
                    else
                    {
                        Survive();
                    }
                }
                
                // Goes through the Health setter, which calls Death once the value reaches zero.
                Health -= _damage;
            }
        }

        private void TryHit()
        {
            isHitting = true;
            // Only raises the animator flag; damage is dealt later by HitTarget, and the flag is
            // lowered by EndHitting.
            m_Animator.SetBool("Hitting", true);
        }

        public void HitTarget()
        {
            if (target != null)
            {
                HitableObject hitable = target.GetComponent<HitableObject>();

                float dist2target = Vector3.Distance(target.position, transform.position);

                // The distance is checked again because the target may have moved since the hit
                // began. Damage varies by ±25%, so a damage of 20 deals 15 to 25.
                if (dist2target < attackDistanceMax && hitable != null)
                {
                    hitable.GetHit(damage * UnityEngine.Random.Range(0.75f, 1.25f));
                }
            }
        }

        public void EndHitting()
        {
            isHitting = false;
            m_Animator.SetBool("Hitting", false);

            // Cooldown in seconds, counted down by Update before the next TryHit can start.
            attackDelay = UnityEngine.Random.Range(1.5f, 3.5f);
        }
        #endregion

        #region states


        public void Wait()
        {
            state = AnimalAIState.Wait;
            // Wait and Walk each last a random 2 to 8 seconds, counted down in FixedUpdate.
            waitWalkTimer = UnityEngine.Random.Range(2f, 8f);
        }

        public void Walk()
        {
            state = AnimalAIState.Walk;
            waitWalkTimer = UnityEngine.Random.Range(2f, 8f);
        }

        public void Chase(Transform _target)
        {
            // Chase and Attack only switch the state and the target; the distance checks happen in
            // FixedUpdate.
            target = _target;
            state = AnimalAIState.Chase;
        }

        public void Attack(Transform _target)
        {
            target = _target;
            state = AnimalAIState.Attack;
        }


        public void Survive()
        {
            waitWalkTimer = 2;
            // PlayerController.Instance is read without a check; every caller here first confirms
            // a player exists. An animal at the origin with the player at (0, 0, -3) gets direct
            // (0, 0, 1) and perpend (1, 0, 0), so its flee point is (r, 0, 5) with r between -5
            // and 5.
            Vector3 direct = (transform.position - PlayerController.Instance.transform.position).normalized;
            Vector3 perpend = Vector3.Cross(Vector3.up, direct).normalized;
            walkTargetPos = transform.position + (5 * direct) + (UnityEngine.Random.Range(-5f, 5f) * perpend);

            state = AnimalAIState.Survive;
        }



        public enum AnimalAIState
        {
            /// <summary>
            /// None holds the animal still and Eating does nothing in FixedUpdate; no method here
            /// sets either, and None is the value before Start.
            /// </summary>
            None,
            Wait,
            Walk,
            Chase,
            Attack,
            Survive,
            Eating,
            Death
        };

        private void Death()
        {
            m_Animator.SetBool("Death", true);

            character.Kill();
            // character is cleared after Kill; the Death branch of FixedUpdate does not use it.
            character = null;
            state = AnimalAIState.Death;
            if (PlayerController.Instance != null)
            {
                // Loot and the trigger collider are added only when a player exists.
                if (awards.Length > 0)
                {
                    // CONTAINER
                    Container cont = gameObject.AddComponent<Container>();
                    cont.items = new List<ITEM>();
                    cont.name = name;
                    gameObject.layer = containerLayer;

                    for (int i = 0; i < awards.Length; i++)
                    {
                        ITEM item = null;
                        // Integer Random.Range excludes its upper bound, hence the +1: minCount 1
                        // and maxCount 3 give 1, 2 or 3, and a roll of 0 adds nothing.
                        int count = UnityEngine.Random.Range(awards[i].minCount, awards[i].maxCount + 1);
                        if (count > 0)
                        {
                            // The first database entry with a matching ID is cloned and given the
                            // rolled count; an ID missing from the database adds nothing.
                            foreach (ITEMS_DB.ItemWithSprite it in ITEMS_DB.Instance.items)
                            {
                                if (it.item.ID == awards[i].ID)
                                {
                                    item = it.item.Clone();
                                    item.count = count;

                                    cont.items.Add(item);
                                    break;
                                }
                            }
                        }
                    } 
                }

                // The trigger is added even when awards is empty.
                SphereCollider trigger = gameObject.AddComponent<SphereCollider>();
                trigger.radius = 0.5f;
                trigger.isTrigger = true;
            }
        }

        #endregion
    }


}
