/*
 * Holds inspector references to a level slider, a level prefab and textures, and has no behaviour
 * of its own.
 */
using UnityEngine;

public class UILevelGenerator : MonoBehaviour
{
	public LevelSlider levelSlider;
	
	public GameObject levelPrefab;
	
	public Texture2D[] levelTypeTexture;

	public Texture2D lockTexture;
}
