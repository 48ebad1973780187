using UnityEngine;

public class BonusSuviveWaveMoreThan : BonusInterface{
	private int defaultValue;
	
	public BonusSuviveWaveMoreThan(int defaultValue){
		this.defaultValue = defaultValue;
	}
	
	public bool Update(float bonusValue, bool isWin){
		if(bonusValue >= defaultValue){
			return true;	
		}
		else{
			return false;
		}
	}
}
