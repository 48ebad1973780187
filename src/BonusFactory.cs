using UnityEngine;


public class BonusFactory {
	
	public BonusInterface Create(int type, int defaultValue){
		switch(type){
		case 6:case 7: 
			return new BonusHealthGreaterThan(defaultValue);
		case 8:
			return new BonusKillAmoutGreaterThan(defaultValue);
		case 9:
			return new BonusFinishGameLessThan(defaultValue);
		case 10:
			return new BonusOpenAllChest(defaultValue);
		case 11:
			return new BonusSuviveWaveMoreThan(defaultValue);
		default :
			return new BonusDefault(defaultValue);
			
		}
	}
}
