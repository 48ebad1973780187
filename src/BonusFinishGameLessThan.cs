using UnityEngine;

public class BonusFinishGameLessThan : BonusInterface{
	private int defaultValue;
	
	public BonusFinishGameLessThan(int defaultValue){
		this.defaultValue = defaultValue;
	}
	
	public bool Update(float bonusValue, bool isWin){
		if(!isWin) return false;
		
		if(bonusValue < defaultValue){
			return true;	
		}
		else{
			return false;
		}
	}
}
