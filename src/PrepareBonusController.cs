using UnityEngine;

public class PrepareBonusController : MonoBehaviour {
	public GUITexture[] missionEvaluate;
	public GUIText[] missionString;
	public Texture2D[] evaluateTexture;
	
	public void SetMission() {
		int level = GlobalManager.CurrentSelectedStageLevel();
		
		for(int i = 0; i < 3; i++){
			missionString[i].text = GlobalManager.MissionTextInPrepareMenu(i);
			if(level < 0){
				missionEvaluate[i].texture = evaluateTexture[0];
			} else if(((level >> i) & 0x01) == 0) {
				missionEvaluate[i].texture = evaluateTexture[0];
			} else {
				missionEvaluate[i].texture = evaluateTexture[1];		
			}		
		}
	}
	
	public void HideMission(){
		for(int i = 0; i < missionString.Length; i++){
			missionString[i].enabled = false;
		}
		for(int i = 0; i < missionEvaluate.Length; i++){
			missionEvaluate[i].enabled = false;			
		}
	}
	
	public void ShowMission() {
		for(int i = 0; i < missionString.Length; i++){
			missionString[i].enabled = true;
		}
		for(int i = 0; i < missionEvaluate.Length; i++){
			missionEvaluate[i].enabled = true;
		}
	}
	
}
