using UnityEngine;

public class FinishBonusController : MonoBehaviour {
	public GUITexture[] missionEvaluate;
	public GUIText[] missionString;
	public Texture2D[] evaluateTexture;
	
	public int archiveAmount;
	
	// addMoney is used result of money when excute ResultControl
	public int addMoney;
	private int oldArchiveAmount;
	
	// 0 < stageLevel <= 7 , 
	// 0 == 두더지가 안됨, 1 == 30초 이하 되기, 2 == 10명 이상 잡기, 3 ~ 4 == 체력, 5 == 철탑 파괴안됨, 6 == 보급상자 nonstop으로 열기;
	private int stageLevel;
	
	public int getOldArchiveAmount {
		get { return oldArchiveAmount; }	
	}
	
	public int getFinishStageLevel {
		get { return stageLevel; }	
	}
	
	void Start(){
		for(int i = 0; i < 3; i++){
			
			missionString[i].text = GlobalManager.MissionTextInFinishMenu(i);
		}
	}
#region ArchiveBonus
	// If you can solve special mission, play sound and change texture to "ok" function call
	// bonus value is "how much get money"		
	public void ArchiveBonus(int index, int money){
		// if already archiving mission, can't recall this function
		
		if(((stageLevel >> index) & 0x01) != 0) 
		{
			if(index == 0) addMoney += money / 2;
			return ;
		}
			
		archiveAmount ++; 
		addMoney += money; 
		missionEvaluate[index].texture = evaluateTexture[1];
		stageLevel |= (1 << index);
	}
	
#region BonusControl
	// DataManager value assign
	public void SetBonus (int stageLevel) {
		this.stageLevel = stageLevel;
		if(stageLevel < 0) {
			return ;
		}
		
		for(int i = 0; i < 3; i ++) {
			if(((stageLevel >> i) & 0x01) == 0) {
				missionEvaluate[i].texture = evaluateTexture[0];
			} else {
				missionEvaluate[i].texture = evaluateTexture[1];
				archiveAmount ++;
			}
		}
		oldArchiveAmount = archiveAmount;
	}
#endregion BonusControl
#endregion ArchiveBonus		

	
#region Resolution	
	// Show and Hide
	public void Hide () {
		for(int i = 0; i < 3; i ++) {
			missionEvaluate[i].enabled = false;	
		}
	}
	
	public void Show (int index) {
		missionEvaluate[index].enabled = true;
	}
#endregion RESOLUTION	
}
