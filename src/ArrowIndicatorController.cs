/*
 * An indicator whose content shows snailMat or chestMat, chosen by SetMaterail's flag.
 */
using UnityEngine;

public class ArrowIndicatorController : IndicatorTransformController {
	
	public Material snailMat;
	public Material chestMat;
	

	public void SetMaterail(bool setToSnail){
		if(setToSnail){
			contentGuitexture.sharedMaterial = snailMat;
		}else{
			contentGuitexture.sharedMaterial = chestMat;
		}
	}
}
