using UnityEngine;

public class PauseBonusController : MonoBehaviour {
	public GUITexture[] missionEvaluate;
	public GUIText[] missionString;
	public Texture2D[] evaluateTexture;
	
	void Start(){
		for(int i = 0; i < 3; i++){
			missionString[i].text = GlobalManager.MissionTextInPauseMenu(i);		
		}
	}
#region ArchiveBonus
	// If you can solve special mission, play sound and change texture to "ok" function call
	// bonus value is "how much get money"		
	public void ArchiveBonus(int index){
		// if already archiving mission, can't recall this function
		if(GameController.GetInstance().getStageType == StageType.endless1)
			index --;
		
		missionEvaluate[index].texture = evaluateTexture[1];
	}
	
#region BonusControl
	// DataManager value assign
	public void SetBonus (int stageLevel) {
		if(stageLevel < 0) {
			return ;
		}
		
		for(int i = 0; i < 3; i ++) {
			if(((stageLevel >> i) & 0x01) == 0) {
				missionEvaluate[i].texture = evaluateTexture[0];
			} else {
				missionEvaluate[i].texture = evaluateTexture[1];		
			}
		}
		
	}
#endregion BonusControl
#endregion ArchiveBonus		

}
