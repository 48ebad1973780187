/*
 * Display settings for a melee weapon shown in the UI.
 */
using UnityEngine;

public class UIMeleeWeapon : MonoBehaviour
{
    public AnimationClip idleAnimation;
    public Renderer childRenderer;
    public bool isDouble;
}
