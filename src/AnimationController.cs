/*
 * Drives a character's legacy Animation component by layering separate gun and melee clip sets
 * over shared idle, death and win clips. Each clip is masked to part of the skeleton, so the legs
 * and the upper body can play different clips at once. Initial, SetGun and SetMelee read the clip
 * names from the weapon objects. SetGunAnimation and SetMeleeAnimation then give each clip state
 * its layer, wrap mode, speed and bone mask. Update picks run or idle clips every frame from the
 * PlayerController flags, while outside callers use the Play and Cancel methods to start attacks
 * and undo their wrap or layer changes.
 */
using UnityEngine;

// アニメーションをコントロールする
[RequireComponent (typeof (Animation))]
public class AnimationController : MonoBehaviour
{
	// ボーンです
	public Transform tail;
	public Transform lMount;
	public Transform rMount;
	public Transform lowerBody;
	public Transform upperBody;

	// アニメです
	public AnimationClip idleAnimation;
	public AnimationClip deadAnimation;
	public AnimationClip winAnimation;

	/// <summary>
	/// Only Initial, SetMelee and SetGun assign these, so every method that reads melee or gun
	/// needs one of them to have run first.
	/// </summary>
	private MeleeWeapon melee;
	private GunWeapon gun;
	private PlayerController pc;

	// 銃アニメの種類
	private string gunAttackAnimationName;
	private string gunIdleAnimationName;
	private string gunRunAnimationName;

	// idleかdeadアニメの種類
	private string idleAnimationName;
	private string deadAnimationName;
	private string winAnimationName;

	// 近接アニメの種類
	private string meleeRunAnimationName;
	private string meleeIdleAnimationName;
	/// <summary>
	/// The array is created with three slots in Initial. Loop weapons fill only slot 0, and
	/// PlayMeleeAttack's combo index selects a slot, so that index must be 0 to 2.
	/// </summary>
	private string[] meleeAttackAnimationNames;
	private string superAnimationName;
	
	void Awake ()
	{
		pc = GetComponent<PlayerController>(); 
	}
	
	void Start ()
	{
		// アニメの名前を取得
		idleAnimationName = idleAnimation.name;
		deadAnimationName = deadAnimation.name;
		winAnimationName = winAnimation.name;

		// 初期化
		animation.Play(gunIdleAnimationName); 	// 射撃攻撃のidle
		SetGunAnimation();						// 射撃攻撃の初期化
		
		// idleアニメの初期化
		animation[idleAnimationName].layer = 5;
		animation[idleAnimationName].wrapMode = WrapMode.Once;
		animation[idleAnimationName].AddMixingTransform(lowerBody);
		
		// deadアニメの初期化
		animation[deadAnimationName].layer = 10;
		animation[deadAnimationName].wrapMode = WrapMode.ClampForever;
		
		// winアニメの初期化
		animation[winAnimationName].layer = 10;
		animation[winAnimationName].wrapMode = WrapMode.Loop;
		
		animation.CrossFade(idleAnimationName); // idleアニメを再生
		SetMeleeAnimation();					// 近接攻撃の初期化
	}
	
