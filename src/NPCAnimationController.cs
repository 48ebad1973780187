/*
 * Configures and plays the companion's legacy Animation clips. Awake fixes wrap modes and layers
 * once. The Play methods cross-fade into a clip, and the Cancel methods stop the attack clip from
 * looping so it ends after its current cycle. Most calls do nothing when GlobalManager.useEffects
 * is off.
 */
using UnityEngine;

public class NPCAnimationController : MonoBehaviour {
	
	private string idleAnimationName = "idle";
	private string runAnimationName = "run";
	private string attackedAnimationName = "attacked";
	private string deathAnimationName = "death";
	private string attackAnimationName = "attack";
	private string defenseAnimationName = "defense";


	/// <summary>
	/// Higher layers win in legacy Animation, so death (6) overrides being hit (4), being hit
	/// overrides attack (3), and attack overrides idle and run (2).
	/// </summary>
	void Awake (){
		animation[idleAnimationName].wrapMode = WrapMode.Loop;	
		animation[idleAnimationName].layer = 2;
		
		animation[runAnimationName].wrapMode = WrapMode.Loop;
		animation[runAnimationName].layer = 2;
		
		animation[attackedAnimationName].speed = 1.4f;
		animation[attackedAnimationName].layer = 4;
		
		animation[deathAnimationName].layer = 6;
		animation[deathAnimationName].wrapMode = WrapMode.Once;
	
		animation[attackAnimationName].layer = 3;
		animation[attackAnimationName].wrapMode = WrapMode.Loop;
	
	}
	
	public void PlayIdle (){
		if(!GlobalManager.useEffects)
			return;
		animation.CrossFade(idleAnimationName);
	}
	
	public void PlayRun (){
		if(!GlobalManager.useEffects)
			return;
		animation.CrossFade(runAnimationName, 0.1f);
	}
		
	public void PlayBeAttacked () {
		if(!GlobalManager.useEffects)
			return;
		animation.CrossFade(attackedAnimationName, 0.1f);
	}
	
	public void PlayAttack (){
		if(!GlobalManager.useEffects)
			return;
		// Set again here because CancelAttack drops it to Default, and the next chest unlock has
		// to loop again.
		animation[attackAnimationName].wrapMode = WrapMode.Loop;
		animation.CrossFade(attackAnimationName, 0.1f);
	}
	
	public void CancelAttack () {
		animation[attackAnimationName].wrapMode = WrapMode.Default;
	}
	
	public void CancelLoopAttack () {
		animation[attackAnimationName].wrapMode = WrapMode.Default;
	}
	
	public void PlayDeath() {
		// Without effects, death falls back to the defense pose.
		if(!GlobalManager.useEffects){
			PlayDefense();
			return;
		}
		animation.CrossFade(deathAnimationName, 0.2f, PlayMode.StopAll);
		animation[runAnimationName].wrapMode = WrapMode.Default;
	}
	
	public void PlayDefense() {
		animation.CrossFade(defenseAnimationName);
	}	
}
