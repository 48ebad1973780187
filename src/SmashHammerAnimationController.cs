using UnityEngine;

/**
 * 몹 사망시 연출하기 위한 클래스이다.
 * 스마쉬 햄머 이펙트 효과 리소스의 경로
 * 
 **/
public class SmashHammerAnimationController : MonoBehaviour
{
	public Animation		smashHammerAnimation;
	
	private string			normalAnimationName = "FX_smash_hammer";
	
	private string			superAnimationName = "FX_super_smash_hammer";
	
	public void PlayNormal()
	{
		smashHammerAnimation.Play(normalAnimationName);		
	}
	
	public void PlaySuper()
	{
		smashHammerAnimation.Play(superAnimationName);
	}
}
