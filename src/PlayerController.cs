/*
 * Runs one player character. Awake and Start pick the body, gun and melee weapon from
 * GlobalManager's selections and apply attribute and level values to them. Each Update drives
 * auto-aim, gun fire, melee combos and super attacks from flags set by OnStartAttack, OnStopAttack
 * and PowerUp, and times melee hits, combo steps and trails from the normalized time of the
 * current animation. Weapon swaps requested through SetWeapon are queued and applied in
 * LateUpdate. Each weapon's Health component works as ammo or durability: shots and hits drain it,
 * and an exhausted melee weapon deals only weakRatio of its damage and force. Winning, failing and
 * dying stop the attack loop and hand control to GameController after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Uses AnimationController, TriggerOnMouseOrJoystick and PlayerHealth from the same GameObject,
/// plus its legacy animation and rigidbody components.
/// </summary>
public class PlayerController : MonoBehaviour {		
	public MovementMotor motor;
	
	//Player Inital Weapon
	public GunWeapon[] gunWeaponList;
	/// <summary>
	/// Both weapon lists are indexed by the selected and level indices from GlobalManager. A double
	/// weapon takes the entry just before it (index minus one) as its right-hand partner, so a
	/// double weapon must not be first in its list.
	/// </summary>
	public MeleeWeapon[] meleeWeaponList;	
	/// <summary>
	/// Only the entry at sPlayer stays active; Awake deactivates every other body.
	/// </summary>
	public GameObject[] playerList;
	
	//State
	[HideInInspector]
	public bool canSuperAttack;
	/// <summary>
	/// While true, Update keeps turning motor.facingDirection toward attackingEnemy, and
	/// canTurnDirection reports false.
	/// </summary>
	[HideInInspector]
	public bool lockDirection	= false;
	/// <summary>
	/// True from PowerUp until StopSuperAttack; while set, Update runs only superAttackControll.
	/// </summary>
	[HideInInspector]
	public bool isInvincible	= false;
	
	/// <summary>
	/// For Princk weapons, aiming and hit geometry are measured from this transform instead of the
	/// player's own position and axes.
	/// </summary>
	public Transform princkBasePosition;
	
	/// <summary>
	/// Set only while a Princk super attack is running.
	/// </summary>
	[HideInInspector]
	public bool isDash;
	
	[HideInInspector]
	public bool isDead 			= false;
	
	[HideInInspector]
	public bool isWin			= false;
	[HideInInspector]
	public bool isMissionWin	= false;
	[HideInInspector]
	public bool isFail			= false;
	
	/// <summary>
	/// Indices into playerList, gunWeaponList and meleeWeaponList; sGun and sMelee change when a
	/// queued weapon swap is applied.
	/// </summary>
	public int sPlayer			= 0;
	public int sGun				= 0;
	public int sMelee			= 0;
	
	/// <summary>
	/// rTrail serves single-trail weapons; lTrail also emits on SlashDouble combo steps 1 and 2 and
	/// during SlashDouble super attacks.
	/// </summary>
	public SlashWeaponTrail rTrail;
	public SlashWeaponTrail lTrail;
	
	/// <summary>
	/// forkline shows during Princk normal strikes and superForkline during the Princk super
	/// attack.
	/// </summary>
	public Renderer forkline;
	public Renderer superForkline;
	public GameObject reviveEffect;
	
	/// <summary>
	/// Moved to meleeTip and played by ShowWave for Hammer hits, Pan hits without a trail, and the
	/// Hammer super attack.
	/// </summary>
	public GameObject shockWave;
	private SmashHammerAnimationController smashHammerAnimationController;
	public Transform meleeTip;
	public GameObject shadow;
	public AudioSource gunSound;
	/// <summary>
	/// Shared by melee hit, looping attack, super attack and death sounds, so its clip and loop
	/// flag are reset before each use.
	/// </summary>
	public AudioSource meleeSound;
	public AudioClip reviveSound;
	public AudioClip superSound;
	public AudioClip[] deathClipList;
	
	//Private Module
	private bool equipMelee 	= false;
	/// <summary>
	/// Set by OnStartAttack according to the equipped weapon; ChangeWeapon turns one into the other
	/// so a held attack carries over to the new weapon.
	/// </summary>
	private bool firing			= false;
	private bool slashing		= false;	
	private GunWeapon gun;
	private GunWeapon gunR;
	private MeleeWeapon melee;
	private MeleeWeapon meleeR;
	/// <summary>
	/// Health components on the weapon objects used as ammo and durability; dead means the weapon
	/// is exhausted.
	/// </summary>
	private Health gunDuration;
	private Health meleeDuration;
	public DurationBarDisplay durationBar;
	private PlayerHealth health;
	/// <summary>
	/// Current auto-aim target. attackingEnemyHealth is refreshed only when the gun path picks a
	/// target.
	/// </summary>
	private Transform attackingEnemy;
	private Health attackingEnemyHealth;
	private float lastAimTime;
	/// <summary>
	/// Refilled from OverlapSphere before each melee step. Obstacle-tagged colliders are added too;
	/// they are only skipped when picking the closest target. HitEnemy nulls each entry it strikes,
	/// so an enemy is hit at most once per refill.
	/// </summary>
	private List<Transform> attackableEnemys;
	/// <summary>
	/// Filled by PowerUp within six times the melee length; only the Princk super attack reads it,
	/// nulling each enemy it hits.
	/// </summary>
	private List<Transform> superAttackableEnemys;
	
	/// <summary>
	/// While true and melee is equipped, ChangeWeapon refuses to switch. Set by OnLockMelee and
	/// cleared when the gun still has duration left.
	/// </summary>
	private bool lockMelee 		= false;
	private AnimationController animationController;
	
	private bool canShoot		= false;
	
	//Combo
	private int curCombo		= 0;
	/// <summary>
	/// curCombo indexes the melee attackAnimations, hitTime, damage and trailTime arrays. isCombo
	/// means the next step has been queued, and enterNextCombo arms that queueing once an animation
	/// passes 0.7.
	/// </summary>
	private bool isCombo		= false;
	private bool enterNextCombo = false;
	/// <summary>
	/// Time limit for the Slash and Pan super attacks, counted from invincibleBegin; e.g. begin at
	/// 12.0 ends them after 15.5.
	/// </summary>
	private float invincibleDuration;
	private float invincibleBegin;
	/// <summary>
	/// Records whether the gun was equipped when PowerUp forced melee, so StopSuperAttack can
	/// switch back.
	/// </summary>
	private	bool lastWeaponIsGun = false;
	/// <summary>
	/// Limits each combo step to one HitEnemy call within its hit window.
	/// </summary>
	private bool hitted 		= false;
	private bool superHitted 	= false;
	private bool shownedWave 	= false;
	private bool emitted 		= false;
	/// <summary>
	/// False while a non-machine-gun shot is in progress. This blocks the next shot and makes
	/// isAttacking true until RevolverShot, the muzzle timers in Update or a weapon change set it
	/// back.
	/// </summary>
	private bool gunAttacked = false;
	
	/// <summary>
	/// Layer bitmask for the OverlapSphere queries, built in Awake.
	/// </summary>
	private int enemyLayer;
	/// <summary>
	/// Normalized time of the current combo animation, read at the start of each attacking Update.
	/// </summary>
	private float meleeNormalizedTime;
	private string[] meleeAnimationNames;
	private string superAnimationName;
	private Vector3 hammerTip = new Vector3(0f, 0f, 4.6f);
	private Vector3 panTip = new Vector3(0.12f, 0f, 3.28f);
	
	/// <summary>
	/// Set by GunMuzzleOn. Update turns a single-shot muzzle off after muzzleDisableTime and the
	/// cartridge emitter after five times that.
	/// </summary>
	private float shotGunMuzzleStartTime = 0;
	
	//Weapon Change Quest
	private bool weaponReseted = false;
	/// <summary>
	/// Only one swap can be pending: SetWeapon ignores requests until LateUpdate clears this flag.
	/// </summary>
	private bool setWeaponQuest = false;
	private bool setWeaponQuestIsGun;
	private	int	setWeaponIndex;
	
	//Revive
	private float _deadTime;
	private bool reviveShowedGUI = false;
	
	/// <summary>
	/// Its state is cleared on revive so an attack held before death doesn't resume.
	/// </summary>
	private TriggerOnMouseOrJoystick attackTrigger;
	
	//Attribute:
	private float playerDamage;
	private float playerDamageUp;
	
	/// <summary>
	/// Multiplier for damage and knockback once meleeDuration is dead, e.g. 40 damage becomes 10.
	/// </summary>
	public float weakRatio = 0.25f;
		
	/// <summary>
	/// Time of the last bullet, loop hit or single-shot trigger, compared against the weapon
	/// frequency; -1 lets the first attack happen at once.
	/// </summary>
	private float lastFrameTime = -1;
	/// <summary>
	/// Minimum seconds between gun retargets: 0.5 for machine guns and 1.0 for other guns.
	/// </summary>
	private float coolAimTime = 0.5f;
	private string obstacleTag = "Obstacle";
	private float reviveInvincibleTime = 2f;
	
	//Tutorial System
	private bool inAttackTutorial = false;
	/// <summary>
	/// Counts attacks during the attack tutorial. The tutorial ends after 6 machine-gun bullets or
	/// loop hits, 3 HitEnemy calls, or any single bazooka, shotgun or revolver shot.
	/// </summary>
	private int tutorialAttackTimes = 0;
	private OperationTutorial operationTutorial;
	private bool inSwitchTutorial = false;
	
	public bool isMelee{
		get{
			return equipMelee;
		}
	}
	
	/// <summary>
	/// A shot that has not finished (gunAttacked false) counts as attacking even with no input
	/// held.
	/// </summary>
	public bool isAttacking{
		get{
			return slashing || firing || isCombo || gunAttacked==false;
		}
	}
	
	/// <summary>
	/// True in the middle of a Slash or SlashDouble swing, between 0.2 and 0.8 of the animation.
	/// </summary>
	public bool isSlashMeleeAttacking{
		get{
			return (meleeType==MeleeType.Slash || meleeType==MeleeType.SlashDouble) && meleeNormalizedTime<0.8f && meleeNormalizedTime>0.2f;
		}
	}
	
	public bool canUseMelee{
		get{
			return true;
		}
	}
	
	public bool isFullHealth{
		get{
			return health.getMaxHealth==health.getHealth;
		}
	}
	
	public float playerHealth{
		get{
			return health.getHealth;
		}
	}
	
	/// <summary>
	/// e.g. 50 of 200 health gives 0.25.
	/// </summary>
	public float healtRatio{
		get{
			return health.getHealth/health.getMaxHealth;
		}
	}
	
	public float getGunDuration{
		get{
			return gunDuration.getHealth;
		}
	}
	
	public float getMeleeDuration{
		get{
			return meleeDuration.getHealth;
		}
	}
	
	public bool canChangeWeapon{
		get{
			return isInvincible==false;
		}
	}
	
	/// <summary>
	/// A running super attack allows turning regardless of the other checks.
	/// </summary>
	public bool canTurnDirection{
		get{
			return (isAttacking==false && lockDirection==false && (meleeNormalizedTime<0.2f || meleeNormalizedTime>0.9f)) || isInvincible;
		}
	}
	
	public MeleeType meleeType{
		get{
			return melee.type;
		}
	}
	
	public float meleeLength{
		get{
			return melee.length;
		}
	}
	
	public Color meleeTrailColor{
		get{
			return melee.trailColor;
		}
	}
	
	public bool isLockMelee{
		get{
			return lockMelee;
		}
	}
	
	public float deadTime{
		get{
			return _deadTime;
		}
	}
	
	/************************************************************************\
	 * 
	 * Initialize
	 * 
	 * *********************************************************************
	 */
	void Awake () {
		animationController = GetComponent<AnimationController>();
		attackTrigger = GetComponent<TriggerOnMouseOrJoystick>();
		
		sGun=GlobalManager.selectedGun;
		sMelee=GlobalManager.selectedMelee;
		
		// The partner of a double gun is the entry just before the selected one.
		gun = gunWeaponList[sGun];
		if(gun.isDouble==true){
			gunR=gunWeaponList[sGun-1];
		}
		melee = meleeWeaponList[sMelee];
		if(melee.isDouble==true){
			meleeR=meleeWeaponList[sMelee-1];
		}
		
		// Every muzzle flash starts hidden and every gun but the selected one is deactivated. The
		// partner gun is deactivated here as well, so it is re-enabled just after the loop.
		for (int i=0;i<gunWeaponList.Length;i++) {
			if(gunWeaponList[i].muzzleFlash){
				gunWeaponList[i].muzzleFlash.SetActiveRecursively(false);
			}
			if(i!=sGun){
				gunWeaponList[i].gameObject.active=false;
			}
		}
		if(gun.isDouble==true){
			gunR.gameObject.active=true;
		}
		
		// Melee weapons with child objects need SetActiveRecursively so those children are hidden
		// too.
		for (int i=0;i<meleeWeaponList.Length;i++) {
			if(i!=sMelee){
				if(meleeWeaponList[i].hasChild){
					meleeWeaponList[i].gameObject.SetActiveRecursively(false);
				}else{
					meleeWeaponList[i].gameObject.active=false;
				}
			}
		}		
		if(melee.isDouble==true){
			meleeR.gameObject.active=true;
		}
		
		sPlayer=GlobalManager.selectedPlayer;
		for(int i=0;i<playerList.Length;i++){
			if(i!=sPlayer){
				playerList[i].active=false;
			}
		}
		
		// The player starts on the gun, so the melee renderers are hidden right after the
		// animation setup.
		animationController.Initial(gun, melee);
		
		gunDuration = gun.GetComponent<Health>();
		meleeDuration = melee.GetComponent<Health>();
		melee.renderer.enabled=false;
		if(melee.isDouble==true){
			meleeR.renderer.enabled=false;
		}
		if(melee.hasChild==true){
			melee.childRenderer.enabled=false;
		}
		
		equipMelee = false;
		firing = false;
		slashing = false;
		attackableEnemys = new List<Transform>();
		attackingEnemy = null;
		superAttackableEnemys = new List<Transform>();
		lastAimTime = Time.time;
		health = GetComponent<PlayerHealth>();
		lockMelee = false;
		if(durationBar){
			durationBar.SetWeapon(gunDuration, meleeDuration);
		}	
		canShoot = true;
		lockDirection = false;
		isInvincible = false;
		invincibleDuration = 3.5f;
		// Shifts 1 by the layer index, e.g. layer 8 gives the mask 256.
		enemyLayer = (1 << LayerMask.NameToLayer("Enemy"));
		superHitted = false;
		shownedWave = false;
		isDash = false;
		isDead = false;
		isWin = false;
		isMissionWin = false;
		isFail = false;
		// Names are cached so Update can index the animation by curCombo; LateUpdate rebuilds them
		// when the melee weapon changes.
		meleeAnimationNames = new string[melee.attackAnimations.Length];
		for (int i=0;i<meleeAnimationNames.Length;i++) {
			meleeAnimationNames[i] = melee.attackAnimations[i].name;
		}
		superAnimationName = melee.superAnimation.name;
		// Single-shot guns retarget at most once per second.
		if(gun.isMachineGun==false){
			coolAimTime = 1.0f;
		}
		
		//weapon set
		if(melee.type==MeleeType.Slash || melee.type==MeleeType.SlashDouble){
			rTrail.flat=true;
			lTrail.flat=true;
		}else{
			rTrail.flat=false;
			lTrail.flat=false;
		}
		if(melee.type==MeleeType.Pan){
			meleeTip.localPosition=panTip;
		}else if(melee.type==MeleeType.Hammer){
			meleeTip.localPosition=hammerTip;
		}
		
		rTrail.emit=false;
		lTrail.emit=false;
		forkline.enabled=false;
		superForkline.enabled=false;
		canSuperAttack=false;
		gunAttacked=true;
		
		// Must run before the attribute list is read below.
		GlobalManager.InitialPlayerAttribute();
		
		List<PlayerAttribute> _playerAttributes = GlobalManager.playerAttribute;
		// Speed is scaled by 1.4, e.g. 5 becomes 7.
		motor.SetSpeed(_playerAttributes[sPlayer].speed*1.4f);
		rigidbody.mass = _playerAttributes[sPlayer].weight;
		health.baseHealth = _playerAttributes[sPlayer].baseHealth;
		health.healthUp = _playerAttributes[sPlayer].healthUp;
		health.regenerateSpeed = _playerAttributes[sPlayer].healthRegenerateSpeed;
		health.regenerateCoolTime = _playerAttributes[sPlayer].healthRegenerateCool;
		playerDamage=_playerAttributes[sPlayer].damage;
		playerDamageUp=_playerAttributes[sPlayer].damageUp;
		
		weaponReseted=false;
		setWeaponQuest=false;
	}
	
	void Start(){
		// Loads the saved levels. Damage and duration are reset for every gun and melee weapon,
		// not only the selected ones, so a later swap already has levelled values.
		GlobalManager.InitializeFromPlayerPrefs();
		health.ResetHealthLevel(GlobalManager.characterLevel[sPlayer]);
		float damage=playerDamage+playerDamageUp*GlobalManager.characterLevel[sPlayer];
		for(int i=0;i<gunWeaponList.Length;i++){
			gunWeaponList[i].ResetDamage(GlobalManager.gunLevel[i], damage);
			Health duration = gunWeaponList[i].GetComponent<Health>();
			duration.ResetHealthLevel(GlobalManager.gunLevel[i]);
		}
		for(int i=0;i<meleeWeaponList.Length;i++){
			meleeWeaponList[i].ResetDamage(GlobalManager.meleeLevel[i], damage);
			Health duration = meleeWeaponList[i].GetComponent<Health>();
			duration.ResetHealthLevel(GlobalManager.meleeLevel[i]);
		}
				
		//gun spawnPoint
		if(gun.hasMuzzle){
			gun.muzzleFlash.transform.localPosition = gun.muzzlePosition;
		}
		gun.spawnPoint.localPosition = gun.slotPosition;
		if(gun.hasCartridgeCase){
			gun.cartridgeCase.transform.localPosition=gun.cartridgePosition;
		}
		if(gun.isDouble==true){
			if(gun.hasMuzzle){
				gunR.muzzleFlash.transform.localPosition = gunR.muzzlePosition;
			}
			// The right-hand spawn point mirrors the left one across x, e.g. (0.3, 1, 0.8) becomes
			// (-0.3, 1, 0.8).
			gunR.spawnPoint.localPosition = new Vector3(-gun.slotPosition.x, gun.slotPosition.y, gun.slotPosition.z);	
			if(gunR.hasCartridgeCase){
				gunR.cartridgeCase.transform.localPosition=gunR.cartridgePosition;
			}
		}
		smashHammerAnimationController = shockWave.GetComponent<SmashHammerAnimationController>();
				
		GameController.GetInstance().SetBonusArchive();
		
		if(!GlobalManager.useEffects){
			shadow.active=false;
			forkline.gameObject.active=false;
		}
		
		AudioController.GetInstance().SetSoundVolumn();
		// SetMuzzle starts and stops gunSound, so a machine gun's fire sound must loop to last
		// while the trigger is held.
		if(gun.isMachineGun==true){
			gunSound.loop=true;
		}
	}

	void Update () {
		// Resumes an attack that a weapon swap in the previous LateUpdate interrupted.
		if(weaponReseted==true){
			OnStartAttack();
			weaponReseted=false;
		}
		
		
		// With effects off no muzzle is ever shown, so the shot gate is reopened every frame.
		if(GlobalManager.useEffects==false){
			gunAttacked=true;
		}else{
			// A single shot ends once its muzzle has been on for muzzleDisableTime, or, if the gun
			// ejects cartridges, five times that. E.g. a start of 10.0 and a disable time of 0.1
			// give 10.1 and 10.5.
			if(gun.isMachineGun==false && gun.hasMuzzle==true && gun.muzzleFlash.active==true && Time.time>shotGunMuzzleStartTime+gun.muzzleDisableTime){
				SetMuzzle(false);
				if(gun.hasCartridgeCase==false){
					gunAttacked=true;
				}
			}
			if(gun.isMachineGun==false && gun.hasCartridgeCase==true && gun.cartridgeCase.emit==true && Time.time>shotGunMuzzleStartTime+gun.muzzleDisableTime*5.0f){
				gun.cartridgeCase.emit=false;
				gunAttacked=true;
			}
		}
		
				
		/***************************\
		 * Win or Fail Special View
		 * *************************
		 */
		if(isWin==true){
			transform.rotation=Quaternion.Euler(0, 180, 0);
			if(gun.muzzleFlash.active==true && gun.isMachineGun==true){
				SetMuzzle(false);
			}
			return;
		}else if(isDead==true || isFail==true){
			if(gun.muzzleFlash.active==true && gun.isMachineGun==true){
				SetMuzzle(false);
			}
			return;
		}
		
		/***************************\
		 * Attack Control System
		 * *************************
		 */
		
		
		if(isInvincible==true){
			superAttackControll();				
			return;
		}
		
		// Post-revive invincibility ends reviveInvincibleTime seconds after
		// SetHealthInvincible(false) stamped _deadTime, e.g. at 32.0 for a stamp of 30.0.
		if(reviveShowedGUI==true){
			if(Time.time - _deadTime>reviveInvincibleTime && isInvincible==false){
				health.isInvinsible=false;
				reviveShowedGUI=false;
			}
		}
		
		// While locked on, the player keeps facing the target. A single gun measures from a point
		// gun.length behind its spawn point, Princk from princkBasePosition, and anything else
		// from the player. Height is dropped so the turn stays horizontal.
		if(lockDirection==true && attackingEnemy!=null && attackingEnemy.gameObject.active==true && GameController.GetInstance().autoAim==true){
			Vector3 distance = Vector3.zero;
			if(equipMelee==false && gun.isDouble == false){
				distance=attackingEnemy.position-(gun.spawnPoint.position-gun.spawnPoint.forward*gun.length);
			}else if(equipMelee==true && melee.type==MeleeType.Princk){
				distance=attackingEnemy.position-princkBasePosition.position;
			}else{
				distance=attackingEnemy.position-transform.position;
			}
			distance.y=0;			
			motor.facingDirection=distance;
		}

		// Read even while the gun is equipped; the hit and trail checks at the end of Update use
		// it.
		meleeNormalizedTime = animation[meleeAnimationNames[curCombo]].normalizedTime;
		// Looping melee animations keep counting past 1, so only the fraction is kept, e.g. 2.35
		// becomes 0.35.
		if(melee.isLoop==true && GlobalManager.useEffects==true){
			meleeNormalizedTime=meleeNormalizedTime-Mathf.Floor(meleeNormalizedTime);
		}
		if(firing==true){	
			if(GameController.GetInstance().autoAim==true){
				// A new target is chosen when there is none, when it is inactive or dead, or when
				// coolAimTime has passed and either a machine gun is firing or the last single
				// shot has finished.
				if(attackingEnemy==null || (attackingEnemy!=null && (attackingEnemy.gameObject.active==false || (attackingEnemy!=null && attackingEnemyHealth.dead==true)) || (Time.time>lastAimTime+coolAimTime && (gun.isMachineGun==true || gunAttacked==true)))){
					lastAimTime = Time.time;
					Collider[] enemys = Physics.OverlapSphere(transform.position, 20.0f, enemyLayer);
					attackableEnemys.Clear();				
					float closestDistance = 10000f;
					int closestIndex = -1;	
					for(int i=0;i<enemys.Length;i++){
						attackableEnemys.Add(enemys[i].transform);
						if(enemys[i].CompareTag(obstacleTag)==true){
							continue;
						}
						// Squared distance minus half the squared z extent, so bulky enemies rank
						// closer. E.g. 6 units away with extent 2 scores 36 − 2 = 34.
						float distance = (enemys[i].transform.position-transform.position).sqrMagnitude-(enemys[i].bounds.extents.z*enemys[i].bounds.extents.z)*0.5f;
						if(closestDistance>distance){
							closestDistance=distance;
							closestIndex=i;
						}
					}
					if(closestIndex!=-1 && attackableEnemys[closestIndex]!=null){
						attackingEnemy=attackableEnemys[closestIndex];
						attackingEnemyHealth = attackingEnemy.GetComponent<Health>();
					}else{
						attackingEnemy=null;
					}
				}
				
				if(attackingEnemy!=null){
					Vector3 distance = Vector3.zero;
					if(gun.isDouble==false){
						distance=attackingEnemy.position-(gun.spawnPoint.position-gun.spawnPoint.forward*gun.length);
					}else{
						distance=attackingEnemy.position-transform.position;
					}
					distance.y=0;				
					motor.facingDirection=distance;
					// Bullets are only allowed once the facing is within 20 degrees of the target;
					// with no target, firing is free.
					if(Vector3.Angle(distance, transform.forward)<20.0f){
						canShoot=true;
					}else{
						canShoot=false;
					}				
				}else{					
					motor.facingDirection=Vector3.zero;
					canShoot=true;
				}
			}
			
			// A machine gun plays its attack animation every frame. A single-shot gun starts one
			// only when frequency has elapsed, no shot animation is playing and the previous shot
			// has finished, then closes the gate until that shot completes.
			if(gun.isMachineGun==true){
				animationController.PlayGunAttack();
			}else{
				if(Time.time>lastFrameTime+gun.frequency && animationController.IsPlayingGunAttack()==false && gunAttacked==true){
					animationController.PlayGunAttack();
					lastFrameTime=Time.time;
					lockDirection=true;
					if(gun.isMachineGun==false){
						gunAttacked=false;
					}
				}
			}
			// Machine-gun bullets are spawned here at one per gun.frequency while the gun has
			// duration, e.g. 0.1 gives ten bullets a second, each costing durationDamage.
			if(gun.isMachineGun == true && Time.time>lastFrameTime+gun.frequency && gunDuration.dead==false){
				if(canShoot==true || GameController.GetInstance().autoAim==false){
					GameObject g = Spawner.Spawn(gun.bulletPrefab, gun.spawnPoint.position, gun.spawnPoint.rotation);
					SimpleBullet s = g.GetComponent<SimpleBullet>();
					s.Initial(gun.force, gun.damage, gun.length);
					if(sGun==3){
						s.SetLowHeight();
					}
					// The right gun spawns from its own point with the left gun's force and damage
					// but its own range.
					if(gun.isDouble==true){
						GameObject g2 = Spawner.Spawn(gunR.bulletPrefab, gunR.spawnPoint.position, gunR.spawnPoint.rotation);
						SimpleBullet s2 = g2.GetComponent<SimpleBullet>();
						s2.Initial(gun.force, gun.damage, gunR.length);
					}
					lastFrameTime=Time.time;
					gunDuration.OnDamage(gun.durationDamage);
					
					if(inAttackTutorial && operationTutorial!=null){
						tutorialAttackTimes++;
						if(tutorialAttackTimes>=6){
							StopAttackTutorial();
						}
					}
				}
			}
		}else if(slashing==true || isCombo==true){
			
			// With effects off, a looping melee weapon skips animation timing. It retargets the
			// nearest enemy once per second, hits every melee.frequency seconds, and returns
			// before the hit and trail logic below.
			if(GlobalManager.useEffects==false && melee.isLoop==true){
				float aimCold = 1.0f;
				if(Time.time>lastAimTime+aimCold){
					lastAimTime = Time.time;
					Collider[] enemys = Physics.OverlapSphere(transform.position, melee.length*1.5f, enemyLayer);
					attackableEnemys.Clear();				
					float closestDistance = 10000f;
					int closestIndex = -1;	
					for(int i=0;i<enemys.Length;i++){
						attackableEnemys.Add(enemys[i].transform);
						if(enemys[i].CompareTag(obstacleTag)==true){
							continue;
						}
						float distance = (enemys[i].transform.position-transform.position).sqrMagnitude-(enemys[i].bounds.extents.z*enemys[i].bounds.extents.z)*0.5f;
						if(closestDistance>distance){
							closestDistance=distance;
							closestIndex=i;
						}
					}
					if(closestIndex!=-1 && attackableEnemys[closestIndex]!=null){
						attackingEnemy=attackableEnemys[closestIndex];
					}else{
						attackingEnemy=null;
					}
				}
				
				if(attackingEnemy!=null){
					Vector3 distance = Vector3.zero;
					distance=attackingEnemy.position-(transform.position);
					distance.y=0;				
					motor.facingDirection=distance;
				}else{					
					motor.facingDirection=Vector3.zero;
				}

				if(Time.time>lastFrameTime+melee.frequency){				
					HitEnemy(false);
					lastFrameTime=Time.time;
					if(inAttackTutorial && operationTutorial!=null){
						tutorialAttackTimes++;
						if(tutorialAttackTimes>=6){
							StopAttackTutorial();
						}
					}
				}
				return;
			}else{
				// A combo step restarts when its animation has stopped, or when a looping weapon
				// that already hit has wrapped back before its hit time. The per-step flags are
				// cleared and the nearest enemy within 1.5 times the melee length is faced.
				if(!animation.IsPlaying(meleeAnimationNames[curCombo]) || (hitted==true && melee.isLoop==true && meleeNormalizedTime<melee.hitTime[curCombo])){
					isCombo=false;
					hitted=false;
					emitted=false;
					enterNextCombo=false;
					
					animationController.PlayMeleeAttack(curCombo);
					
					Collider[] enemys = Physics.OverlapSphere(transform.position, melee.length*1.5f, enemyLayer);
					attackableEnemys.Clear();				
					float closestDistance = 10000f;
					int closestIndex = -1;
					for(int i=0;i<enemys.Length;i++){
						attackableEnemys.Add(enemys[i].transform);
						if(enemys[i].CompareTag(obstacleTag)==true){
							continue;
						}
						float distance = (enemys[i].transform.position-transform.position).sqrMagnitude-(enemys[i].bounds.extents.z*enemys[i].bounds.extents.z)*0.5f;
						if(closestDistance>distance){
							closestDistance=distance;
							closestIndex=i;
						}
					}
					Vector3 direction = Vector3.zero;
					if(closestIndex!=-1 && attackableEnemys[closestIndex]!=null){
						attackingEnemy=attackableEnemys[closestIndex];
						if(melee.type == MeleeType.Princk){
							direction=attackingEnemy.position-princkBasePosition.position;
						}else{
							direction=attackingEnemy.position-transform.position;
						}
						
					}
					direction.y=0;
					motor.facingDirection=direction;
					
					// Direction stays locked only while the chosen target is active.
					if(attackingEnemy!=null && attackingEnemy.gameObject.active==true){
						lockDirection = true;
					}
				}		
				
				// Once past 0.7 a non-looping step arms the combo. The step then advances after
				// 0.7 for Princk or 0.8 otherwise, if the melee weapon still has duration. The
				// modulo wraps the last step to the first, e.g. step 2 of 3 becomes 0.
				float nextCombo = melee.type==MeleeType.Princk?0.70f:0.80f;
				if(enterNextCombo==false && melee.isLoop==false && isCombo==false && meleeNormalizedTime>0.7f){
					enterNextCombo=true;
				}
				
				if(enterNextCombo==true && meleeNormalizedTime>nextCombo && meleeDuration.dead==false){
					curCombo++;
					curCombo%=melee.attackAnimations.Length;
					isCombo=true;
				}
				
				// If an animation nears its end with no step queued, the combo resets and aim is
				// released.
				if(isCombo==false && meleeNormalizedTime>0.9f){
					curCombo=0;
					lockDirection=false;
					attackingEnemy=null;
				}
			}
		}else{
			// With no attack input, a step already queued still advances and a looping weapon is
			// cancelled at once. A hit followed by a time below the hit point means a new cycle
			// began, so the combo restarts.
			if(enterNextCombo && meleeNormalizedTime>0.8f && meleeDuration.dead==false){
				curCombo++;
				curCombo%=melee.attackAnimations.Length;
				isCombo=true;
			}
			if(equipMelee==true && melee.isLoop==true){
				animationController.LoopCancel();
				lockDirection=false;
				meleeSound.Stop();
			}
			if(isCombo==false && meleeNormalizedTime>0.9f){
				curCombo=0;
				lockDirection=false;
				attackingEnemy=null;
			}
			if(hitted==true && meleeNormalizedTime<melee.hitTime[curCombo]){
				curCombo=0;
			}
		}
		
		// Each step hits once, between hitTime and 0.2 after it, e.g. 0.4 to 0.6. The third step
		// (curCombo 2) hits every enemy in range; past the window, aim is released.
		if(hitted==false && meleeNormalizedTime>melee.hitTime[curCombo] && meleeNormalizedTime<melee.hitTime[curCombo]+0.2f){
			hitted=true;			
			if(curCombo == 2){
				HitEnemy(true);
			}else{
				HitEnemy(false);
			}
		}else if(meleeNormalizedTime>melee.hitTime[curCombo]+0.2f){
			
			lockDirection = false;
			attackingEnemy=null;
		}
		
		// The trail turns on once per step inside its trailTime range: left only on SlashDouble
		// step 1, both on step 2, right for other trail weapons, and the forkline for Princk.
		if(emitted==false && meleeNormalizedTime>melee.trailTime[curCombo].begin && meleeNormalizedTime<melee.trailTime[curCombo].end){
		
			if(melee.type==MeleeType.SlashDouble && curCombo==1){
				lTrail.emit=true;
			}else if(melee.type==MeleeType.SlashDouble && curCombo==2){
				lTrail.emit=true;
				rTrail.emit=true;
			}else if(melee.useTrail){
				rTrail.emit=true;
			}else if(melee.type == MeleeType.Princk){
				forkline.enabled=true;
			}
			emitted = true;
		}else if(emitted==true && meleeNormalizedTime>melee.trailTime[curCombo].end && isInvincible==false){
			
			lTrail.emit=false;
			rTrail.emit=false;
			if(melee.type == MeleeType.Princk){
				forkline.enabled=false;
			}
		}
	}
	
	/// <summary>
	/// Applies a queued swap after Update has run. Nothing happens during combo step 2, so the
	/// third strike is never cut off, and gun swaps also wait out a super attack.
	/// </summary>
	void LateUpdate(){
		
		if(curCombo == 2){
			return;
		}
		if(setWeaponQuest==true){
			if(setWeaponQuestIsGun==true){
				if(isInvincible==true){
					return;
				}
				// Choosing the current gun refills its duration and switches to it.
				if(setWeaponIndex==sGun){
					gunDuration.OnRecoveryAll();
					lockMelee=false;
					if(equipMelee==true){
						ChangeWeapon();
					}
				}else{
					// An ongoing attack is restarted next Update through weaponReseted.
					if(firing==true || slashing==true){
						weaponReseted=true;
					}
					// Any leftover single-shot muzzle or cartridge state is cleared before the old
					// gun is hidden.
					if(gun.isMachineGun==false && gun.hasCartridgeCase==true && gun.cartridgeCase.emit==true){
						gun.cartridgeCase.emit=false;
						SetMuzzle(false);
					}else if(gun.isMachineGun==false && gun.hasMuzzle==true && gun.muzzleFlash.active==true){
						SetMuzzle(false);
					}
					gunAttacked=true;
					// Called while gun still refers to the old weapon, so the old machine-gun
					// sound and animation are stopped.
					OnStopAttack();
					if(gun.isDouble==true){
						gunR.gameObject.active=false;
					}
					gun.gameObject.active=false;
					sGun=setWeaponIndex;
					gun = gunWeaponList[sGun];
					gun.gameObject.active=true;
					if(gun.isDouble==true){
						gunR=gunWeaponList[sGun-1];
						gunR.gameObject.active=true;
					}				
					animationController.SetGun(gun);
					gunDuration = gun.GetComponent<Health>();
					// The new gun starts with full duration.
					gunDuration.Restart();
					lockMelee=false;
					attackingEnemy=null;
	
					durationBar.SetWeapon(gunDuration, meleeDuration);				
					durationBar.Change(0);
					
					// If melee is equipped, ChangeWeapon switches to the gun and turns its
					// renderers on; otherwise they are turned on here.
					if(equipMelee==true){
						ChangeWeapon();
					}else{
						gun.renderer.enabled=true;
						if(gun.isDouble==true){
							gunR.renderer.enabled=true;
						}
					}
					if(gun.isMachineGun==true){
						coolAimTime=0.5f;
					}else{
						coolAimTime=1.0f;
					}
					
					//gun spawnPoint
					if(gun.hasMuzzle){
						gun.muzzleFlash.transform.localPosition = gun.muzzlePosition;
					}
					gun.spawnPoint.localPosition = gun.slotPosition;
					if(gun.hasCartridgeCase){
						gun.cartridgeCase.transform.localPosition=gun.cartridgePosition;
					}
					if(gun.isDouble==true){
						if(gun.hasMuzzle){
							gunR.muzzleFlash.transform.localPosition = gunR.muzzlePosition;
						}
						gunR.spawnPoint.localPosition = new Vector3(-gun.slotPosition.x, gun.slotPosition.y, gun.slotPosition.z);	
						if(gunR.hasCartridgeCase){
							gunR.cartridgeCase.transform.localPosition=gunR.cartridgePosition;
						}
					}
					
					gunSound.loop=gun.isMachineGun;
				}				
			}else{
				// Choosing the current melee weapon refills its durability and switches to it.
				if(setWeaponIndex==sMelee){
					meleeDuration.OnRecoveryAll();
					if(equipMelee==false){
						ChangeWeapon();
					}
				}else{
					if(firing==true || slashing==true){
						weaponReseted=true;
					}
					// Combo state is reset because the new weapon's animation and timing arrays
					// can differ in length.
					curCombo=0;
					isCombo=false;
					hitted=false;
					emitted=false;
					enterNextCombo=false;
					shownedWave=false;
					
					OnStopAttack();
					if(melee.hasChild){
						melee.gameObject.SetActiveRecursively(false);
					}else{
						melee.gameObject.active=false;
					}
					if(melee.isDouble==true){
						meleeR.gameObject.active=false;
					}
					sMelee=setWeaponIndex;
					melee = meleeWeaponList[sMelee];
					if(melee.hasChild){
						melee.gameObject.SetActiveRecursively(true);
					}else{
						melee.gameObject.active=true;
					}
					if(melee.isDouble==true){
						meleeR=meleeWeaponList[sMelee-1];
						meleeR.gameObject.active=true;
					}
					animationController.SetMelee(melee);
					meleeDuration = melee.GetComponent<Health>();
					meleeDuration.Restart();				
					durationBar.SetWeapon(gunDuration, meleeDuration);
					durationBar.Change(1);
										
					if(equipMelee==false){
						ChangeWeapon();
					}else{
						melee.renderer.enabled=true;
						if(melee.isDouble==true){
							meleeR.renderer.enabled=true;
						}
						if(melee.hasChild==true){
							melee.childRenderer.enabled=true;
						}
					}
					
					meleeAnimationNames = new string[melee.attackAnimations.Length];
					for (int i=0;i<meleeAnimationNames.Length;i++) {
						meleeAnimationNames[i] = melee.attackAnimations[i].name;
					}
					superAnimationName = melee.superAnimation.name;
					
					rTrail.TrailReset();
					lTrail.TrailReset();
					
					if(melee.type==MeleeType.Pan){
						meleeTip.localPosition=panTip;
					}else if(melee.type==MeleeType.Hammer){
						meleeTip.localPosition=hammerTip;
					}
					if(melee.type==MeleeType.Slash || melee.type==MeleeType.SlashDouble){
						rTrail.flat=true;
						lTrail.flat=true;
					}else{
						rTrail.flat=false;
						lTrail.flat=false;
					}
					
					rTrail.emit=false;
					lTrail.emit=false;
					forkline.enabled=false;
					superForkline.enabled=false;
					
					// During a super attack the new weapon gets its super visuals at once.
					if(isInvincible==true){
						if(melee.type==MeleeType.Slash || melee.type==MeleeType.Pan || melee.type==MeleeType.SlashDouble){
							rTrail.emit=true;
						}
						if(melee.type==MeleeType.SlashDouble){
							lTrail.emit=true;				
						}
						if(melee.type==MeleeType.Princk){
							superForkline.enabled=true;
						}
					}
				}
			}
			setWeaponQuest=false;
		}
	}
	
	/// <summary>
	/// Only queues the swap; the first request wins until LateUpdate applies it.
	/// </summary>
	public void SetWeapon(int index, bool isGun){
		if(setWeaponQuest==true){
			return;
		}
		setWeaponQuest=true;
		setWeaponQuestIsGun=isGun;
		setWeaponIndex=index;
	}
	
	/// <summary>
	/// Toggles between gun and melee. The switch tutorial ends even if the toggle is refused, and
	/// the toggle is refused while melee is locked or after a win, failure or death.
	/// </summary>
	public void ChangeWeapon(){
		if(inSwitchTutorial==true && operationTutorial!=null){
			StopSwitchTutorial();
		}
		if((lockMelee==true && equipMelee==true) || isDead==true || isWin==true || isFail==true){
			return;
		}
		isCombo=false;
		enterNextCombo=false;
		curCombo=0;
		lockDirection=false;
		attackingEnemy=null;
		rTrail.emit=false;
		lTrail.emit=false;
		forkline.enabled=false;
		gunAttacked=true;
		// A held gun attack becomes a melee attack, the gun is hidden, and auto-aim is forced on
		// for melee.
		if(equipMelee==false){
			if(firing==true){
				firing=false;
				if(gun.isMachineGun==true){
					SetMuzzle(false);
				}
				slashing=true;
			}
			equipMelee=true;
			melee.renderer.enabled=true;			
			gun.renderer.enabled=false;
			if(gun.isDouble){
				gunR.renderer.enabled=false;
			}
			if(melee.isDouble==true){
				meleeR.renderer.enabled=true;
			}
			if(melee.hasChild==true){
				melee.childRenderer.enabled=true;
			}
			animationController.PlayMeleeIdle();
			if(GameController.GetInstance().autoAim==false){
				GameController.GetInstance().OnChangeAutoAimState();
			}	
			
			durationBar.Change(1);
			if(gun.isMachineGun==false && gun.hasCartridgeCase==true && gun.cartridgeCase.emit==true){
				gun.cartridgeCase.emit=false;
				SetMuzzle(false);
			}
			
		}else{
			// A held melee attack becomes gun fire, restarting the machine-gun muzzle, and
			// auto-aim is forced off.
			if(slashing==true){
				slashing=false;
				firing=true;
				if(gun.isMachineGun==true){
					SetMuzzle(true);
				}
			}
			equipMelee=false;
			melee.renderer.enabled=false;
			gun.renderer.enabled=true;
			if(gun.isDouble==true){
				gunR.renderer.enabled=true;
			}
			if(melee.isDouble==true){
				meleeR.renderer.enabled=false;
			}
			if(melee.hasChild==true){
				melee.childRenderer.enabled=false;
			}
			animationController.PlayGunIdle();
			if(GameController.GetInstance().autoAim==true){
				GameController.GetInstance().OnChangeAutoAimState();
			}	
			
			durationBar.Change(0);
			if(melee.isLoop==true){
				meleeSound.Stop();
			}
		}	
	}
	
	public void LevelUp(){
	}
	
	/// <summary>
	/// Melee stays locked during a super attack even after a refill.
	/// </summary>
	public void AddBullets(){
		gunDuration.OnRecoveryAll();
		if(isInvincible==false){
			lockMelee=false;
		}
	}
	
	public void AddHealth(float amount){
		health.OnRecovery(amount);
	}
	
	public void OnStartAttack(){
		// Ignored while the game is paused with a time scale of zero, or after death, a win or a
		// failure.
		if(Time.timeScale==0 || isDead==true || isWin==true || isFail==true){
			return;
		}
		if(equipMelee==false){
				
			firing = true;
			if(gun.isMachineGun==true){
				SetMuzzle(true);
			}
		}else{
			slashing = true;			
		}

	}
	
	public void OnStopAttack(){
		if(equipMelee==false){
		
			firing = false;
			if(gun.isMachineGun==true){
				SetMuzzle(false);
			}
			// Also cancels the gun attack animation so a pending single shot doesn't play on.
			animationController.CancelGunAttack();
		}else{
			slashing = false;
		}
	}
	
	public void ResetAttackTrigger(){
		attackTrigger.ResetTrigger();
	}
	
	/// <summary>
	/// Records the current weapon and starts invincibility. Melee is forced and locked,
	/// type-specific effects start, and enemies within six times the melee length are collected for
	/// the Princk sweep, e.g. length 2 gives 12.
	/// </summary>
	public void PowerUp(){
		if(isDead==true || isWin==true || isFail==true){
			return;
		}
		canSuperAttack=false;
		if(isInvincible==false && equipMelee==false){
			lastWeaponIsGun=true;
		}else if(isInvincible==false && equipMelee==true){
			lastWeaponIsGun=false;
		}
		curCombo=0;		
		isInvincible=true;
		invincibleBegin = Time.time;
		health.isInvinsible=true;
		OnLockMelee();
		
		//effects
		if(melee.type==MeleeType.Slash){
			rTrail.emit=true;
		}else if(melee.type==MeleeType.SlashDouble){
			rTrail.emit=true;
			lTrail.emit=true;
		}else{
			rTrail.emit=lTrail.emit=false;	
			if(melee.type==MeleeType.Princk){
				meleeSound.clip=melee.superAttackSound;
				meleeSound.Play();				
			}
		}		
		forkline.enabled=false;
		
		superAttackableEnemys.Clear();
		Collider[] enemys = Physics.OverlapSphere(transform.position, melee.length*6.0f, enemyLayer);
		for(int i=0;i<enemys.Length;i++){
			superAttackableEnemys.Add(enemys[i].transform);
		}
		AudioController.GetInstance().Play(superSound);
	}
	
	/// <summary>
	/// ChangeWeapon only refuses when melee is both locked and equipped, so this switches to melee
	/// first and then locks it.
	/// </summary>
	public void OnLockMelee(){
		if(equipMelee==false){
			ChangeWeapon();
		}
		lockMelee=true;
	}
	
	/// <summary>
	/// Melee stays locked while the gun is exhausted.
	/// </summary>
	public void OnCancelMeleeAttack(){
		isCombo=false;
		enterNextCombo=false;
		if(gunDuration.dead==false){
			lockMelee=false;
		}
	}
	
	private void ShowWave(bool superAttack=false){
		if(GlobalManager.useEffects==false){
			return;
		}
		shockWave.transform.position=meleeTip.position;
		shockWave.SetActiveRecursively(true);
		if(superAttack==true){
			smashHammerAnimationController.PlaySuper();
		}else{
			smashHammerAnimationController.PlayNormal();
		}
	}	
	
	/// <summary>
	/// Strikes the entries in attackableEnemys using the player's flattened forward and right axes,
	/// or princkBasePosition's for Princk. Each struck enemy is nulled, takes damage and knockback
	/// scaled by weakRatio when the weapon is exhausted, and costs the weapon durationDamage.
	/// </summary>
	public void HitEnemy(bool attackAll=false){
		Vector3 forward = transform.forward;
		if(melee.type == MeleeType.Princk){
			forward=princkBasePosition.forward;
		}
		forward.y=0;
		forward.Normalize();
		Vector3 right = transform.right;
		if(melee.type == MeleeType.Princk){
			right=princkBasePosition.right;
		}
		right.y=0;
		right.Normalize();
		
		
		if(melee.type == MeleeType.Hammer || (melee.type == MeleeType.Pan && melee.useTrail==false)){
			ShowWave();
		}
		
		bool hit = false;
		for(int i=0;i<attackableEnemys.Count;i++){
			if(attackableEnemys[i]==null || attackableEnemys[i].gameObject.active==false){
				continue;
			}
			// Aims 1.5 units along the enemy's up axis, then drops height so all tests are
			// horizontal.
			Vector3 toward = attackableEnemys[i].position+attackableEnemys[i].up*1.5f - transform.position;			
			toward.y=0;
						
			float forwardBeam = Vector3.Dot(forward, toward);
			float rightBeam = Vector3.Dot(right, toward);
			float length = 0;			
			
			float distance = toward.sqrMagnitude;
			
			switch(melee.type){
			case MeleeType.Slash:
			case MeleeType.SlashDouble:
				// Slash weapons reach melee.length plus 40% of the enemy's depth, and hit only in
				// front unless attackAll is set for a single weapon.
				length= melee.length + attackableEnemys[i].collider.bounds.size.z*0.4f;
				if(distance<length*length){
					if(forwardBeam>0 || (attackAll && melee.isDouble==false)){
						toward.Normalize();
						if(melee.isLoop==false){
							// Knockback turns 90 degrees sideways: steps 0 and 2 push one way and
							// step 1 the other. E.g. toward (1,0,0) becomes (0,0,1) on step 0 and
							// (0,0,-1) on step 1.
							switch(curCombo){
							case 0:
								toward=new Vector3(-toward.z, 0, toward.x);
								break;
							case 1:
								toward=new Vector3(toward.z, 0, -toward.x);
								break;
							case 2:
								toward=new Vector3(-toward.z, 0, toward.x);
								break;
							}
						}
						
						//Add Force
						if(attackableEnemys[i].rigidbody){
							Vector3 addForce=toward.normalized*melee.force;
							if(meleeDuration.dead==true){
								addForce*=weakRatio;
							}
							attackableEnemys[i].rigidbody.AddForceAtPosition(addForce, attackableEnemys[i].position, ForceMode.Impulse);
						}
						
						Health health = attackableEnemys[i].GetComponent<Health>();
						if(health){
							if(meleeDuration.dead==true){
								health.OnDamage(melee.damage[curCombo]*weakRatio, false, false);
							}else{
								health.OnDamage(melee.damage[curCombo], false, false);
							}
						}
						meleeDuration.OnDamage(melee.durationDamage);					
						attackableEnemys[i]=null;
						hit=true;
					}					
				}
				break;
			case MeleeType.Princk:
			case MeleeType.Hammer:
			case MeleeType.Pan:
				// Blunt and thrust weapons hit within a short radius of 0.3 times the length, or
				// inside a box in front reaching length plus 40% of the enemy depth forward and 2
				// plus that depth to each side.
				length= melee.length*0.3f + attackableEnemys[i].collider.bounds.size.z*0.4f;
				if(distance<length*length || (forwardBeam>0 && forwardBeam<melee.length+attackableEnemys[i].collider.bounds.size.z*0.4f && Mathf.Abs(rightBeam)<2.0f+attackableEnemys[i].collider.bounds.size.z*0.4f)){
					
					//Add Force
					if(attackableEnemys[i].rigidbody){
						Vector3 addForce=toward.normalized*melee.force;
						if(meleeDuration.dead==true){
							addForce*=weakRatio;
						}
						attackableEnemys[i].rigidbody.AddForceAtPosition(addForce, attackableEnemys[i].position, ForceMode.Impulse);
					}
					
					Health health = attackableEnemys[i].GetComponent<Health>();
					if(health){
						if(meleeDuration.dead==true){
							health.OnDamage(melee.damage[curCombo]*weakRatio, false, false);
						}else{
							health.OnDamage(melee.damage[curCombo], false, false);
						}
					}
					meleeDuration.OnDamage(melee.durationDamage);
					
					attackableEnemys[i]=null;
					hit=true;
				}
				break;
			}
		}
		// A non-looping hit plays hitSound and a miss plays attackSound once; a looping weapon
		// keeps attackSound looping.
		if(hit==true && melee.isLoop==false){
			meleeSound.clip=melee.hitSound;
			meleeSound.Play();
		}else if(melee.isLoop==true){
			if(meleeSound.loop==false){
				meleeSound.clip=melee.attackSound;
				meleeSound.loop=true;
				meleeSound.Play();
			}
			if(meleeSound.isPlaying==false){
				meleeSound.Play();
			}
			
		}else{
			meleeSound.loop=false;
			meleeSound.clip=melee.attackSound;
			meleeSound.Play();
		}
		
		if(inAttackTutorial && operationTutorial!=null){
			tutorialAttackTimes++;
			if(tutorialAttackTimes>=3){
				StopAttackTutorial();
			}
		}
	}
	
	/// <summary>
	/// Super damage for each weapon type. Knockback becomes superForce for enemies the blow kills.
	/// </summary>
	private void superAttack(){
		Vector3 forward = transform.forward;
		if(melee.type == MeleeType.Princk){
			forward=princkBasePosition.forward;
		}
		forward.y=0;
		forward.Normalize();
		Vector3 right = transform.right;
		if(melee.type == MeleeType.Princk){
			right=princkBasePosition.right;
		}
		right.y=0;
		right.Normalize();
		
		switch(melee.type){
		case MeleeType.Slash:
		case MeleeType.SlashDouble:
			if(melee.isLoop==true && meleeSound.loop==true){
				meleeSound.loop=false;
			}			
			meleeSound.clip=melee.superAttackSound;
			meleeSound.Play();
			// Slash hits every enemy within 0.9 times the length and pushes it outward.
			Collider[] enemys = Physics.OverlapSphere(transform.position, melee.length*0.9f, enemyLayer);								
			for(int i=0;i<enemys.Length;i++){
				Vector3 toward = enemys[i].transform.position - transform.position;
	
				Health health = enemys[i].GetComponent<Health>();
				if(health){
					health.OnDamage(melee.superDamage, true, false);
				}
				float force = melee.force;
				if(health && health.dead==true){
					force = melee.superForce;
				}
				
				//Add Force
				if(enemys[i].rigidbody){
					Vector3 addForce=toward.normalized*force;
					enemys[i].rigidbody.AddForceAtPosition(addForce, enemys[i].transform.position, ForceMode.Impulse);
				}
				
			}
			break;
		case MeleeType.Princk:
			for(int i=0;i<superAttackableEnemys.Count;i++){
				if(superAttackableEnemys[i]!=null && superAttackableEnemys[i].gameObject.active==true){					
				
					Vector3 toward = superAttackableEnemys[i].position - transform.position;
					toward.y=0;
					float forwardBeam = Vector3.Dot(forward, toward);
					float rightBeam = Vector3.Dot(right, toward);
					
					// Princk hits enemies in front up to 2 × length − 1 forward, e.g. under 5 for
					// length 3, and within 4 plus 40% of their depth sideways. It pushes them away
					// from its centreline.
					if(forwardBeam>0 && Mathf.Abs(forwardBeam)+1 < melee.length*2){
						if(Mathf.Abs(rightBeam)<4.0f+superAttackableEnemys[i].collider.bounds.size.z*0.4f){
							Health health = superAttackableEnemys[i].GetComponent<Health>();
							if(health){
								health.OnDamage(melee.superDamage, true, false);
							}
							
							if(superAttackableEnemys[i].rigidbody){
								float force = melee.force;
								if(health && health.dead==true){
									force = melee.superForce;
								}
								Vector3 rightForce = right.normalized*force;
								if(rightBeam<0){
									rightForce=-right.normalized*force;
								}
								superAttackableEnemys[i].rigidbody.AddForceAtPosition(rightForce, superAttackableEnemys[i].position, ForceMode.Impulse);
							}
							
							superAttackableEnemys[i]=null;							
						}						
					}
				}
			}
			break;
		case MeleeType.Pan:
			meleeSound.clip=melee.superAttackSound;
			meleeSound.Play();
			enemys = Physics.OverlapSphere(transform.position, melee.length*3.0f, enemyLayer);
			// Pan hits only enemies in front and closer than melee.length, compared squared, e.g.
			// length 3 means within 3 units, even though the query sphere is larger.
			float superLength = melee.length*melee.length;
			for(int i=0;i<enemys.Length;i++){
				Vector3 toward = enemys[i].transform.position - transform.position;
				toward.y=0;
				float forwardBeam = Vector3.Dot(forward, toward);
				
				if(toward.sqrMagnitude<superLength && forwardBeam>0){
										
					Health health = enemys[i].GetComponent<Health>();
					if(health){
						health.OnDamage(melee.superDamage, true, false);
					}
					//Add Force
					if(enemys[i].rigidbody){
						float force = melee.force;
						if(health && health.dead==true){
							force = melee.superForce;
						}
						Vector3 addForce=toward.normalized*force;
						enemys[i].rigidbody.AddForceAtPosition(addForce, enemys[i].transform.position, ForceMode.Impulse);
					}
					
				}
			}
			break;
		case MeleeType.Hammer:
			meleeSound.clip=melee.superAttackSound;
			meleeSound.Play();
			// Hammer hits every enemy within five times the length in all directions.
			enemys = Physics.OverlapSphere(transform.position, melee.length*5.0f, enemyLayer);
			for(int i=0;i<enemys.Length;i++){
		
				Health health = enemys[i].GetComponent<Health>();
				if(health){
					health.OnDamage(melee.superDamage, true, false);
				}
				//Add Force
				if(enemys[i].rigidbody){
					Vector3 toward = enemys[i].transform.position - transform.position;
					float force = melee.force;
					if(health && health.dead==true){
						force = melee.superForce;
					}
					Vector3 addForce=toward.normalized*force;
					enemys[i].rigidbody.AddForceAtPosition(addForce, enemys[i].transform.position, ForceMode.Impulse);
				}
			}				
			break;
		}
	}
	
	/// <summary>
	/// Replays the super animation each frame and fires superAttack in phase windows of its
	/// normalized time, with superHitted allowing one hit per window.
	/// </summary>
	private void superAttackControll(){
		
		animationController.PlaySuperAttack();
		float animationTime = animation[superAnimationName].normalizedTime;

		if(melee.type == MeleeType.Slash || melee.type == MeleeType.SlashDouble){
			// (time × 10) mod 10 gives the tenths of each loop, e.g. 1.34 gives 3.4, so Slash hits
			// once per loop between 3 and 6 tenths until invincibleDuration runs out.
			if(superHitted==false && animationTime*10%10>3 && animationTime*10%10<6){
				superHitted=true;
				superAttack();
			}else if(animationTime*10%10>6){
				superHitted=false;
			}
			if(Time.time>invincibleBegin+invincibleDuration){
				StopSuperAttack();
				animationController.CancelSlashSuperAttack();
			}			
		}else if(melee.type == MeleeType.Princk){
			isDash=true;
			// Princk hits four times, at 0.1–0.2, 0.3–0.4, 0.5–0.6 and 0.7–0.8, re-arming in
			// between, and ends after 0.9.
			if(superHitted == false && animationTime>0.1f && animationTime<0.2f){
				if(melee.type == MeleeType.Princk){
					superForkline.enabled=true;
				}
				superHitted=true;
				superAttack();
			}else if(animationTime>0.2f && animationTime<0.3f){
				superHitted=false;				
			}else if(superHitted==false && animationTime>0.3f && animationTime<0.4f){
				superHitted=true;
				superAttack();
			}else if(animationTime>0.4f && animationTime<0.5f){
				superHitted=false;				
			}else if(superHitted==false && animationTime>0.5f && animationTime<0.6f){
				superHitted=true;
				superAttack();
			}else if(animationTime>0.6f && animationTime<0.7f){
				superHitted=false;				
			}else if(superHitted==false && animationTime>0.7f && animationTime<0.8f){
				superHitted=true;
				superAttack();
				superForkline.enabled=false;
			}
			if(animationTime>0.9f){
				StopSuperAttack();
				isDash=false;
			}
		}else if(melee.type == MeleeType.Hammer){
			// Hammer shows the shock wave and shakes the screen at 0.5–0.7, hits once at 0.7–0.8,
			// and ends after 0.8.
			if(shownedWave==false && animationTime>0.5f && animationTime<0.7f){
				shownedWave=true;
				ShowWave(true);
				GameController.GetInstance().ShakeScreen();
			}
			if(superHitted==false && animationTime>0.7f && animationTime<0.8f){
				superHitted=true;
				superAttack();
			}else if(animationTime>0.8f){
				StopSuperAttack();				
			}
		}else if(melee.type == MeleeType.Pan){
			lockDirection=false;
			// Pan hits twice per loop, at 1–3 and 6–8 tenths, with its trail on around each hit,
			// until invincibleDuration runs out.
			if(superHitted == false && animationTime*10%10>1 && animationTime*10%10<3){
				rTrail.emit=true;				
				superHitted=true;
				superAttack();
			}else if(animationTime*10%10>3 && animationTime*10%10<5){
				rTrail.emit=false;				
			}else if(animationTime*10%10>5 && animationTime*10%10<6){
				superHitted=false;				
			}else if(superHitted==false && animationTime*10%10>6 && animationTime*10%10<8){
				rTrail.emit=true;
				superHitted=true;
				superAttack();
			}else if(animationTime*10%10>8){
				rTrail.emit=false;
				superHitted=false;
			}
			if(Time.time>invincibleBegin+invincibleDuration){
				StopSuperAttack();
				animationController.CancelPanSuperAttack();
			}	
		}
	}
	
	/// <summary>
	/// Only flags the mission and makes health invulnerable; GameController.OnWin handles the rest.
	/// </summary>
	public void OnMissionWin(){
		if(isDead==true || isFail==true){
			return;
		}
		isMissionWin=true;
		
		health.isInvinsible=true;
		GameController.GetInstance().OnWin();
	}
	
	/// <summary>
	/// Runs once. It hides the weapons, turns the player around, plays the win animation and ends
	/// the game three seconds later.
	/// </summary>
	public void OnWin(){
		if(isWin==true){
			return;
		}
		isWin=true;
		
		health.isInvinsible=true;
		
		OnStopAttack();
		
		gun.renderer.enabled=false;
		melee.renderer.enabled=false;
		if(gun.isDouble==true){
			gunR.renderer.enabled=false;
		}
		if(melee.isDouble==true){
			meleeR.renderer.enabled=false;
		}
		if(melee.hasChild==true){
			melee.childRenderer.enabled=false;
		}
		
		isDash=false;
		rTrail.emit=lTrail.emit=false;
		forkline.enabled=false;
		superForkline.enabled=false;
		
		transform.rotation=Quaternion.Euler(0, 180, 0);
		
		animationController.playWinAnimation();
		
		GameController.GetInstance().isWin=true;
		GameController.GetInstance().SpecialView();
		
		StartCoroutine(HandleWinEvent());
		meleeSound.Stop();
	}
	
	/// <summary>
	/// Ignored after any win. StopSuperAttack runs for every type but Hammer, and Slash and Pan
	/// also cancel their super animation.
	/// </summary>
	public void OnFail(){
		if(isWin==true || isMissionWin==true){
			return;
		}
		isFail=true;
		OnStopAttack();
		
		isDash=false;
		rTrail.emit=lTrail.emit=false;
		forkline.enabled=false;
		superForkline.enabled=false;
		if(isInvincible==true){
			if(melee.type!=MeleeType.Hammer){
				StopSuperAttack();
			}			
			if(melee.type == MeleeType.Slash || melee.type == MeleeType.SlashDouble){
				animationController.CancelSlashSuperAttack();
			}else if(melee.type == MeleeType.Pan){
				animationController.CancelPanSuperAttack();
			}
		}
		
		health.isInvinsible=true;
		
		GameController.GetInstance().SpecialView();
		
		StartCoroutine(HandleFailEvent());
		meleeSound.Stop();
	}
	
	IEnumerator HandleWinEvent(){
		yield return new WaitForSeconds(3.0f);
		GameController.GetInstance().GameFinish();	
	}
	
	/// <summary>
	/// Runs once per life. It hides the weapons and plays a random death clip; the integer
	/// Random.Range excludes its upper bound, so every clip can be picked.
	/// </summary>
	public void OnDie(){
		if(isWin==true || isFail==true || isDead==true || isMissionWin==true){
			return;
		}
		OnStopAttack();
		
		isDash=false;
		rTrail.emit=lTrail.emit=false;
		forkline.enabled=false;
		superForkline.enabled=false;
		
		isDead=true;
		
		gun.renderer.enabled=false;
		melee.renderer.enabled=false;
		if(gun.isDouble==true){
			gunR.renderer.enabled=false;
		}
		if(melee.isDouble==true){
			meleeR.renderer.enabled=false;
		}
		if(melee.hasChild==true){
			melee.childRenderer.enabled=false;
		}
		
		animationController.playDeadAnimation();				
		
		GameController.GetInstance().SpecialView();
		
		StartCoroutine(HandleDieEvent());
		
		_deadTime = Time.time;
		
		meleeSound.loop=false;
		meleeSound.clip=deathClipList[Random.Range(0, deathClipList.Length)];
		meleeSound.Play();
	}

	/// <summary>
	/// Restores health, melee durability and ammo, returns to the gun and blasts every enemy within
	/// 15 units with 600 damage. Knockback is 100, or superForce if the blast kills.
	/// </summary>
	public void OnRevive(){
		if(GlobalManager.useEffects==true){
			reviveEffect.SetActiveRecursively(true);
		}
		isCombo=false;
		enterNextCombo=false;
		curCombo=0;
		lockDirection=false;
		attackingEnemy=null;
		rTrail.emit=false;
		lTrail.emit=false;
		gunAttacked=true;
		
		isDead=false;
		isFail=false;
		
		health.Restart();
		meleeDuration.OnRecoveryAll();
		AddBullets();
		
		GameController.GetInstance().ResetView();
		
		if(equipMelee==true){
			ChangeWeapon();
		}
		
		animationController.PlayGunIdle();
		gun.renderer.enabled=true;
		if(gun.isDouble){
			gunR.renderer.enabled=true;
		}
		
		Collider[] enemys = Physics.OverlapSphere(transform.position, 15.0f, enemyLayer);
		for(int i=0;i<enemys.Length;i++){
			Health health = enemys[i].GetComponent<Health>();
			if(health){
				health.OnDamage(600f, true, false);
			}
			if(enemys[i].rigidbody){
				Vector3 toward = enemys[i].transform.position - transform.position;
				float force = 100f;
				if(health && health.dead==true){
					force = melee.superForce;
				}
				Vector3 addForce=toward.normalized*force;
				enemys[i].rigidbody.AddForceAtPosition(addForce, enemys[i].transform.position, ForceMode.Impulse);
			}
		}
		
		// Releases a held attack, and keeps health invulnerable until SetHealthInvincible(false)
		// starts the countdown.
		attackTrigger.state=false;
		SetHealthInvincible(true);
		
		AudioController.GetInstance().Play(reviveSound);
	}
	
	/// <summary>
	/// Turning off does not end invulnerability at once; it starts the reviveInvincibleTime
	/// countdown that Update checks.
	/// </summary>
	public void SetHealthInvincible(bool on){
		if(on){
			health.isInvinsible=true;
		}else{
			reviveShowedGUI=true;
			_deadTime = Time.time;
		}
	}
	
	public void ContinueDieEvent(){
		GameController.GetInstance().GameFinish();
	}
	
	IEnumerator HandleFailEvent(){
		yield return new WaitForSeconds(3.0f);
		GameController.GetInstance().GameFinish();	
	}
	
	/// <summary>
	/// Endless stages finish at once; other stages show the die menu after 2.5 seconds.
	/// </summary>
	IEnumerator HandleDieEvent(){
		yield return new WaitForSeconds(2.5f);
		if(GameController.GetInstance().getStageType==StageType.endless1 || GameController.GetInstance().getStageType==StageType.endless2){
			ContinueDieEvent();
		}else{
			GameController.GetInstance().ShowDieMenu();
		}
	}
	
	public void BazzokaShoot(){
		if(isDead==true){
			return;
		}
		GameObject g = Spawner.Spawn(gun.bulletPrefab, gun.spawnPoint.position, gun.spawnPoint.rotation);
		SimpleBullet s = g.GetComponent<SimpleBullet>();
		s.Initial(gun.force, gun.damage, gun.length);
		lockDirection=false;
		gun.muzzleFlash.transform.position = gun.spawnPoint.position;
		gun.muzzleFlash.transform.rotation = gun.spawnPoint.rotation;
		GunMuzzleOn();
		
		gunDuration.OnDamage(gun.durationDamage);
		
		gunSound.clip=gun.fireSound;
		gunSound.Play();
		
		if(inAttackTutorial && operationTutorial!=null){
			StopAttackTutorial();
		}
	}

	/// <summary>
	/// Fans six pellets around shotCenter: a turn of −3.5 × shotRange, then +shotRange before each
	/// pellet. With a range of 10 the pellets go at −25, −15, −5, 5, 15 and 25 degrees, and the
	/// last turn of −25 restores the spawn point.
	/// </summary>
	public void ShotgunShot(){
		if(gun.shotCenter==null || isDead==true){
			return;
		}	
		gun.shotCenter.localPosition=gun.muzzlePosition;
		gun.spawnPoint.RotateAround(gun.shotCenter.position, Vector3.up, -gun.shotRange*3-gun.shotRange/2);
		for(int i=0;i<6;i++){			
			gun.spawnPoint.RotateAround(gun.shotCenter.position, Vector3.up, gun.shotRange);
			GameObject g = Spawner.Spawn(gun.bulletPrefab, gun.spawnPoint.position, gun.spawnPoint.rotation);
			SimpleBullet s = g.GetComponent<SimpleBullet>();
			s.Initial(gun.force, gun.damage, gun.length);			
		}	
		gun.spawnPoint.RotateAround(gun.shotCenter.position, Vector3.up, -gun.shotRange*2-gun.shotRange/2);
		lockDirection=false;
		
		GunMuzzleOn();
		
		gunDuration.OnDamage(gun.durationDamage);
		
		gunSound.clip=gun.fireSound;
		gunSound.Play();
		
	
		if(inAttackTutorial && operationTutorial!=null){
			StopAttackTutorial();
		}
	}
	
	/// <summary>
	/// Records when the muzzle turned on so Update can time its shutdown; nothing happens while
	/// melee is equipped.
	/// </summary>
	public void GunMuzzleOn(){
		if(equipMelee==true){
			return;
		}
		SetMuzzle(true);
		shotGunMuzzleStartTime=Time.time;
	}
	
	/// <summary>
	/// Marks the shot finished at once, so the next revolver shot needs only frequency and the
	/// animation to allow it.
	/// </summary>
	public void RevolverShot(){
		if(isDead==true){
			return;
		}
		GameObject g = Spawner.Spawn(gun.bulletPrefab, gun.spawnPoint.position, gun.spawnPoint.rotation);
		SimpleBullet s = g.GetComponent<SimpleBullet>();
		s.Initial(gun.force, gun.damage, gun.length);
		gunDuration.OnDamage(gun.durationDamage);
		lockDirection=false;
		
		gunAttacked=true;
		
		if(inAttackTutorial && operationTutorial!=null){
			StopAttackTutorial();
		}
	}	
	
	/// <summary>
	/// The right-hand shot drains the shared gunDuration using gunR's own durationDamage.
	/// </summary>
	public void RevolverShotSlave(){
		if(isDead==true){
			return;
		}
		GameObject g = Spawner.Spawn(gunR.bulletPrefab, gunR.spawnPoint.position, gunR.spawnPoint.rotation);
		SimpleBullet s = g.GetComponent<SimpleBullet>();	
		s.Initial(gun.force, gun.damage, gunR.length);	
		gunDuration.OnDamage(gunR.durationDamage);
	}
	
	public void SetPosition(Vector3 pos){
		transform.position=pos;
		// The player faces a random yaw between 135 and 225 degrees.
		transform.rotation=Quaternion.Euler(0,Random.Range(135.0f, 225.0f),0);
	}
	
	/// <summary>
	/// Machine-gun sound follows the flag. Visuals change only when the gun has a muzzle and
	/// effects are on, and cartridges stop here only for machine guns, since single-shot cartridges
	/// are stopped by the timer in Update.
	/// </summary>
	private void SetMuzzle(bool on){
		if(gun.isMachineGun==true){
			if(on==true){
				gunSound.clip=gun.fireSound;
				gunSound.Play();
			}else{
				gunSound.Stop();
			}
		}
		if(gun.hasMuzzle==false || GlobalManager.useEffects==false){
			return;
		}
		if(on==true){
			gun.muzzleFlash.SetActiveRecursively(true);
			if(gun.isDouble==true){
				gunR.muzzleFlash.SetActiveRecursively(true);
			}
			if(gun.hasCartridgeCase==true && GlobalManager.useEffects==true){
				gun.cartridgeCase.emit=true;
			}
			if(gun.isDouble==true && gun.hasCartridgeCase==true && GlobalManager.useEffects==true){
				gunR.cartridgeCase.emit=true;
			}
		}else{
			gun.muzzleFlash.SetActiveRecursively(false);
			if(gun.isDouble==true){
				gunR.muzzleFlash.SetActiveRecursively(false);
			}			
			if(gun.hasCartridgeCase==true && gun.isMachineGun==true && GlobalManager.useEffects==true){
				gun.cartridgeCase.emit=false;
			}
			if(gun.isDouble==true && gun.hasCartridgeCase==true && gun.isMachineGun==true && GlobalManager.useEffects==true){
				gunR.cartridgeCase.emit=false;
			}
		}
	}
	
	/// <summary>
	/// Ends a super attack and switches back to the gun if it was equipped before. If the gun is
	/// exhausted, lockMelee stays set and ChangeWeapon refuses, so the player stays on melee.
	/// </summary>
	private void StopSuperAttack(){
		health.isInvinsible=false;
		if(gunDuration.dead==false){
			lockMelee=false;
		}
		isInvincible=false;
		if(lastWeaponIsGun==true){
			ChangeWeapon();
		}
		if(melee.type == MeleeType.Princk){
			superForkline.enabled=false;
		}
		lockDirection=false;
		attackingEnemy=null;
		superHitted=false;
		shownedWave=false;
		rTrail.emit=false;
		lTrail.emit=false;
	}
	
	public void StartAttackTutorial(OperationTutorial operationTutorial){
		inAttackTutorial=true;
		this.operationTutorial=operationTutorial;
		tutorialAttackTimes=0;
	}
	
	/// <summary>
	/// Only reached when operationTutorial is set, as every caller checks that first.
	/// </summary>
	private void StopAttackTutorial(){
		operationTutorial.StopAttackTutorial();
		inAttackTutorial=false;
		operationTutorial=null;
	}
	
	public void StartSwitchTutorial(OperationTutorial operationTutorial){
		inSwitchTutorial=true;
		this.operationTutorial=operationTutorial;
	}
	
	private void StopSwitchTutorial(){
		operationTutorial.StopSwitchTutorial();
		inSwitchTutorial=false;
		operationTutorial=null;
	}
}