	void Update ()
	{
		// 死亡状態か
		if (pc.isDead)
			return;
		
		// 無敵状態か
		if (pc.isInvincible && melee.type != MeleeType.Pan)
			return;
		
		// 移動中かどうか
		if (pc.motor.movementDirection != Vector3.zero) {
			// Gun run is masked to lowerBody and tail, so it drives the legs whichever weapon is
			// in hand.
			animation.CrossFade(gunRunAnimationName); 	// 射撃移動アニメを再生
			
			// 近接武器かチェック
			if (pc.isMelee) {
				// 攻撃をしているか
				if (!pc.isAttacking || !pc.canUseMelee) {
					// スラッシュ攻撃をしていない場合
					if (!pc.isSlashMeleeAttacking) {
						// Melee run on layer 2 covers the upper body, tail and mounts on top of
						// the gun-run legs. The return skips the Slash check below.
						animation.CrossFade(meleeRunAnimationName, 0.03f);	// 近接移動アニメ再生
						
						return;
					}
				 }
				 
				 // ソードかスラッシュの場合
				 if (pc.meleeType == MeleeType.Slash ||
				 	pc.meleeType == MeleeType.SlashDouble)
				 {
				 	// While a Slash or SlashDouble attack runs during movement, the melee run
				 	// state is disabled so it does not blend into the swing.
				 	animation[meleeRunAnimationName].enabled = false;
				 }
				 
				 return;
			}
			
			// With a gun, only the base idle speed changes here, because the run clip was already
			// crossfaded above.
			animation[gunIdleAnimationName].speed = 0.75f;	// idleのスピードを設定
			
			return;
		}
		
		// アイドル状態
		animation.CrossFade(idleAnimationName);	// idleアニメを再生
		
		// When standing with a melee weapon and no usable attack in progress, the melee idle
		// covers the upper body, and the method returns before the gun idle.
		if (pc.isMelee)
		{
			// 攻撃をしているか
			if (!pc.isAttacking || !pc.canUseMelee)
			{
				animation.CrossFade(meleeIdleAnimationName);	// 近接攻撃のidleアニメを再生
				
				return;
			}
		}
		
		// 攻撃中じゃない場合
		if (!pc.isAttacking)
		{
			// Resets the speed to 0.33 because the moving branch raises it to 0.75.
			animation[gunIdleAnimationName].speed= 0.33f;
			animation.CrossFade(gunIdleAnimationName);	// 射撃武器のidleアニメを再生	
		}
		
		return;
	}
	
	#region ガン攻撃アニメ
	// アイドルアニメの再生
	public void PlayGunIdle ()
	{
		// アニメーションを止める
		animation.Stop();
		// Stop clears every state, including layered attacks, so the crossfade starts from the
		// idle alone.
		animation.CrossFade(gunIdleAnimationName); 	// アイドルアニメを再生
	}
	
	// 射撃攻撃アニメを再生
	public void PlayGunAttack ()
	{
		// 武器がマシンガンかどうか
		if (gun.isMachineGun)
			animation[gunAttackAnimationName].wrapMode = WrapMode.Loop;
		// A machine gun attack loops until CancelGunAttack is called. Other guns use the clip's
		// own wrap setting.
		animation.CrossFade(gunAttackAnimationName, 0.1f);	// 射撃攻撃アニメを再生	
	}
	
	// 射撃アニメを停止させる
	public void CancelGunAttack ()
	{
		// WrapMode.Default makes the state fall back to the clip's own wrap mode, so it no longer
		// loops.
		if (gun.isMachineGun)
			animation[gunAttackAnimationName].wrapMode = WrapMode.Default;
	}
	#endregion
	
	#region 近接攻撃アニメ
	// アイドルアニメの再生
	public void PlayMeleeIdle ()
	{
		// アニメーションを止める
		animation.Stop();
		animation.CrossFade(meleeIdleAnimationName);	// 近接攻撃のidleアニメを再生
	}
	
	// 近接攻撃アニメを再生
	public void PlayMeleeAttack (int curCombo)
	{
		// 武器が連続攻撃かチェック
		if (melee.isLoop)
		{
			// エフェクトが使われているか
			if(!GlobalManager.useEffects)
				return;

			// This line is reached only when effects are enabled. If they are off, the method
			// returns without playing anything.
			animation[meleeAttackAnimationNames[0]].wrapMode = WrapMode.Loop;
		}
		// For example, combo 2 on a Pan plays its third clip, which SetMeleeAnimation left
		// unmasked, so it moves the whole body.
		animation.CrossFade(meleeAttackAnimationNames[curCombo], 0.09f);
	}
	#endregion
	
