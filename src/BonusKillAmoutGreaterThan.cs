using UnityEngine;

public class BonusKillAmoutGreaterThan : BonusInterface{
	private int defaultValue;
	
	public BonusKillAmoutGreaterThan(int defaultValue){
		this.defaultValue = defaultValue;
	}
	
	public bool Update(float bonusValue, bool isWin){
		if(!isWin) return false;
		
		if(bonusValue >= defaultValue){
			return true;	
		}
		else{
			return false;
		}
	}
}
