using UnityEngine;

/**
 * 데미지를 입었을때 자연스러운 효과를 연출하기 위한 클래스
 * 캐릭터의 그림자를 제어 
 *
 */
public class ShadowAnimationControll : MonoBehaviour
{
	// "shadow_move"범위 지정
	private const string		animationName = "shadow_move";
	
	// localposition 설정
	private Vector3				localPosition;

	// 여정의 크기를 설정
	private Vector3				localScale;
	
	public void Play()
	{
		if(!GlobalManager.useEffects)
		{
			return;
		}
		localPosition			= transform.localPosition;

		localScale				= transform.localScale;
		
		animation.Play(animationName);
	}
	
	public void Stop()
	{
		if(!GlobalManager.useEffects)
		{
			return;
		}
		//이전상태로 복귀
		if( localScale != Vector3.zero )
		{
			transform.localPosition = localPosition;			

			transform.localScale	= localScale;			
		}
	}
}
