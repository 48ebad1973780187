/*
 * Base enemy AI component that decides, moves, strikes and dies. Update reads the
 * lastChangeTime/thinkTime pair to run a timed state machine: it picks between idle, roaming
 * search, walking, backing off, melee attack, dash and special attacks, and it also runs the death
 * timers that end in entity.CallGameRemove. FixedUpdate turns the current state into a target
 * velocity and pushes the rigidbody toward it, while Update steers only the facing. Subclasses
 * supply effects, dash, special, area and split behavior through the empty virtual hooks. Unity
 * calls Awake, then OnEnable, then Start; OnEnable resets everything when a pooled enemy is
 * reused, and callers then use SetTreasure and SetDifficulty on the fresh enemy.
 */
using UnityEngine;
public abstract class AITemplate : MonoBehaviour
{
	/// <summary>
	/// Provides CallGameRemove for removal, entityRenderer for on-screen checks, and isBoss for the
	/// boss health rule in SetDifficulty.
	/// </summary>
	public EntityProperty entity;
	
	/// <summary>
	/// Compared as a squared value against a squared horizontal distance that is reduced by the
	/// target's collider extents.z.
	/// </summary>
	public float attackRange = 2.0f;
	public float baseDamage = 5.0f;
	public float force = 20.0f;
	public float deadTime = 2.0f;
	public float meanSpeed = 4.0f;
	public float specialAttackRange;
	public float minRange;
	/// <summary>
	/// hitTimeBegin and hitTimeEnd bound the window of animationController.GetAttackTime() in which
	/// HitObject lands its single hit and after which the swing ends.
	/// </summary>
	public float hitTimeBegin;
	public float hitTimeEnd;
	/// <summary>
	/// When set, the attack state keeps calling HitObject for attackPrepareTime*10 seconds per
	/// cycle and ignores its return value.
	/// </summary>
	public bool useMachineGun;
	public bool isBoss;
	public float knockupForce;
	/// <summary>
	/// When false, FixedUpdate also drives the enemy forward while it is idle.
	/// </summary>
	public bool useStep = true;
	
	public EnemyType type;
	private Transform aiTransform; //own
	/// <summary>
	/// Update reassigns this every frame between player and priority according to playerRange, and
	/// targetHealth follows it.
	/// </summary>
	protected Transform attackObject;//player or priority
	protected Transform player; // player
	protected Transform priority; // npc
	/// <summary>
	/// Start shortens this to 7 (16 for banana and ananas) in convoy and none stages, so the player
	/// only pulls aggro when close.
	/// </summary>
	private float playerRange = 30.0f; // find range;
	
	
	public Renderer shadowRenderer;
	public AIAnimationController animationController;
	public ShadowAnimationControll shadowAnimationController;
	public GameObject bloodSplatter;
	public float height;
	public bool isTest;
	public GameObject explosion;
	public GameObject lowExplosion;
	public bool isTiny;
	/// <summary>
	/// Reset to baseCoolTime in OnEnable and then scaled by SetDifficulty; the attack state waits
	/// this long before retrying a swing while the target stays in range.
	/// </summary>
	public float attackCoolTime = 1.0f;
	public bool hasSpecialAttack;
	public bool hasDashAttack;
	public float attackPrepareTime = 0.2f;
	public float dashPrepareTime = 1.0f;
	public int dropOutMoney;
	/// <summary>
	/// Filled by SetDifficulty; it is reported to AddKillCount and tripled for a gold treasure
	/// drop.
	/// </summary>
	private int realDropOutMoney;

	public AudioClip attackSound;
	public AudioClip deathSound;
	
	
	/// <summary>
	/// Assigned only in SetDifficulty, so an enemy that never gets a difficulty deals zero damage
	/// through HitObject.
	/// </summary>
	protected float damage;
	/// <summary>
	/// Set once a swing's hit check resolves, hit or miss, so one swing never damages twice;
	/// cleared when the next swing starts.
	/// </summary>
	protected bool hitted;
	/// <summary>
	/// True while a swing, dash or special attack is in progress; the state machine clears it to
	/// let the next one start.
	/// </summary>
	private bool attacking;
	
	
	private enum BehaviorState {
		idle,       // no other actions
		search,     // move to wide roaming
		walk,       // move to target
		attack,     // do attack
		damage,     // do damage
		knockup,    // do knock up( super attack knock up behavior)
		sinkDown,   // dead sink down
		rotate,     // knock down
		backwalk,   // attack-ready 为了保持一定攻击距离而后退。
		prepare,
		dashAttack,
		specialAttack,
		stop,
	}
	/// <summary>
	/// Only Update, BeHitted and the death helpers change this; Update and FixedUpdate both branch
	/// on it every frame.
	/// </summary>
	private BehaviorState state;
	
	
	//behavior frequency
	private float knockUpTime = 2.0f;
	/// <summary>
	/// A state ends or acts once Time.time passes lastChangeTime plus the duration that goes with
	/// it, so every transition resets lastChangeTime.
	/// </summary>
	private float lastChangeTime;//change time
	/// <summary>
	/// The per-enemy random durations are drawn in Start and OnEnable; thinkTime is reassigned on
	/// each transition to the wait the new state needs.
	/// </summary>
	private float thinkTime, stillTime, walkTime, searchTime, backWalkTime;//holding time
	
	protected Health targetHealth; // player health or priority health;
	[SerializeField] protected Health health;
	
	private float walkingSpeed; // moving speed
	
	
	
	/// <summary>
	/// Enabled only for apple and the candy and sushi types when effects are on; it keeps the enemy
	/// moving forward during its attack state.
	/// </summary>
	private bool attackNonStop;
	
	
	/// <summary>
	/// Set in OnEnable from the GameController, or forced to boss when isTest is set.
	/// </summary>
	private StageType stageType;
	private Vector3 searchDestination;
	/// <summary>
	/// 15 units squared: beyond this, timing stages send the enemy roaming, and inside it the
	/// roaming switches to walking at the target.
	/// </summary>
	private float searchRangeSqr;
	/// <summary>
	/// Once true, roaming in timing stages stops for the rest of this spawn; the first attack,
	/// back-off or walk decision sets it, and OnEnable clears it.
	/// </summary>
	private bool searchCancelFlag;
	
