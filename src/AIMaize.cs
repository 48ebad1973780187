/*
 * Melee foe that draws a slash trail while attacking, emitting only between the attack effect
 * start and stop calls.
 */
using UnityEngine;

public class AIMaize : AITemplate {
    public SlashWeaponTrail trail;

	protected override void OnEnable() {
		base.OnEnable();

		//effectsTrのchildにしていないと消える・・・
		if(trail.mf.transform.parent!=GameController.GetInstance().effectsTr){
			trail.mf.transform.parent = GameController.GetInstance().effectsTr;
			trail.mf.transform.rotation=Quaternion.identity;
		}
		trail.use=true;
	}

    override protected void StartAttackEffect(){
        trail.emit=true;
    }
    override protected void StopAttackEffect(){
        trail.emit=false;
    }
}
