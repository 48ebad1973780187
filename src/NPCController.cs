/*
 * Drives the companion with a per-frame state machine. It idles until SetDestination supplies a
 * target, turns to face it and walks there. On arrival it either reports reaching a node or starts
 * unlocking a BigChest while looping the attack animation. Hits from NPCHealth call BeAttacked,
 * which holds the hit state for thinkTime and then restores the state it interrupted. ChestOpened,
 * OnDie and StartDefense end the cycle, reporting to GameController or the chest as needed.
 */
using UnityEngine;

public class NPCController : MonoBehaviour
{
	public float walkingSpeed;
	public NPCAnimationController animationController;
	
	public Renderer lHand;
	public Renderer rHand;
	public Renderer shadow;
	public NPCHealth health;
	
	enum BehaviorState {
		idle,
		turn,
		walk,
		attacked,
		defense,
		attack
	}
	
	// state
	private BehaviorState state;
	
	// Target
	private Transform destination;
	
	// Save for attack when my state attacked
	private BehaviorState lastState;
	
	// Use for when damaged check state attacked because u can see attacked animation
	private float lastChangeTime;	
	
	// TIme to return last state
	private float thinkTime = 0.3f;	
		
	// Tag
	private string nodeTag = "Node";
	
	// If node is true, npc can open chest
	private bool destinationIsNode;
	private BigChest chestController;
					
	
	void Start () {		
		state = BehaviorState.idle;
		lastState = BehaviorState.idle;		
		lastChangeTime = Time.time;
		
		if(!GlobalManager.useEffects)
			shadow.gameObject.active = false;
		
		lHand.enabled = false;
		rHand.enabled = false;
	}
	
	void Update () {
		// After death nothing here runs, so the state machine stays in whatever state death found
		// it.
		if(health.dead)
			return;
		switch(state) {
			case BehaviorState.idle:
				animationController.PlayIdle();
				if(destination) {
					state = BehaviorState.turn;
				} 
				break;
			case BehaviorState.turn:
				Vector3 destinationVector = destination.position - transform.position;
				destinationVector.y = 0;
				// Walk is chosen once the NPC faces within 5 degrees of the target, but this frame
				// still rotates, at up to 300 degrees per second on the flat plane.
				if(Vector3.Angle(transform.forward, destinationVector) < 5 ) {
					state = BehaviorState.walk;
				}
				
				destinationVector =
					Vector3.RotateTowards(transform.forward, destinationVector, 300 * Mathf.Deg2Rad * Time.deltaTime, 1000);
				transform.rotation = Quaternion.LookRotation(destinationVector);
				break;
			case BehaviorState.walk:
				animationController.PlayRun();				
				
				// Already chested opened and destination is null
				if(destination == null) {
					state = BehaviorState.idle;
					break;
				}
				
				
				destinationVector = destination.position - transform.position;
				// For a non-node target, subtracting -4 times its forward aims at a point 4 units
				// along its forward axis. For example, a chest at the origin facing +z is
				// approached at (0,0,4).
				if(!destinationIsNode) {
					destinationVector -= - 4 * destination.transform.forward;
				}				
						
				destinationVector.y = 0;
				transform.position += destinationVector.normalized * walkingSpeed * Time.deltaTime;
				// Arrival means within 1 unit horizontally. Every arrival branch calls
				// NPCReachNode, and only the chest branch moves to attack, which lasts until
				// ChestOpened or a hit.
				if(destinationVector.sqrMagnitude < 1) {
					if(destination.CompareTag(nodeTag)) {
						state = BehaviorState.idle;
						destination = null;
						GameController.GetInstance().NPCReachNode();
					} else {
						chestController = destination.GetComponentInChildren<BigChest>();
						if(chestController != null) {
							lHand.enabled = true;
							rHand.enabled = true;
							state = BehaviorState.attack;
							chestController.StartUnlock(this);
							GameController.GetInstance().NPCReachNode();
						} else {
							state = BehaviorState.idle;
							destination = null;
							GameController.GetInstance().NPCReachNode();
						}
					}
				}
				break;
			case BehaviorState.attacked:
				// Be attacked until thikn time
				if(Time.time > lastChangeTime + thinkTime) {
					state = lastState;
				}
			break;
			
			case BehaviorState.attack:
				animationController.PlayAttack();
				break;
		}
	}
	
	public void SetDestination(Transform destination) {
		this.destination = destination;
		
		if(destination.CompareTag(nodeTag)) {
			destinationIsNode = true;
		} else {
			destinationIsNode = false;
		}
	}
	
	public void StartDefense() {
		state = BehaviorState.defense;
		animationController.PlayDefense();
		
		CapsuleCollider cc = GetComponent<CapsuleCollider>();
		cc.center = new Vector3(0.45f, 3, -0.45f);
		cc.radius = 1.3f;
		
		lHand.enabled = false;
		rHand.enabled = false;
		
		shadow.transform.localPosition = new Vector3(0.5f, 0, -0.6f);
		shadow.transform.localScale = new Vector3(0.5f, 1, 0.5f);
		
		// Turning the component off stops Update, and BeAttacked and OnDie both ignore the defense
		// state, so none of these methods leave it.
		enabled = false;
	}
	
	public void BeAttacked () {
		if(health.dead || state == BehaviorState.defense)
			return;
		
		// if state or LastState is attack, cancel opening chest
		if(state == BehaviorState.attack || 
			(state == BehaviorState.attacked && lastState == BehaviorState.attack)) {
			if(chestController) {
				chestController.UnlockInterupt();
			}
		}
		
		animationController.PlayBeAttacked();
		
		// Repeated hits keep the state from before the first hit, so the NPC goes back to walking
		// or unlocking rather than to the hit state.
		if(state != BehaviorState.attacked) {
			lastState = state;
		}
		
		// first attack laserCannon when opening chest, another object attack npc
		if(lastState == BehaviorState.attacked) {
			lastState = BehaviorState.idle;
		}
		state = BehaviorState.attacked;
		lastChangeTime = Time.time;
	}
	
	public void OnDie () {
		if(state == BehaviorState.defense)
			return;
		animationController.PlayDeath();
		lHand.enabled = false;
		rHand.enabled = false;
		shadow.enabled = false;
		
		if(chestController) {
			chestController.StopUnlock();
		}
		
	}
	
	public void ChestOpened () {
		animationController.CancelAttack();
		state = BehaviorState.idle;
		destination = null;
		GameController.GetInstance().NPCOpenedChest();
		
		health.StartRecovery();
		
		lHand.enabled = false;
		rHand.enabled = false;
		if(chestController)
			chestController = null;
	}
	
	public float healthRatio {
		// This is the fraction of full health, e.g. 50 of 200 gives 0.25.
		get { return health.getHealth / health.getMaxHealth; }
	}
	
	public void SetHealtParticle (ParticleSystem healthParticle) {
		health.healthParticle = healthParticle;
		healthParticle.transform.parent = transform;
		healthParticle.transform.localPosition = Vector3.zero;
	}
}
