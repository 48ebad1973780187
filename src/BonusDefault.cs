using UnityEngine;

public class BonusDefault :  BonusInterface{
	public BonusDefault(int defaultValue){
		
	}
	
	//지금은 그냥 이겨만도 별얻는걸로
	public bool Update(float bonusValue, bool isWin){
		return isWin;
	}
}