	#region 決め技アニメ
	// 決め技アニメ再生
	public void PlaySuperAttack ()
	{
		// 武器がフライパンの場合
		if (melee.type == MeleeType.Pan)
		{
			// 層を上げる
			animation[gunRunAnimationName].layer = 6;
			// Layer 6 puts gun run and idle above the super clip on layer 5, so the legs keep
			// running or idling under the Pan super. CancelPanSuperAttack puts both back to 5.
			animation[idleAnimationName].layer = 6;
		}
		else if (melee.type == MeleeType.Slash ||
		         melee.type == MeleeType.SlashDouble)
		{
			// アニメーションが無限になっていない場合
			if(animation[superAnimationName].wrapMode != WrapMode.Loop)
				animation[superAnimationName].wrapMode = WrapMode.Loop;
		}
		
		animation.CrossFade(superAnimationName);
	}
	#endregion
	
	// 射撃攻撃中かどうか
	public bool IsPlayingGunAttack ()
	{
		return animation.IsPlaying(gunAttackAnimationName);
	}

	// フライパンのアニメの状態を戻す
	public void CancelPanSuperAttack ()
	{
		// This undoes only the layer raise. The Loop wrap that SetMeleeAnimation gave the Pan
		// super clip stays in place.
		animation[gunRunAnimationName].layer = 5;
		animation[idleAnimationName].layer = 5;
	}

	// スラッシュアニメの状態を戻す
	public void CancelSlashSuperAttack ()
	{
		// Clearing the loop here is why PlaySuperAttack sets Loop again before the next use.
		animation[superAnimationName].wrapMode = WrapMode.Default;
	}
	
	// 近接攻撃可能かチェックする
	public bool CanPlayMeleeAttack ()
	{
		// Only slot 0 is checked: the next attack is allowed once the first combo clip passes 90%
		// of its length, so 0.95 passes and 0.9 does not.
		return animation[meleeAttackAnimationNames[0]].normalizedTime > 0.9f;
	}
	
	// ループアニメを止める
	public void LoopCancel ()
	{
		animation[meleeAttackAnimationNames[0]].wrapMode = WrapMode.Default;
	}
	
	// デッドアニメ再生
	public void playDeadAnimation ()
	{
		animation.Play(deadAnimationName);
	}
	// 勝利アニメ再生
	public void playWinAnimation ()
	{
		animation.Play(winAnimationName);
	}

	#region セットアニメーション
	// 初期化
	public void Initial (GunWeapon gunWeapon, MeleeWeapon meleeWeapon)
	{
		// The name array is created only in this method, so SetMelee depends on Initial having run
		// first.
		melee = meleeWeapon;
		gun = gunWeapon;
		
		// 射撃アニメ
		this.gunIdleAnimationName = this.gun.idleAnimation.name;
		this.gunRunAnimationName = this.gun.runAnimation.name;
		this.gunAttackAnimationName = this.gun.attackAnimation.name;
		
		// 近接アニメ
		meleeIdleAnimationName = melee.idleAnimation.name;
		meleeRunAnimationName = melee.runAnimation.name;
		
		meleeAttackAnimationNames = new string[3];
		
		// 武器が連続攻撃かチェック
		if(melee.isLoop)
		{
			// 無限ループアニメの名前を取得
			meleeAttackAnimationNames[0] = melee.attackAnimations[0].name;
		}
		else
		{
			// 近接攻撃アニメの名前を取得
			for (int i = 0; i < meleeAttackAnimationNames.Length; i++) 
				meleeAttackAnimationNames[i] = melee.attackAnimations[i].name;
		}
		
		// 決め技アニメの名前を取得
		superAnimationName = melee.superAnimation.name;
	}
	
