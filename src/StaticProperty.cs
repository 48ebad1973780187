/*
 * Pairs a placed stage object's transform with its health value.
 */
using UnityEngine;

[System.Serializable]
public class StaticProperty {
	public Transform tr;
	public float health;
}
