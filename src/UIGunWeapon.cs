/*
 * Display settings for a gun shown in the UI.
 */
using UnityEngine;

public class UIGunWeapon : MonoBehaviour
{
    public AnimationClip idleAnimation;
    public bool isDouble;
    public bool isShotGun;
}
