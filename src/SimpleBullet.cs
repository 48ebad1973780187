/*
 * Base for projectiles that fly and expire on their own. It holds the speed, lifetime and range
 * limits, the gun length and hit distance, and the force and damage that subclasses set through
 * the Initial overloads and read when they hit.
 */
using UnityEngine;

// 简单子弹，包括枪子弹、手雷等，不包括激光类型的子弹
public abstract class SimpleBullet : MonoBehaviour
{
    /// <summary>
    /// Tag shared by subclasses for static obstacles that stop any bullet.
    /// </summary>
    protected const string staticColliderTag = "Obstacle";

    public float speed = 10;
    public float lifeTime = 0.5f;
    /// <summary>
    /// Remaining travel distance, which subclasses decrease each frame and treat as expired below
    /// zero.
    /// </summary>
    public float dist = 10000;

    public float gunLength;
    /// <summary>
    /// Maximum ray distance from the ray origin at which a hit counts, as overwritten by subclasses
    /// in Initial.
    /// </summary>
    public float minDist = 0.1f;

    public AudioClip attackSound;

    protected float spawnTime;
    protected float bulletForce = 20;
    protected float bulletDamage = 20;

    protected Transform tr;

    /// <summary>
    /// Empty defaults, so each subclass overrides only the overloads it supports.
    /// </summary>
    public virtual void Initial(float force, float damage, float length)
    {
    }

    public virtual void Initial(float force, float damage, float length, float bulletSpeed)
    {
    }

    public virtual void SetLowHeight()
    {
    }
}
