/*
 * Plays a weapon's idle clip on the shop preview's Animation component, looping at one third of
 * normal speed. SetGun and SetMelee only choose which weapon's idle clip to pass to Play.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class UIPlayerAnimationController : MonoBehaviour
{
	private string animationName;
	
	public void Play(AnimationClip animationClip)
	{
		animationName = animationClip.name;
		animation[animationName].speed = 0.33f;
		animation[animationName].wrapMode = WrapMode.Loop;
		animation.Play(animationClip.name);
	}
	
	public void SetGun(UIGunWeapon gun)
	{
		this.Play(gun.idleAnimation);
	}
	
	public void SetMelee(UIMeleeWeapon melee)
	{
		this.Play(melee.idleAnimation);
	}
}
