/*
 * Sets up and plays an enemy's Animation clips by name, using its AI's type, attack kinds and
 * machine gun setting. Awake assigns layers so higher layers win: idle, run and still on 2, attack
 * on 3, being hit on 4, special, prepare and dash on 5, and death on 6. With effects off, most
 * types swap to low_ clips, and most Play calls return early, leaving the frozen pose from
 * PlayStill. The AI classes read the Get...Time values to time their hits against the current
 * clip.
 */
using UnityEngine;

public class AIAnimationController : MonoBehaviour {
	//作ったアニメーションに使うアニメーションクリップの名前
	private const string idleAnimationName="idle";
	private const string runAnimationName="run";
	private const string attackedAnimationName="attacked";
	private const string deathAnimationName="death";

	/// <summary>
	/// This is not const because Awake may swap it to a low_ variant; every later call,
	/// GetAttackTime included, uses the swapped name.
	/// </summary>
	private string attackAnimationName="attack";
	private string specialAttackAnimationName="special_attack";
	private const string prepareAnimationName="prepare";
	private const string dashAttackAnimationName="dash_attack";
	private const string stillAnimationName="still";

	public AITemplate ai;


	void Awake() {
		if(!GlobalManager.useEffects 
			&& ai.type!=EnemyType.maize
			&& ai.type!=EnemyType.banana
			&& ai.type!=EnemyType.sushi
			&& ai.type!=EnemyType.hamburger)
			attackAnimationName="low_attack";
		if(!GlobalManager.useEffects && ai.type==EnemyType.ananas)
			specialAttackAnimationName="low_special_attack";

		if(ai.hasSpecialAttack)
			animation[specialAttackAnimationName].layer=5;
		if(ai.hasDashAttack){
			animation[prepareAnimationName].layer=5;
			animation[dashAttackAnimationName].layer=5;
		}
		animation[idleAnimationName].wrapMode=WrapMode.Loop;
		animation[idleAnimationName].layer=2;
		animation[runAnimationName].wrapMode=WrapMode.Loop;
		animation[runAnimationName].layer=2;
		// Only types other than hamburger and banana set up or play the still clip.
		if(ai.type!=EnemyType.hamburger && ai.type!=EnemyType.banana){
			animation[stillAnimationName].wrapMode=WrapMode.Loop;
			animation[stillAnimationName].layer=2;
			animation[stillAnimationName].speed=0.1f;
		}
		animation[attackedAnimationName].layer=4;
		animation[deathAnimationName].layer=6;
		// ClampForever holds the last death frame after the clip ends.
		animation[deathAnimationName].wrapMode=WrapMode.ClampForever;
		// Machine gun attacks loop until PlayIdle or CancelLoopAttack sets them back to Once.
		if(ai.useMachineGun)
			animation[attackAnimationName].wrapMode=WrapMode.Loop;
		animation[attackAnimationName].layer=3;

	}

	void OnEnable(){
		//Loopのアニメーションが何故か機能しないので。。
		animation[runAnimationName].wrapMode=WrapMode.Loop;
		PlayRun();
		if(!GlobalManager.useEffects)
			PlayStill();
	}

	void OnDisable(){
		PlayRun();
		if(!GlobalManager.useEffects)
			PlayStill();
	}

	public void PlayStill(){
		if(ai.type!=EnemyType.hamburger && ai.type!=EnemyType.banana){
			animation.Play(stillAnimationName);
			// Playing, stopping, then sampling frame 0 with the state enabled poses the model on
			// the first still frame with nothing left running.
			animation.Stop();
			animation[stillAnimationName].time = 0;
			animation[stillAnimationName].enabled = true;
			animation.Sample();
			animation.Stop();
		}
	}

	public void PlayIdle(){
		if(!GlobalManager.useEffects)
			return;
		if(ai.useMachineGun)
			animation[attackAnimationName].wrapMode=WrapMode.Once;
		animation.CrossFade(idleAnimationName);
	}

	public void PlayRun(){
		if(!GlobalManager.useEffects)
			return;
		animation.CrossFade(runAnimationName,0.1f);
	}

	public void PlayBeAttacked(){
		if(!GlobalManager.useEffects)
			return;
		animation.CrossFade(attackedAnimationName,0.1f);
	}

	public void PlayAttack(){
		// Unlike the other Play calls, the attack still plays with effects off for every type but
		// banana, using the low_ clip where Awake chose one.
		if(!GlobalManager.useEffects && ai.type==EnemyType.banana)
			return;
		if(ai.useMachineGun)
			animation[attackAnimationName].wrapMode=WrapMode.Loop;
		animation.CrossFade(attackAnimationName,0.1f);
	}

	public void CancelLoopAttack(){
		animation[attackAnimationName].wrapMode=WrapMode.Once;
	}

	public void PlayDeath(){
//ちゃんと動かないからエフェクトOFFの場合は使わない
		if(ai.explosion && !GlobalManager.useEffects)
			return;

		animation.CrossFade(deathAnimationName,0.2f,PlayMode.StopAll);
		// Run is set to Once so it can't start looping again after death; OnEnable sets it back to
		// Loop.
		animation[runAnimationName].wrapMode=WrapMode.Once;

		//画面外のボスは見えなくても再生しないと・・・
		if(!ai.entity.entityRenderer.isVisible && !ai.isBoss && !ai.explosion){
			// For an off-screen ordinary enemy the fade is skipped: normalizedTime 1 plus a sample
			// jumps straight to the final death pose.
			animation.Stop();
			animation[deathAnimationName].normalizedTime = 1;
			animation[deathAnimationName].enabled = true;
			animation.Sample();
		}
	}

	public void PlaySpecialAttack(){
		animation.CrossFade(specialAttackAnimationName);
	}

	public void PlayPrepare(){
		animation.CrossFade(prepareAnimationName,0.1f,PlayMode.StopAll);
	}

	public void PlayDashAttack(){
		animation.CrossFade(dashAttackAnimationName);
	}

	public float GetAttackTime(){
	    return animation[attackAnimationName].normalizedTime;
	}

	public float GetSpecialAttackTime(){
	    return animation[specialAttackAnimationName].normalizedTime;
	}

	public float GetPrepareTime(){
		return animation[prepareAnimationName].normalizedTime;
	}

	public float GetDashAttackTime(){
		return animation[dashAttackAnimationName].normalizedTime;
	}
}
