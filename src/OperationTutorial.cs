/*
 * Runs three sub-tutorials that sit on the same GameObject: move, then attack, then switch. Awake
 * disables all three so that none updates until it is started, and Start places the board at -0.4
 * and initialises each one. Begin restarts time, locks both joysticks and starts the move step.
 * The Stop methods each end one step and start the next. The ShowOver callbacks unlock the control
 * that the current step teaches. StopSwitchTutorial restores all the buttons and marks the
 * tutorial archived.
 */
using UnityEngine;

public class OperationTutorial : MonoBehaviour, ITutorial {
	public Transform boardTr;
	
	public PlayerController pc;
	
	PlayerMoveController pmc;
	
	public Joystick leftJoystick;
	public Joystick rightJoystick;
	
	public GameButtonController gameButtonController;
	
	MoveTutorial moveTutorial;
	AttackTutorial attackTutorial;
	SwitchTutorial switchTutorial;
	
	bool archived;
	
	Vector3 startPos = new Vector3(0, -0.4f, 0);
	
	/// <summary>
	/// Each GetComponent result is used without a check, so all three components must be present on
	/// this object.
	/// </summary>
	void Awake () {
		moveTutorial = GetComponent<MoveTutorial>();
		attackTutorial = GetComponent<AttackTutorial>();
		switchTutorial = GetComponent<SwitchTutorial>();
		
		moveTutorial.enabled = false;
		attackTutorial.enabled = false;
		switchTutorial.enabled = false;
	}
	
	void Start () {
		boardTr.localPosition = startPos;
		
		moveTutorial.Init();
		
		attackTutorial.Init();
		switchTutorial.Init();
	}
	
	public void Begin() {
		// Time may have been frozen by an earlier tutorial; the sub-tutorials time themselves with
		// Time.time, so they need it running again.
		Time.timeScale = 1;
		
		gameObject.SetActiveRecursively(true);
		
		// Both sticks stay locked until their step's board has settled; OnResume is called on each
		// right after it is disabled.
		leftJoystick.enabled = rightJoystick.enabled = false;
		
		leftJoystick.OnResume();
		rightJoystick.OnResume();
		
		pmc = pc.GetComponent<PlayerMoveController>();
		
		moveTutorial.pmc = pmc;
		moveTutorial.StartTutorial();
		
		attackTutorial.pc = pc;
		
		switchTutorial.pc = pc;
	}
	
	public void Show() {
	}
	
	public bool Archived() {
		return archived;
	}
	
	public void Destruct() {
		Destroy(gameObject);
	}
	
	public void OnMoveTutorialShowOver() {
		leftJoystick.enabled = true;
	}
	
	/// <summary>
	/// Step order is move then attack, and each step's board runs its own entry before its callback
	/// unlocks a control.
	/// </summary>
	public void StopMoveTutorail() {
		moveTutorial.StopTutorial();
		attackTutorial.StartTutorial();
	}
	
	public void OnAttackTutorialShowOver() {
		rightJoystick.enabled = true;
		
		pc.ResetAttackTrigger();
	}
	
	/// <summary>
	/// The right stick is locked again for the switch step and the player's attack is stopped, so
	/// an attack in progress does not carry over.
	/// </summary>
	public void StopAttackTutorial() {
		attackTutorial.StopTutorial();
		switchTutorial.StartTutorial();
		
		rightJoystick.enabled = false;
		rightJoystick.OnResume();
		pc.OnStopAttack();
	}
	
	public void OnSwitchTutorialShowOver() {
		gameButtonController.SetVisible(GameButtonController.VisibleState.Switch);
		gameButtonController.enabled = true;
	}
	
	/// <summary>
	/// Both sticks end up enabled and every game button is visible, and only then is the tutorial
	/// reported as archived.
	/// </summary>
	public void StopSwitchTutorial() {
		rightJoystick.enabled = true;
		
		switchTutorial.StopTutorial();
		
		gameObject.SetActiveRecursively(false);
		
		gameButtonController.SetVisible(GameButtonController.VisibleState.All);
		
		archived = true;
	}
}
