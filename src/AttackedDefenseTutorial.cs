/*
 * Only empty Start and Update methods, so attaching this component has no effect.
 */
using UnityEngine;

public class AttackedDefenseTutorial : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