	public bool isDead = false;
	public float baseCoolTime;
	
	public bool isInvincible = false;
	
	/// <summary>
	/// Dash and special attacks are only rolled for 5 seconds after this time.
	/// </summary>
	private float lastSpecialAttackTime;
	
	/// <summary>
	/// Stuck detection: if the enemy stays within about 1.41 units of lastStayPosition (squared
	/// distance 2) for more than a second while trying to walk, a path request is sent.
	/// </summary>
	private float lastStayTime;
	private Vector3 lastStayPosition;
	
	/// <summary>
	/// Base time for every death timer; Update resets it after each CallGameRemove, so removal is
	/// not requested again until another full delay passes.
	/// </summary>
	private float dieStartTime;
	private bool spawnedExplosion;
	
	/// <summary>
	/// Reset to None in OnEnable; a non-None value makes OnDie drop a pickup and makes
	/// SetDifficulty quadruple health.
	/// </summary>
	private ChestTreasure treasure;
	private ParticleSystem treasureParticle;
	
	private GUITexture backgroundBar;
	private GUITexture foregroundBar;
	/// <summary>
	/// Shared by all enemies: the first SetUpHealthBar call measures the bar sizes, and a zero
	/// width means they have not been measured yet.
	/// </summary>
	private static float itemHealthBarBackgroundWidth = 0;
	private static float itemHealthBarBackgroundHeight;
	private static float itemHealthBarForegroundWidth;
	private static float itemHealthBarForegroundHeight;
	private static float itemHealthBarDeltaHeight;
	/// <summary>
	/// Set by SetUpHealthBar; ShowHealthBar clears it when the enemy dies, which stops the bar from
	/// following.
	/// </summary>
	private bool barSetedUp = false;
	
	/// <summary>
	/// Pooled path from OnPathComplete; each place that drops it hands it back to PathListPool
	/// unless it is already recycled.
	/// </summary>
	private PathPoints pathPoints;
	/// <summary>
	/// True while a path request is outstanding, so stuck detection does not queue another one.
	/// </summary>
	private bool sendedQuest = false;
	private bool isPathFinding = false;
	/// <summary>
	/// Index of the current waypoint; Update counts it down and stops following once it reaches 0.
	/// </summary>
	private int pathDestinationIndex;
	private float pathStartTime;
	
	private void Awake ()
	{
		// OnEnable runs right after Awake and redraws this speed in a narrower range, so the value
		// drawn here is replaced before the enemy first moves.
		walkingSpeed = Random.Range(meanSpeed-1.0f, meanSpeed+2.0f);
		aiTransform = transform;
	}
	
	void Start () 
	{
		
		// Start needs an object tagged Player in the scene; every later frame reads
		// player.position.
		player = GameObject.FindGameObjectWithTag("Player").transform;
		
		GameObject priorityTarget = null;
		
		// stageType is already set here because OnEnable runs before Start.
		if (stageType == StageType.convoy || stageType == StageType.none) { // convoy
			priorityTarget = GameObject.FindGameObjectWithTag("NPC");
			playerRange = 7.0f;
			if (type == EnemyType.banana || type == EnemyType.ananas) {
				playerRange = 16.0f;
			}
		}
		
		if (priorityTarget) {
			priority = priorityTarget.transform;
		}
		else {
			priority = null;
		}
		
		// With a priority target the enemy begins on it; otherwise it begins on the player.
		if (priority) {
			attackObject = priority;
			targetHealth = priority.GetComponent<Health>();
		}
		else {
			attackObject = player;
			targetHealth = player.GetComponent<Health>();
		}
		
		state = BehaviorState.idle;
		lastChangeTime = Time.time; //first change time is start time;
		
		// Per-enemy randomized durations make a group of enemies drift out of sync instead of
		// acting on the same frame.
		stillTime = Random.Range (0.03f, 0.3f);
		walkTime = Random.Range (0.3f, 0.7f);
		searchTime = Random.Range (1.5f, 2.0f);
		backWalkTime = Random.Range (1.0f, 2.0f);
		thinkTime = stillTime;
		
		
		// Overwrites any inspector value, so KnockUp always uses an impulse of 10.
		knockupForce = 10.0f;
		
		// 15 * 15 = 225, matching the squared-distance comparisons in Update.
		searchRangeSqr = 15.0f * 15.0f;
		
		if (type == EnemyType.apple || type == EnemyType.candy2 || type == EnemyType.candy3 || type == EnemyType.candy4 || type == EnemyType.sushi) {
			if (GlobalManager.useEffects) {
				attackNonStop = true;
			}
		}
		
		// The enemy's own AudioSource is registered with the shared AudioController.
		if (audio) {
			AudioController.GetInstance().RegisterSound(audio);
		}
	}
	
	
	/// <summary>
	/// Resets a pooled enemy for reuse: physics constraints, health, collider, flags, timers, any
	/// leftover path and the treasure, then gives it a random facing.
	/// </summary>
	protected virtual void OnEnable () {
		if (!isTest) {
			stageType = GameController.GetInstance().getStageType;
		}
		else {
			stageType = StageType.boss;
		}
		
		state = BehaviorState.idle;
		walkingSpeed = Random.Range(meanSpeed-1.0f, meanSpeed+1.0f);
		lastChangeTime = Time.time; //first change time is start time;
		
		stillTime = Random.Range (0.03f,0.3f);
		walkTime = Random.Range (0.3f, 0.7f);
		// Keeps the body on its plane and upright; Rotate and KnockUp loosen these constraints on
		// death, so they have to be restored here.
		rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		// Health is refilled with its default here; SetDifficulty restarts it again with a scaled
		// value.
		health.Restart();
		// SinkDown and KnockUp disable the collider, so reuse needs it back on.
		collider.enabled = true;
		searchCancelFlag = false;
		
		isDead = false;
		
		if (!GlobalManager.useEffects) {
			shadowRenderer.enabled = false;
		}
		else {
			shadowRenderer.enabled = true;
		}
		
		attacking = false;
		
		if (shadowAnimationController) {
			shadowAnimationController.Stop ();
		}
		
		StopAttackEffect();
		
		isInvincible = false;
		
		lastStayTime = Time.time;
		lastStayPosition = aiTransform.position;
		
		lastSpecialAttackTime = Time.time;
		
		spawnedExplosion = false;
		
		// Starting from baseCoolTime each spawn keeps SetDifficulty's multiplier from compounding
		// over reuses.
		attackCoolTime = baseCoolTime;
		
		sendedQuest = false;
		isPathFinding = false;
		// A path left over from the previous life goes back to the pool before the enemy is used
		// again.
		if (pathPoints != null && !pathPoints.recycled) {
			PathListPool.Recycle(pathPoints);
			pathPoints = null;
		}
		
		treasure = ChestTreasure.None;
		
		// Only yaw is randomized, consistent with the frozen X and Z rotation.
		aiTransform.rotation = Quaternion.Euler(0.0f, Random.Range(0,360), 0.0f);
		
	}
	
