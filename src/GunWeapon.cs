/*
 * Holds the tuning and scene references for a gun: bullet prefab, muzzle flash and shell ejection,
 * animations, UI placement offsets, and damage, force, rate of fire and spread values.
 */
using UnityEngine;

public class GunWeapon : MonoBehaviour
{
    public GameObject bulletPrefab;
    public GameObject muzzleFlash;
    public ParticleEmitter cartridgeCase;

    public Transform spawnPoint;

    public float muzzleDisableTime;

    public AnimationClip runAnimation;
    public AnimationClip attackAnimation;
    public AnimationClip idleAnimation;

    public bool isDouble;

    // 必须UI状态的特殊定制
    public Vector3 muzzlePosition;
    public Vector3 slotPosition;
    public Vector3 cartridgePosition;

    public Transform shotCenter;
    public float shotRange;
    public float length;
    public bool hasMuzzle = true;
    public bool hasCartridgeCase = true;
    public float damageUp;

    public float frequency = 10.0f;
    public float coneAngle = 1.5f;
    public float durationDamage = 1.0f;
    public float damage = 20;
    public float force = 20;
    public bool isMachineGun = true;
    public AudioClip fireSound;

    public void ResetDamage(int level, float playerDamage)
    {
        // Adds to the current damage instead of rebuilding it from a base value. With damage 20,
        // level 2, damageUp 5 and playerDamage 3 it becomes 33, and calling again gives 46.
        damage += level * damageUp + playerDamage;
    }
}
