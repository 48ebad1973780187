using UnityEngine;

public class BonusHealthGreaterThan : BonusInterface{
	private int defaultValue;
	
	public BonusHealthGreaterThan(int defaultValue){
		this.defaultValue = defaultValue;
	}
	
	//bonusValue is percent of HP	
	public bool Update(float bonusValue, bool isWin){
		if(!isWin) return false;
		
		if(bonusValue * 100 > defaultValue){
			return true;	
		}
		else{
			return false;
		}
	}
}