	void Update ()
	{
		// Runs before the dead-state early returns, so the bar can still see health.dead and hide
		// itself.
		ShowHealthBar();
		
		//all cases. knockup or sinkdown;
		if (state == BehaviorState.knockup && Time.time - dieStartTime > knockUpTime) {
			// Knocked-up enemies are removed once knockUpTime (2 s) has passed since OnDie;
			// dieStartTime is reset so the request is not repeated on the next frame.
			entity.CallGameRemove(type, isTiny);
			dieStartTime = Time.time;
			return;
		}
		else if (state == BehaviorState.sinkDown && Time.time - dieStartTime > deadTime) {
			// The explosion and death sound spawn once, at half the enemy's height;
			// spawnedExplosion guards the frames that follow.
			if (type == EnemyType.ananas && !spawnedExplosion) {
				if (GlobalManager.useEffects) {
					Spawner.Spawn (explosion, aiTransform.position + Vector3.up*height/2.0f, Quaternion.identity);
				}
				else {
					Spawner.Spawn (lowExplosion, aiTransform.position + Vector3.up*height/2.0f, Quaternion.identity);	
				}
				spawnedExplosion = true;
				AudioController.GetInstance().Play(deathSound);
			}
			else if (type != EnemyType.ananas && explosion && !spawnedExplosion) {
				if (GlobalManager.useEffects) {
					Spawner.Spawn (explosion, aiTransform.position + Vector3.up*height/2.0f, Quaternion.identity);
				}
				else {
					Spawner.Spawn (lowExplosion, aiTransform.position + Vector3.up*height/2.0f, Quaternion.identity);	
				}
				spawnedExplosion = true;
				AudioController.GetInstance().Play(deathSound);
			}
			
			// ananas waits 0.1 s more than the outer check, so its explosion spawns first and
			// AttackAround plus removal happen a few frames later; aubergine's inner check matches
			// the outer one and runs at once.
			if (type == EnemyType.ananas) {
				if (Time.time - dieStartTime > deadTime + 0.1f) {
					AttackAround(2.0f);
					entity.CallGameRemove(type, isTiny);
					dieStartTime = Time.time;
				}
			}
			else if (type == EnemyType.aubergine) {
				if (Time.time - dieStartTime > deadTime) {
					if (isBoss) {
						SpawnTiny();
					}
					entity.CallGameRemove(type, isTiny);
					dieStartTime = Time.time;
				}
			}
			else {
				entity.CallGameRemove(type, isTiny);
				dieStartTime = Time.time;
			}
			return;
		}
		else if (state == BehaviorState.rotate && Time.time - dieStartTime > deadTime) {
			// Enemies that died by Rotate are removed after deadTime, like sinking ones.
			entity.CallGameRemove(type, isTiny);
			dieStartTime = Time.time;
			return;
		}
		else if (state == BehaviorState.rotate || state == BehaviorState.sinkDown || state == BehaviorState.knockup) {
			// Dying enemies still inside their delay skip all AI below.
			return;
		}
		
		// On a win every enemy switches to stop, which the switch below never leaves; a running
		// dash or special attack is allowed to finish first and is caught on a later frame.
		if (state != BehaviorState.stop && state != BehaviorState.specialAttack && state != BehaviorState.dashAttack && GameController.GetInstance().isWin) {
			state = BehaviorState.stop;
			thinkTime = 0.5f;
			animationController.PlayIdle();
			StopAttackEffect();
		}
		
		float playerDistanceSqr = (player.position - aiTransform.position).sqrMagnitude;
		
		// With no priority the player is always the target. Otherwise the player wins inside
		// playerRange and the priority wins beyond it. Example: playerRange 7 and the player 6
		// units away gives 36 < 49, so the player becomes the target.
		if (!priority || (attackObject != player && playerDistanceSqr < playerRange*playerRange)) {
			attackObject = player;
			targetHealth = player.GetComponent<Health>();
		}
		else if (attackObject != priority && playerDistanceSqr > playerRange*playerRange) {
			attackObject = priority;
			targetHealth = priority.GetComponent<Health>();
		}
		
		if (state != BehaviorState.specialAttack && state != BehaviorState.dashAttack && state != BehaviorState.prepare) {
			// Smooth turning runs only for bosses, path followers and on-screen enemies;
			// off-screen ones snap with LookAt in the idle branch instead.
			if (isBoss || isPathFinding || entity.entityRenderer.isVisible) {
				Quaternion lookDirection = Quaternion.identity;
				// While roaming in a timing stage is still allowed, the enemy faces its random
				// search point rather than its target.
				if (!searchCancelFlag && stageType == StageType.timing) {
					lookDirection = Quaternion.LookRotation(searchDestination - aiTransform.position);
				}
				else {
					lookDirection = Quaternion.LookRotation(attackObject.position - aiTransform.position);
				}
				
				// An index of 0 or below ends path following and returns the path to the pool.
				if (isPathFinding) {
					if (pathDestinationIndex <= 0) {
						isPathFinding = false;
						if (pathPoints != null && !pathPoints.recycled) {
							PathListPool.Recycle(pathPoints);
							pathPoints = null;
						}
					}
					else {
						// A waypoint counts as reached within half the collider's z size. Example:
						// a size of 2 gives a squared threshold of 1, so within 1 unit.
						if ((pathPoints.points[pathDestinationIndex] - aiTransform.position).sqrMagnitude < collider.bounds.size.z*collider.bounds.size.z*0.25f) {
							--pathDestinationIndex;
						}
						
						lookDirection = Quaternion.LookRotation(pathPoints.points[pathDestinationIndex] - aiTransform.position);
					}
					// Path following gives up after 8 s, or after 4 s once the player is within 15
					// units.
					if ((Time.time - pathStartTime > 8.0f) || (Time.time - pathStartTime > 4.0f && playerDistanceSqr < 15.0f*15.0f)) {
						isPathFinding = false;
						if (pathPoints != null && !pathPoints.recycled) {
							PathListPool.Recycle(pathPoints);
							pathPoints = null;
						}
					}
				}
				Quaternion currentRotation = aiTransform.rotation;
				// Turns about 10 times the frame time toward the wanted direction, then zeroes
				// pitch and roll so the enemy stays upright.
				currentRotation = Quaternion.Slerp(currentRotation, lookDirection, 10.0f * Time.deltaTime);
				Vector3 rotationVector = currentRotation.eulerAngles;
				rotationVector.x = 0.0f;
				rotationVector.z = 0.0f;
				currentRotation = Quaternion.Euler(rotationVector);
				
				aiTransform.rotation = currentRotation;
			}
		}
		
		switch (state) {
		case BehaviorState.idle:
		case BehaviorState.damage:
			// idle and damage share this branch: after thinkTime, the enemy measures the
			// horizontal distance to its target and picks its next state.
			if ((Time.time > lastChangeTime + thinkTime) ) {
				Vector3 attackDistance = attackObject.position - aiTransform.position;
				attackDistance.y = 0.0f;
				// The target's extents.z is subtracted from the squared distance. Example: 2 units
				// away with extents 0.5 gives 4 - 0.5 = 3.5.
				float attackDistanceSquare = attackDistance.sqrMagnitude - attackObject.collider.bounds.extents.z;
				
				if (!isBoss && !entity.entityRenderer.isVisible) {
					if (!searchCancelFlag) {
						aiTransform.LookAt(searchDestination);
					}
					else {
						aiTransform.LookAt(attackObject);
					}
				}
				
				// A roll of 0-19: under 4 starts a special attack when one exists; otherwise under
				// 10 starts a dash. Without a special attack, dash odds are therefore 10 in 20.
				// lastSpecialAttackTime moves only when one starts, so a failed roll is retried at
				// the next decision.
				if (Time.time > lastSpecialAttackTime+5.0f && attackDistanceSquare < specialAttackRange*specialAttackRange && attackDistanceSquare > minRange*minRange && !isPathFinding) {
					int randValue = Random.Range(0, 20);
					if (randValue < 4 && hasSpecialAttack) {
						state = BehaviorState.specialAttack;
						lastChangeTime = Time.time;
						thinkTime = dashPrepareTime;
						lastSpecialAttackTime = Time.time;
						attacking = false;
						animationController.PlayIdle();
						break;
					}
					else if (randValue < 10 && hasDashAttack) {
						state = BehaviorState.prepare;
						lastChangeTime = Time.time;
						thinkTime = dashPrepareTime;
						lastSpecialAttackTime = Time.time;
						attacking = false;
						animationController.PlayPrepare();
						PlayDashPrepareSound();
						break;
					}
				}
				
				// In timing stages, with a far target, the enemy picks a point up to 10 units away
				// on each axis and roams toward it.
				if (!searchCancelFlag && stageType == StageType.timing && attackDistanceSquare > searchRangeSqr) {
					// search Again
					state = BehaviorState.search;
					searchDestination = aiTransform.position + new Vector3(Random.Range(-10f,10f), 0.0f, Random.Range(-10f, 10f));
					//change animation
					animationController.PlayRun ();
				
				}
				else if (attackDistanceSquare < 0.8f*attackRange*attackRange && attackDistanceSquare > minRange*minRange) {
					// attack enable >> attack
					animationController.PlayIdle();
					// Chosen when the target is closer than 0.8 times attackRange squared and
					// beyond minRange. Example: attackRange 2 means a threshold of 3.2, about 1.79
					// units.
					state = BehaviorState.attack;
					lastChangeTime = Time.time;
					thinkTime = attackPrepareTime;
					searchCancelFlag = true;
					attacking = false;
				}
				else if (attackDistanceSquare < minRange*minRange) {
					// Too close: the enemy backs away at reduced speed for backWalkTime.
					state = BehaviorState.backwalk;
					lastChangeTime = Time.time;
					searchCancelFlag = true;
					animationController.PlayRun ();
				}
				else {
					// Less than about 1.41 units moved since lastStayPosition: after 1 s a path is
					// requested. If a path is already followed and the enemy is still stuck after
					// 1.5 s, the path is dropped.
					if ((aiTransform.position - lastStayPosition).sqrMagnitude < 2.0f) {
						if (!sendedQuest && !isPathFinding && Time.time - lastStayTime > 1.0f) {
							if (pathPoints != null && !pathPoints.recycled) {
								PathListPool.Recycle(pathPoints);
								pathPoints = null;
							}
							// The answer arrives later through OnPathComplete; sendedQuest blocks
							// duplicate requests until then.
							AstarPath.active.AddQeust(aiTransform, attackObject, OnPathComplete, Time.time);
							lastStayTime = Time.time;
							sendedQuest = true;
						}
						else if (isPathFinding && Time.time - lastStayTime > 1.5f) {
							isPathFinding = false;
							if (pathPoints != null && !pathPoints.recycled) {
								PathListPool.Recycle(pathPoints);
								pathPoints = null;
							}
							// Moving lastStayTime 2 s ahead delays the next request to roughly 3 s
							// from now.
							lastStayTime = Time.time + 2.0f;
						}
					}
					else {
						lastStayTime = Time.time;
						lastStayPosition = aiTransform.position;
					}
					
					// Whatever stuck detection did, the enemy walks toward its target for
					// walkTime.
					state = BehaviorState.walk;
					lastChangeTime = Time.time;
					searchCancelFlag = true;
					animationController.PlayRun ();
				}
			}
			break;
			
		case BehaviorState.search:
			// Roaming ends after searchTime or within about 1.41 units of the search point.
			if ( Time.time > lastChangeTime + searchTime || (aiTransform.position - searchDestination).sqrMagnitude < 2.0f) {
				// search fail
				state = BehaviorState.idle;
				lastChangeTime = Time.time;
				thinkTime = stillTime;
				animationController.PlayIdle();
			}
			else if (searchCancelFlag || (aiTransform.position - attackObject.position).sqrMagnitude < searchRangeSqr) {
				// Roaming turns into a direct walk once the target is within 15 units or roaming
				// has been cancelled.
				state = BehaviorState.walk;
				lastChangeTime = Time.time;
				thinkTime = walkTime;
				searchCancelFlag = true;
				animationController.PlayRun ();
			}
			
			break;
			
		case BehaviorState.walk:
			// banana keeps its run animation through the brief idle.
			if ( Time.time > lastChangeTime + walkTime ) {
				//go back to idle
				state = BehaviorState.idle;
				lastChangeTime = Time.time;
				thinkTime = stillTime;
				if (type != EnemyType.banana) {
					animationController.PlayIdle ();
				}
			}
			break;
		case BehaviorState.backwalk:
			// After backing off, the enemy attacks if the target is still within 0.6 times
			// attackRange squared, and otherwise goes back to deciding.
			if ( Time.time > lastChangeTime + backWalkTime ) {
				//go back to idle
				
				Vector3 attackDistance = attackObject.position - aiTransform.position;
				attackDistance.y = 0.0f;
				float attackDistanceSquare = attackDistance.sqrMagnitude - attackObject.collider.bounds.extents.z;
				if (attackDistanceSquare > attackRange*attackRange*0.6f) {
					state = BehaviorState.idle;
					thinkTime = stillTime;
					animationController.PlayIdle();
				}
				else {
					state = BehaviorState.attack;
					thinkTime = attackPrepareTime;
				}
				lastChangeTime = Time.time;
			}
			break;
		case BehaviorState.attack:
			// A swing starts once attackPrepareTime (or attackCoolTime on a retry) has passed, and
			// any path is dropped.
			if (!attacking && (Time.time > lastChangeTime + thinkTime)) {
				hitted = false;
				attacking = true;
				animationController.PlayAttack();
				//spawn effects
				StartAttackEffect();
				lastStayTime = Time.time;
				lastStayPosition = aiTransform.position;
				isPathFinding = false;
				
				if (pathPoints != null && !pathPoints.recycled) {
					PathListPool.Recycle(pathPoints);
					pathPoints = null;
				}
				
				lastChangeTime = Time.time;
				if (useMachineGun) {
					thinkTime = attackPrepareTime*10.0f;
				}
			}
			// A normal swing calls HitObject every frame until it returns false; an off-screen
			// enemy ends the swing early.
			if (attacking && !useMachineGun) {
				attacking = HitObject();
				if (!attacking || !entity.entityRenderer.isVisible) { // wait until
					Vector3 attackDistance = attackObject.position - aiTransform.position;
					attackDistance.y = 0.0f;
					float attackDistanceSquare = attackDistance.sqrMagnitude - attackObject.collider.bounds.extents.z;
					// Out of range goes back to idle and too close backs off; otherwise attacking
					// is already false, so the next swing starts after attackCoolTime.
					if (attackDistanceSquare > attackRange*attackRange) {
						state = BehaviorState.idle;
						thinkTime = stillTime;
					}
					else if (attackDistanceSquare < minRange*minRange) {
						state = BehaviorState.backwalk;
						animationController.PlayRun();
					}
					else {
						// retry
						thinkTime = attackCoolTime;
					}
					lastChangeTime = Time.time;
					StopAttackEffect();
				}
			}
			else if (attacking && useMachineGun) {
				// For machine-gun enemies the base HitObject lands at most one hit per cycle,
				// because hitted is only cleared when the next cycle begins.
				HitObject();
				if (Time.time > lastChangeTime + thinkTime) {
					Vector3 attackDistance = attackObject.position - aiTransform.position;
					attackDistance.y = 0.0f;
					float attackDistanceSquare = attackDistance.sqrMagnitude - attackObject.collider.bounds.extents.z;
					if (attackDistanceSquare > attackRange*attackRange) {
						lastChangeTime = Time.time;
						state = BehaviorState.idle;
						thinkTime = stillTime;
						StopAttackEffect();
						animationController.CancelLoopAttack();
					}
					else {
						state = BehaviorState.attack;
						lastChangeTime = Time.time;
						thinkTime = attackPrepareTime*10.0f;
						searchCancelFlag = true;
						attacking = false;
						animationController.PlayIdle();
						StopAttackEffect();
					}
				}
			}
			break;
		case BehaviorState.prepare :
			// After dashPrepareTime the dash begins, and DashAttackInitial sets it up.
			if (Time.time > lastChangeTime + thinkTime) {
				state = BehaviorState.dashAttack;
				lastChangeTime = Time.time;
				DashAttackInitial();
			}
			break;
		case BehaviorState.dashAttack :
			// The dash makes the enemy invincible until DashHitObject reports that the dash is
			// over.
			if (!attacking) {
				hitted = false;
				attacking = true;
				animationController.PlayDashAttack();
				isInvincible = true;
				lastStayTime = Time.time;
				lastStayPosition = aiTransform.position;
				isPathFinding = false;
				
				if (pathPoints != null && !pathPoints.recycled) {
					PathListPool.Recycle(pathPoints);
					pathPoints = null;
				}
			}
			if (attacking) {
				// The base DashHitObject returns false, so without an override the dash ends on
				// the same frame.
				attacking = DashHitObject();
				if (!attacking) {
					isInvincible = false;
					state = BehaviorState.idle;
					thinkTime = stillTime;
					lastChangeTime = Time.time;
				}
			}
			break;
		case BehaviorState.specialAttack:
			// After its wind-up, the special attack makes the enemy invincible until
			// SpecialHitObject returns false; the base version ends it at once.
			if (!attacking && (Time.time > lastChangeTime + thinkTime)) {
				
				hitted = false;
				attacking = true;
				animationController.PlaySpecialAttack();
				isInvincible = true;
				lastStayTime = Time.time;
				lastStayPosition = aiTransform.position;
				isPathFinding = false;
				
				if (pathPoints != null && !pathPoints.recycled) {
					PathListPool.Recycle(pathPoints);
					pathPoints = null;
				}
			}
			if (attacking) {
				attacking = SpecialHitObject();
				if (!attacking) {
					isInvincible = false;
					state = BehaviorState.idle;
					thinkTime = stillTime;
					lastChangeTime = Time.time;
				}
			}
			break;
		}
		
	}
	
	
	void FixedUpdate ()
	{
		if (state == BehaviorState.knockup || state == BehaviorState.rotate) {
			return;
		}
		//AI movement OK>>
		Vector3 velocity;
		//called by fixedupdate;
		if (state == BehaviorState.search || state == BehaviorState.walk || (attackNonStop && state == BehaviorState.attack) || (!useStep && state == BehaviorState.idle))// bitAndEat should always go.....
		{
			// Forward movement at walkingSpeed covers searching, walking, non-stop attacks and
			// idle when useStep is off; the win-state stop falls to zero velocity.
			velocity = aiTransform.forward*walkingSpeed;
		}
		else if (state == BehaviorState.backwalk) {
			// Backing off moves at a third of the walking speed.
			velocity = -aiTransform.forward * walkingSpeed * 0.33f;
		}
		else if (state == BehaviorState.specialAttack && attacking) {
			// Special attacks charge at 3 times and dashes at 3.5 times the walking speed, but
			// only while attacking is true.
			velocity = aiTransform.forward * walkingSpeed * 3.0f;
		}
		else if (state == BehaviorState.dashAttack && attacking) {
			velocity = aiTransform.forward * walkingSpeed * 3.5f;
		}
		else {
			velocity    = Vector3.zero;
		}
		// Acceleration is 25 times the velocity error. Example: a target speed of 4 from rest
		// gives 100 units/s², so the body reaches its speed within a fraction of a second.
		Vector3 diffVel = (velocity - rigidbody.velocity);
		// Vertical velocity is left to gravity, except while sinking, where it is steered as well.
		if (rigidbody.useGravity && state != BehaviorState.sinkDown) {
			diffVel.y = 0f;
		}
		rigidbody.AddForce ( diffVel * 25.0f , ForceMode.Acceleration );
		// Collisions should not spin the body; facing is set only by Update.
		if (rigidbody.angularVelocity != Vector3.zero) {
			rigidbody.angularVelocity = Vector3.zero;
		}
		
	}
	
