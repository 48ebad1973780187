/*
 * Boss-style foe with a ground smash and a charging dash. The smash shakes the screen and hits
 * everything tagged NPC or Player in a sphere. The dash, set up by DashAttackInitial, hits the
 * player and the priority target each at most once before dashEndTime. Sounds go through the
 * object's own AudioSource at the global effect volume.
 */
using UnityEngine;

public class AIHamburger : AITemplate {
    public float specialHitTime;
    public float specialHitRange;
    public GameObject smashPrefab;
    public float dashEndTime;
    public AudioClip roarSound;
	public AudioClip smashSound;
	public AudioClip dashSound;

    private bool NPCHitted;
    private bool playerHitted;
    
    override protected bool SpecialHitObject(){
        float normalizedTime=animationController.GetSpecialAttackTime();

        if(!hitted && normalizedTime>specialHitTime){
            AttackAround(1f);
            hitted=true;

            GameController.GetInstance().ShakeScreen();

			if(GlobalManager.useEffects)
                Spawner.Spawn(smashPrefab,transform.position,Quaternion.identity);

			// seVolume is divided by 100 to give the AudioSource's 0 to 1 volume, so 80 becomes
			// 0.8.
			audio.volume=GlobalManager.seVolume/100f;
			audio.clip=smashSound;
			audio.Play();

        }

        
        //アニメーションが終わったらtrueを返す
        if(hitted)
            return false;
        else
            return true;
    }

    override protected void AttackAround(float times){
        Collider[] col;
        col= Physics.OverlapSphere(transform.position,specialHitRange*times);


        for(int i=0;i<col.Length;i++){
            if(col[i].CompareTag("NPC") || col[i].CompareTag("Player")){
                if(col[i].rigidbody){
                    Vector3 direction=col[i].transform.position-transform.position;

                    direction.y=0;
                    direction=direction.normalized;

                    Vector3 propulsion=direction*force;

                    col[i].rigidbody.AddForceAtPosition(propulsion,col[i].transform.position,ForceMode.Impulse);
                }

                Health health =col[i].GetComponent<Health>();
                if(health)
                    health.OnDamage(damage);
            }
        }
    }

    override protected void PlayDashPrepareSound(){
    	audio.volume=GlobalManager.seVolume/100f;
		audio.clip=roarSound;
		audio.Play();
    }

    override protected void DashAttackInitial(){
        // With no priority target, the NPC hit is marked done up front, so DashHitObject never
        // reads priority.
        if(priority==null)
			NPCHitted=true;
		else
			NPCHitted=false;
        playerHitted=false;
    }

    override protected bool DashHitObject(){
		float normalizedTime=animationController.GetDashAttackTime();

		// The dash sound starts on any call past 10% of the clip while the source is idle, so it
		// replays whenever it ends.
		if(!audio.isPlaying && normalizedTime>0.1f){
			audio.volume=GlobalManager.seVolume/100f;
	    	audio.clip=dashSound;
			audio.Play();
		}


        
        if(normalizedTime<dashEndTime){
			//ダメージ処理
			if(!playerHitted){
				float sqrDistance=(player.position-transform.position).sqrMagnitude;
				// The player must be within about 0.87 of attackRange, for example under 3.46
				// units when attackRange is 4, and is pushed with triple force.
				if(sqrDistance<attackRange*attackRange*0.75f){
					if(player.rigidbody){
						Vector3 direction=player.position-transform.position;
						direction.y=0;
						
						Vector3 propulsion=direction.normalized*force*3;
						player.rigidbody.AddForceAtPosition(propulsion,player.position,ForceMode.Impulse);
						
					}
					
					Health health =player.GetComponent<Health>();
					if(health)
						health.OnDamage(damage);
					playerHitted=true;
				}
			}
			if(!NPCHitted){
				float sqrDistance=(priority.position-transform.position).sqrMagnitude;
				// The NPC gets the full attackRange but takes damage only, with no push.
				if(sqrDistance<attackRange*attackRange){
					Health health =priority.GetComponent<Health>();
					if(health)
						health.OnDamage(damage);
					
					NPCHitted=true;
				}
			}
			// True keeps the dash going; false comes once normalizedTime reaches dashEndTime.
			return true;
		}else{
			return false;
		}
    }


}
