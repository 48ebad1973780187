/*
 * In Start, creates a 1025×1025 single-channel alpha texture without mipmaps, replacing any
 * texture assigned in the inspector.
 */
using UnityEngine;

public class GenTexture : MonoBehaviour {

	public Texture2D texture ;


	// Use this for initialization
	void Start () {
		texture = new Texture2D(1025,1025,TextureFormat.Alpha8,false);
	}
}