	// 近接武器を変える
	public void SetMelee(MeleeWeapon meleeWeapon)
	{
		// Stops every state before the melee names change, so no clip of the old weapon stays
		// active on its layer.
		animation.Stop();
		
		melee = meleeWeapon;
		
		// 名前を取得
		meleeIdleAnimationName = melee.idleAnimation.name;
		meleeRunAnimationName = melee.runAnimation.name;
		
		// 武器が連続攻撃かチェック
		if(melee.isLoop)
		{
			// 通常ループアニメの名前を取得
			meleeAttackAnimationNames[0] = melee.attackAnimations[0].name;
		}
		else
		{
			// 近接攻撃アニメの名前を取得
			for (int i = 0; i < meleeAttackAnimationNames.Length; i++) 
				meleeAttackAnimationNames[i] = melee.attackAnimations[i].name;
		}
		
		// 決め技アニメの名前を取得
		superAnimationName = melee.superAnimation.name;
		
		// アニメを設定
		SetMeleeAnimation();
		
		// アニメ再生
		animation.Play(meleeIdleAnimationName);
	}
	
	// 射撃武器を変える
	public void SetGun(GunWeapon gunWeapon)
	{
		// 射撃武器のアニメを止める
		animation.Stop(gunIdleAnimationName);
		// The old states are stopped by their old names before those names are replaced, because
		// afterwards these fields no longer reach them.
		animation.Stop(gunAttackAnimationName);
		
		gun = gunWeapon;
		
		// アニメの名前を取得
		gunIdleAnimationName = gun.idleAnimation.name;
		gunRunAnimationName = gun.runAnimation.name;
		gunAttackAnimationName = gun.attackAnimation.name;
		
		// 射撃アニメの設定を初期化
		SetGunAnimation();
		
		// 射撃アイドルアニメ再生
		animation.Play(gunIdleAnimationName);
	}

