/*
 * Stores a list of ints in PlayerPrefs with one entry per element, keyed by the key, an underscore
 * and the index, so "score" with three elements uses score_0, score_1 and score_2; reading and
 * deleting rebuild the same keys from a size the caller supplies.
 */
using UnityEngine;

using System.Collections.Generic;

public static class ArrayPrefs  { //used to save and load arrays of int in the PlayerPrefs 

//save an array of ints
	public static void SetInt (string key, List<int> prefsValue) {
		if(prefsValue==null) { Debug.Log("ERROR: EMPTY LIST"); Application.Quit(); return; }
		for(int i=0;i<prefsValue.Count;i++) {		PlayerPrefs.SetInt(key +"_"+ i, prefsValue[i]);			}
	}

	public static void SetInt (string key, int arrayIndex, int prefsValue) {
		PlayerPrefs.SetInt(key +"_"+ arrayIndex, prefsValue);
	}

//retrieve an array
	public static void GetInt (string key, List<int> prefsValue, int defaultValue, int size) {
		if(prefsValue==null) { Debug.Log("ERROR: EMPTY LIST"); Application.Quit(); return; }
		// When the list length differs from size it is cleared and refilled to exactly size
		// entries; keys never saved read back as defaultValue.
		if(prefsValue.Count!=size) {
			prefsValue.Clear();
			for(int i=0;i<size;i++) {		prefsValue.Add(PlayerPrefs.GetInt(key +"_"+ i, defaultValue));			}
		}
		else {
			for(int j=0;j<prefsValue.Count;j++) {		prefsValue[j]=PlayerPrefs.GetInt(key +"_"+ j, defaultValue);			}
		}
	}

	//use to delete for example all high scores
	public static void DeleteKey (string key, int size) {
		//the "size" means the the size of the array (not the index number of the last element)
		for(int i=0;i<size;i++)	{		PlayerPrefs.DeleteKey(key+"_"+i);		}
		
	}
}
