using UnityEngine;

public class EntityProperty : MonoBehaviour {	
	public Transform entityTr;
	public Renderer entityRenderer;
	public IndicatorTransformController indicator;
	public Health health;	
	public bool isBoss;
	public ShadowFollow shadowFollow;
	public AudioSource entityAudio;
	
	[HideInInspector]
	public float createdTime;

	public void OnEnable(){
		entityTr.position = transform.position;
		if(shadowFollow && GlobalManager.useEffects)
			shadowFollow.transform.position = transform.position;
		createdTime = Time.time;
   	}

	public void CallGameRemove(){
		GameController.GetInstance().Remove(gameObject);
	}

	public void CallGameRemove(int itemType){
		GameController.GetInstance().Remove(gameObject, itemType);
	}
	
	public void CallGameRemove(EnemyType type, bool isTiny){
		GameController.GetInstance().Remove(gameObject, type ,isTiny, isBoss);
	}
	
	public void StopAudio(){
		if(entityAudio)
			entityAudio.Stop();
	}
}