	// 近接攻撃アニメの初期化
	void SetMeleeAnimation()
	{
		// 移動アニメ
		animation[meleeRunAnimationName].layer = 2;
		animation[meleeRunAnimationName].wrapMode = WrapMode.Loop;
		animation[meleeRunAnimationName].AddMixingTransform(upperBody);
		animation[meleeRunAnimationName].AddMixingTransform(tail);
		animation[meleeRunAnimationName].AddMixingTransform(lMount);
		animation[meleeRunAnimationName].AddMixingTransform(rMount); 
		
		// アイドルアニメ
		animation[meleeIdleAnimationName].layer = 2;
		animation[meleeIdleAnimationName].wrapMode = WrapMode.Loop;
		animation[meleeIdleAnimationName].AddMixingTransform(upperBody);
		animation[meleeIdleAnimationName].AddMixingTransform(tail);
		animation[meleeIdleAnimationName].AddMixingTransform(lMount);
		animation[meleeIdleAnimationName].AddMixingTransform(rMount);
		animation[meleeIdleAnimationName].speed = 0.33f;
		
		// 武器が連続攻撃かチェック
		if (melee.isLoop)
		{
			// A loop weapon gets one looping attack on layer 3, masked to the upper body and
			// mounts, at the weapon's animationTimes speed. The melee run is also set to 0.75.
			this.animation[meleeAttackAnimationNames[0]].layer = 3;
			this.animation[meleeAttackAnimationNames[0]].AddMixingTransform(upperBody);
			this.animation[meleeAttackAnimationNames[0]].AddMixingTransform(lMount);
			this.animation[meleeAttackAnimationNames[0]].AddMixingTransform(rMount);
			this.animation[meleeAttackAnimationNames[0]].wrapMode = WrapMode.Loop;
			this.animation[meleeAttackAnimationNames[0]].speed = melee.animationTimes;
			this.animation[meleeRunAnimationName].speed = 0.75f;
		}
		else
		{
			// The third hit of Slash, Pan and Hammer gets no mask, so it moves the whole body. The
			// type checks at the end of each pass override the speed: a Hammer with animationTimes
			// 1.5 ends at 1.3 × 1.5 = 1.95 on every step, and SlashDouble at 1.2 × animationTimes.
			for(int i = 0; i < meleeAttackAnimationNames.Length; ++i)
			{
				// 3回目のソードだった場合
				if(i == 2 && this.melee.type == MeleeType.Slash)
				{
					// 鞘の攻撃アニメの設定
					this.animation[meleeAttackAnimationNames[i]].speed = 1.7f * melee.animationTimes;
					this.animation[meleeAttackAnimationNames[i]].layer = 3;
				}
				// 3回目でフライパンかハンマーの場合
				else if(i == 2 &&
				        (this.melee.type == MeleeType.Pan ||
				         this.melee.type == MeleeType.Hammer))
				{
					this.animation[meleeAttackAnimationNames[i]].layer = 3;
					this.animation[meleeAttackAnimationNames[i]].speed = melee.animationTimes;
				}
				else
				{
					// 攻撃アニメの設定
					this.animation[meleeAttackAnimationNames[i]].layer = 3;
					this.animation[meleeAttackAnimationNames[i]].AddMixingTransform(upperBody);
					this.animation[meleeAttackAnimationNames[i]].AddMixingTransform(lMount);
					this.animation[meleeAttackAnimationNames[i]].AddMixingTransform(rMount);
					
					this.animation[meleeAttackAnimationNames[i]].speed = melee.animationTimes;
				}
					
				// 武器がハンマーの場合
				if(this.melee.type == MeleeType.Hammer)
					this.animation[meleeAttackAnimationNames[i]].speed = 1.3f * melee.animationTimes;
				
				// 武器がスラッシュの場合
				if(this.melee.type == MeleeType.SlashDouble)
					this.animation[meleeAttackAnimationNames[i]].speed = 1.2f * melee.animationTimes;
			}
		}
		 
		// 決め技アニメの設定
		animation[superAnimationName].layer = 5;
		
		// 武器がプリックかチェック
		if (melee.type != MeleeType.Princk)
			animation[superAnimationName].speed = 1.2f;
		else
			animation[superAnimationName].speed = 0.8f;
		
		// 武器がソードかパンかスラッシュかチェック
		if (melee.type == MeleeType.Slash    ||
		    melee.type == MeleeType.Pan		 ||
			melee.type == MeleeType.SlashDouble)
		{
			// 無限にループするようにする
			animation[superAnimationName].wrapMode = WrapMode.Loop;
		}
	}
	
	// 射撃攻撃アニメの初期化
	void SetGunAnimation()
	{	
		// 射撃移動アニメの初期化
		animation[gunRunAnimationName].layer = 5;
		// Gun run is masked to lowerBody and tail at speed 1.2, so on layer 5 it drives the legs
		// above the melee and attack layers.
		animation[gunRunAnimationName].wrapMode = WrapMode.Loop;
		animation[gunRunAnimationName].speed = 1.2f;
		animation[gunRunAnimationName].AddMixingTransform(lowerBody);
		animation[gunRunAnimationName].AddMixingTransform(tail);
		
		// 射撃Idleアニメの初期化
		animation[gunIdleAnimationName].layer = 0;
		// Gun idle on layer 0 has no mask, so it is the full-body pose beneath all other layers.
		animation[gunIdleAnimationName].wrapMode = WrapMode.Loop;
		animation[gunIdleAnimationName].speed = 0.33f;
			
		// 射撃攻撃のアニメの初期化
		animation[gunAttackAnimationName].layer = 2;
		
		// 武器がマシンガンかチェック
		if (gun.isMachineGun)
		{
			// マシンガンの場合無限にループするようにする
			animation[gunAttackAnimationName].wrapMode = WrapMode.Loop;
			// Machine guns loop at speed 1.2 and double guns play at 1.1. Other gun attack speeds
			// are left unchanged.
			animation[gunAttackAnimationName].speed = 1.2f;
		}
		else if(gun.isDouble)
		{
			animation[gunAttackAnimationName].speed = 1.1f;
		}
	}
	#endregion
}