	protected virtual void StartAttackEffect ()
	{
		
	}
	
	protected virtual void StopAttackEffect ()
	{
		
	}
	
	/// <summary>
	/// Returns true while the swing is still running; the attack state ends the swing when it
	/// returns false.
	/// </summary>
	public virtual bool HitObject ()
	{
		float attackTime = animationController.GetAttackTime();
		
		if (!hitted && attackTime > hitTimeBegin) {
			// hit
			Vector3 attackDistance = attackObject.position - aiTransform.position;
			attackDistance.y = 0.0f;
			float attackDistanceSquare = attackDistance.sqrMagnitude - attackObject.collider.bounds.extents.z;
			// A hit needs the target in front, with forwardDistance squared above half of
			// attackDistanceSquare, which is roughly a 45° cone. Example: a target straight ahead
			// at 1.5 units gives 2.25 > 1.125.
			float forwardDistance = Vector3.Dot(aiTransform.forward, attackDistance);
			if (forwardDistance > 0 && attackDistanceSquare < attackRange*attackRange && forwardDistance*forwardDistance > 0.5f*attackDistanceSquare) {
				if (attackObject.rigidbody) {
					// Knockback is an impulse of force along the horizontal direction to the
					// target.
					Vector3 newForce = attackDistance.normalized*force;
					attackObject.rigidbody.AddForceAtPosition(newForce, attackObject.position, ForceMode.Impulse);
				}
				if (targetHealth) {
					targetHealth.OnDamage(damage);
				}
			}
			// hitted is set and the sound plays even on a miss, so each swing checks only once.
			hitted = true;
			if (attackSound) {
				AudioController.GetInstance().Play(attackSound);
			}
			else {
				AudioController.GetInstance().PlayBiteSound();
			}
		}
		// The swing also ends when the attack time falls below hitTimeBegin after a hit, meaning
		// the animation has started over.
		if (attackTime > hitTimeEnd || (attackTime < hitTimeBegin && hitted)) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Widths are doubled on first measurement. The bars sit at the screen point 4 units above the
	/// enemy, and the foreground is scaled by the health fraction. Example: 50 of 100 health with a
	/// foreground width of 100 gives 50.
	/// </summary>
	public void SetUpHealthBar(GUITexture back, GUITexture fore) {
		backgroundBar = back;
		foregroundBar = fore;
		
		if (itemHealthBarBackgroundWidth == 0) {
			itemHealthBarBackgroundWidth = backgroundBar.pixelInset.width * 2.0f;
			itemHealthBarBackgroundHeight = backgroundBar.pixelInset.height;
			itemHealthBarForegroundWidth = foregroundBar.pixelInset.width * 2.0f;
			itemHealthBarForegroundHeight = foregroundBar.pixelInset.height;
			itemHealthBarDeltaHeight = (itemHealthBarBackgroundHeight - itemHealthBarForegroundHeight)/2.0f;
		}
		
		Vector3 position  = Camera.main.WorldToScreenPoint(aiTransform.position + aiTransform.up * 4.0f);
		
		backgroundBar.pixelInset = new Rect(position.x - itemHealthBarBackgroundWidth/2.0f, position.y, itemHealthBarBackgroundWidth, itemHealthBarBackgroundHeight);
		foregroundBar.pixelInset = new Rect(position.x - itemHealthBarForegroundWidth/2.0f, position.y + itemHealthBarDeltaHeight, itemHealthBarForegroundWidth * health.getHealth/health.getMaxHealth, itemHealthBarForegroundHeight);
		
		foregroundBar.enabled = true;
		backgroundBar.enabled = true;
		barSetedUp = true;
	}
	
	/// <summary>
	/// Runs each frame after SetUpHealthBar; once health.dead is true it hides both bars and stops
	/// updating.
	/// </summary>
	private void ShowHealthBar() {
		if (!barSetedUp) {
			return ;
		}
		
		Vector3 position  = Camera.main.WorldToScreenPoint(aiTransform.position + aiTransform.up * 4.0f);
		
		backgroundBar.pixelInset = new Rect(position.x - itemHealthBarBackgroundWidth/2.0f, position.y, itemHealthBarBackgroundWidth, itemHealthBarBackgroundHeight);
		foregroundBar.pixelInset = new Rect(position.x - itemHealthBarForegroundWidth/2.0f, position.y + itemHealthBarDeltaHeight, itemHealthBarForegroundWidth * health.getHealth/health.getMaxHealth, itemHealthBarForegroundHeight);
		
		if (health.dead) {
			backgroundBar.enabled = false;
			foregroundBar.enabled = false;
			barSetedUp = false;
		}
	}
	
	/// <summary>
	/// The base version returns false, so a special attack ends on the frame it starts.
	/// </summary>
	protected virtual bool SpecialHitObject() {
		return false;
	}
	
	protected virtual void PlayDashPrepareSound() {
	}
	
	protected virtual void DashAttackInitial() {
		
	}
	
	/// <summary>
	/// The base version returns false, so a dash ends at once unless a subclass overrides it.
	/// </summary>
	protected virtual bool DashHitObject() {
		return false;
	}
	
	/// <summary>
	/// Called when the enemy is hit by the player.
	/// </summary>
	public void BeHitted(bool attackedByGun)
	{
		// Hits after death are ignored.
		if (isDead) {
			return;
		}
		
		if (!isBoss) {
			animationController.PlayBeAttacked();
			// A roll of 0-9 interrupts a non-boss: 1 in 10 for gun hits and 2 in 10 for melee. &&
			// binds tighter than ||, so each test pairs with its own weapon.
			int probability = Random.Range(0,10);
			if (attackedByGun && probability < 1 || !attackedByGun && probability < 2) {
				state = BehaviorState.damage;
				lastChangeTime = Time.time;
				thinkTime = 0.5f;
				StopAttackEffect(); // 공격할 때 총알에 맞으면 공격멈춤
			}
		}
		else if (!attacking && state != BehaviorState.specialAttack && state != BehaviorState.prepare) {
			// Bosses only play the hit animation when they are not mid-swing, charging or
			// preparing.
			animationController.PlayBeAttacked();
		}
		// Blood appears only when AddSpawnBlood allows it and effects are on.
		if (GameController.GetInstance().AddSpawnBlood() && GlobalManager.useEffects) {
			Spawner.Spawn (bloodSplatter, aiTransform.position + Vector3.up * height*0.5f, Quaternion.identity);
		}
		
		if (GlobalManager.useEffects) {
			GameObject newHit;
			if (attackedByGun) {
				// The hit effect appears at a random height and sideways offset on the body, then
				// turns to face the camera.
				newHit = Spawner.Spawn(
					GameController.GetInstance().gunHitPrefab, 
					aiTransform.position + Vector3.up*height*Random.Range(0.3f, 0.7f) + Vector3.right*Random.Range(-0.4f, 0.4f), 
					Quaternion.identity
					);
			}
			else {
				newHit = Spawner.Spawn(
					GameController.GetInstance().meleeHitPrefab, 
					aiTransform.position + Vector3.up*height*Random.Range(0.3f, 0.7f) + Vector3.right*Random.Range(-0.4f, 0.4f), 
					Quaternion.identity
					);
			}
			if (newHit) {
				newHit.transform.LookAt(Camera.main.transform);
			}
		}
	}
	
	/// <summary>
	/// Marks the enemy dead, drops any treasure, picks how it dies and reports the kill; Update
	/// then removes it after that death's delay.
	/// </summary>
	public void OnDie(bool superAttacked)
	{
		if (isDead) {
			return;
		}
		
		if (pathPoints != null && !pathPoints.recycled) {
			PathListPool.Recycle(pathPoints);
			pathPoints = null;
		}
		
		dieStartTime = Time.time;
		
		isDead = true;
		
		StopAttackEffect();
		
		if (treasure != ChestTreasure.None) {
			if (treasureParticle) {
				treasureParticle.Stop();
				// The treasure particle is stopped, handed to Spawner.Destory and moved under the
				// effects transform, so it no longer follows this enemy.
				Spawner.Destory(treasureParticle.gameObject);
				treasureParticle.transform.parent = GameController.GetInstance().effectsTr;
				
				treasureParticle = null;
			}
			if (treasure == ChestTreasure.Bullets) {
				GameController.GetInstance().SpawnItem(1, aiTransform.position, true);
			}
			else if (treasure == ChestTreasure.Health) {
				GameController.GetInstance().SpawnItem(2, aiTransform.position, true);
			}
			else if (treasure == ChestTreasure.Super) {
				GameController.GetInstance().SpawnItem(3, aiTransform.position, true);
			}
			else if (treasure == ChestTreasure.Gold) {
				// A gold treasure drops three times realDropOutMoney.
				GameController.GetInstance().SpawnCoin(aiTransform.position, realDropOutMoney*3, true);
			}
		}
		
		// apple always tumbles; others sink unless killed by a super attack, and bosses always
		// sink.
		if (type == EnemyType.apple) {
			Rotate(superAttacked);
		}
		else if (!superAttacked || isBoss) {
			SinkDown();
		}
		else {
			KnockUp();
		}
		
		GameController.GetInstance().AddKillCount(realDropOutMoney);
		
		// Enemies with an explosion play their death sound in Update when it spawns, so only those
		// without one play it here.
		if (!explosion && isBoss) {
			AudioController.GetInstance().Play(deathSound);
		}
		else if (!explosion) {
			AudioController.GetInstance().PlayDeathSound();
		}
		
	}
	
	/// <summary>
	/// Lets other code stop timing-stage roaming from outside.
	/// </summary>
	public void SetSearchCancelFlag() {
		searchCancelFlag = true;
	}
	
	protected virtual void AttackAround(float times) {
	}
	
	protected virtual void SpawnTiny() {
	}
	
	/// <summary>
	/// Only Y position stays frozen, so the body can tumble. An impulse away from the player, with
	/// random jitter and an off-center point, sets it spinning; a super attack doubles the force to
	/// 20. The collider stays enabled.
	/// </summary>
	private void Rotate(bool superAttacked) {
		state = BehaviorState.rotate;
		rigidbody.constraints = RigidbodyConstraints.FreezePositionY;
		dieStartTime = Time.time;
		float rotateForce = 10.0f;
		if (superAttacked) {
			rotateForce = 20.0f;
		}
		
		if (aiTransform == null) {
			return;
		}
		
		//rotate while you died...
		Vector3 torque = (aiTransform.position - player.position).normalized;
		rigidbody.AddForceAtPosition(
			rotateForce*(
				torque + new Vector3(Random.Range(-0.5f,0.5f),Random.Range(-0.5f,0.5f),Random.Range(-0.5f,0.5f))
			)
			, aiTransform.position + new Vector3(Random.Range(0.0f, 0.5f), 0.0f, Random.Range(0.0f, 0.5f))
			, ForceMode.Impulse);
		animationController.PlayDeath();
	}
	
	/// <summary>
	/// The collider is turned off so the dying body ignores further hits; Update removes it after
	/// deadTime.
	/// </summary>
	private void SinkDown() {
		collider.enabled = false;
		state = BehaviorState.sinkDown;
		animationController.PlayDeath ();
		if (shadowAnimationController) {
			shadowAnimationController.Play ();
		}
		if (type == EnemyType.mushroom) {
			shadowRenderer.enabled = false;
		}
	}
	
	private void KnockUp() {
		collider.enabled = false;
		state = BehaviorState.knockup;
		// With all constraints cleared, the upward impulse of knockupForce flings the body freely,
		// because FixedUpdate no longer steers knocked-up enemies.
		rigidbody.constraints = RigidbodyConstraints.None;
		rigidbody.AddForce(Vector3.up * knockupForce, ForceMode.Impulse);
		shadowRenderer.enabled = false;
	}
	
	/// <summary>
	/// Attaches the particle at the enemy's origin. Lifetime follows height: 3.5 or more gives 1.5,
	/// 2.5 or more gives 1.0, and anything lower 0.8. Example: height 3 gives 1.0. Wider enemies
	/// (extents.z over 1.5) emit 30 per second instead of 15.
	/// </summary>
	public void SetTreasure(ParticleSystem treasureParticle, ChestTreasure treasure) {
		this.treasureParticle = treasureParticle;
		treasureParticle.transform.parent = aiTransform;
		treasureParticle.transform.localPosition = Vector3.zero;
		if (height >= 3.5f) {
			treasureParticle.startLifetime = 1.5f;
		}
		else if (height >= 2.5f) {
			treasureParticle.startLifetime = 1.0f;
		}
		else {
			treasureParticle.startLifetime = 0.8f;
		}
		
		if (collider.bounds.extents.z > 1.5f) {
			treasureParticle.emissionRate = 30.0f;
		}
		else {
			treasureParticle.emissionRate = 15.0f;
		}
		treasureParticle.particleSystem.Clear();
		
		treasureParticle.Play();
		
		this.treasure = treasure;
	}
	
	/// <summary>
	/// Sets a drop with no particle; OnDie's particle check then has nothing to stop.
	/// </summary>
	public void SetTreasure(ChestTreasure treasure) {
		this.treasure = treasure;
	}
	
	/// <summary>
	/// Each difficulty row supplies a health value and multipliers for damage, speed and cooldown.
	/// Call it after OnEnable and SetTreasure: it reads treasure and scales the attackCoolTime and
	/// walkingSpeed that OnEnable set.
	/// </summary>
	public void SetDifficulty(int difficultIndex) {
		// Bosses in a boss stage get double health; treasure carriers get four times.
		if (entity.isBoss && GameController.GetInstance().getStageType == StageType.boss) {
			health.Restart(GlobalManager.difficulty[difficultIndex][0]*2.0f);
		}
		else if (treasure == ChestTreasure.None) {
			health.Restart(GlobalManager.difficulty[difficultIndex][0]);
		}
		else {
			health.Restart(GlobalManager.difficulty[difficultIndex][0]*4.0f);
		}
		
		// Example: baseDamage 5 with a damage multiplier of 1.5 gives 7.5.
		damage = baseDamage * GlobalManager.difficulty[difficultIndex][1];
		walkingSpeed *= GlobalManager.difficulty[difficultIndex][2];
		attackCoolTime *= GlobalManager.difficulty[difficultIndex][3];
		realDropOutMoney = Mathf.CeilToInt( (float)dropOutMoney );
		
	}
	
	/// <summary>
	/// Callback for AddQeust: on error it only clears sendedQuest so stuck detection can ask again;
	/// otherwise it swaps in the new path and starts following it.
	/// </summary>
	public void OnPathComplete (Path p) {
		
		if (p.completeState == PathCompleteState.Error) {
			Debug.Log("ERROR");
			sendedQuest = false;
			return ;
		}
		else {
			if (pathPoints != null && !pathPoints.recycled) {
				PathListPool.Recycle(pathPoints);
			}
			pathPoints = p.pathPoints;
			// Scanning stops at the first point with negative y.
			for (int i = 0; i < pathPoints.points.Length; ++i) {
				if (pathPoints.points[i].y < 0.0f) {
					break;
				}
				// The index ends one below the last point checked. Example: five points all at y ≥
				// 0 leave it at 3; a negative second point leaves it at 0, and Update then drops
				// the path at once.
				pathDestinationIndex = i-1;
			}
			isPathFinding = true;
			sendedQuest = false;
			pathStartTime = Time.time;
		}
	}
}
