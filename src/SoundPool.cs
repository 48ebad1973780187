/*
 * A round-robin pool of AudioSources, made from a prefab in Awake and parented under this object.
 * Each Play call moves to the next source, so at most poolSize clips overlap and a new sound cuts
 * off the oldest one. SetVolumn applies GlobalManager.seVolume as a 0–100 percentage.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundPool : MonoBehaviour {
	
	public GameObject soundPrefab;
	
	public int poolSize;
	
	private List<AudioSource> soundList;
	
	private int index;

	void Awake () {
		soundList = new List<AudioSource>();
		
		for (int i = 0; i < poolSize; i++)
        {
			GameObject soundObject = Instantiate(soundPrefab) as GameObject;
			soundObject.transform.parent = transform;
			soundList.Add(soundObject.audio);
		}
		
		index = 0;
	}
	
	public void SetVolumn () {
		for (int i = 0; i < poolSize; i++)
        {
			soundList[i].volume = GlobalManager.seVolume / 100f;
		}
	}

	public void Play (AudioClip clip) {
		if (clip == null)
        {
			return;
		}
		
		// The index moves before use, so the first sound plays on slot 1. With poolSize 3 the
		// slots run 1, 2, 0, 1.
		index += 1;
		
		if (index >= poolSize)
        {
			index = 0;
		}
		int playerID = index;
		
		if (playerID >= poolSize)
        {
			playerID = 0;
		}

		soundList[playerID].clip = clip;
		soundList[playerID].Play();
	}
}
