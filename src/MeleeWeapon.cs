/*
 * Holds a melee weapon's setup: per-combo damage multipliers and values, animations and hit
 * timings, trail windows, UI renderer, and force, rate and weight values. ResetDamage rebuilds the
 * damage of every combo step and of the super attack from the base damage, the level and the
 * player bonus.
 */
using UnityEngine;

[System.Serializable()]
public class TrailTime
{
    /// <summary>
    /// Start and end of the window in which the weapon trail is shown.
    /// </summary>
    public float begin;
    public float end;
}

public class MeleeWeapon : MonoBehaviour
{
    /// <summary>
    /// Multipliers matched by index to damage. ResetDamage reads one for each damage entry, so it
    /// must be at least as long.
    /// </summary>
    public float[] damageTimes;
    public float superDamageTimes;

    public float[] damage;
    public float superDamage;

    public float animationTimes;

    public AnimationClip runAnimation;
    public AnimationClip[] attackAnimations;
    public AnimationClip superAnimation;
    public AnimationClip idleAnimation;

    public float[] hitTime;
    public TrailTime[] trailTime;

    public bool isLoop;
    public bool isDouble;
    public MeleeType type;
    public bool useTrail;
    public bool hasChild;

    // 以下为UI状态下的特殊定制
    public Renderer childRenderer;

    public float length = 3.0f;
    public float frequency = 1.33f;
    public float force = 20;
    public float superForce = 50;
    public float durationDamage = 1.0f;
    public float damageUp;
    public float baseDamage = 50;
    public float weight = 10;
    public float times = 1;
    public AudioClip attackSound,superAttackSound,hitSound;

    public Color trailColor = Color.white;

    /// <summary>
    /// Rebuilt from baseDamage on each call, so repeated calls give the same result. With base 50,
    /// damageUp 10, level 2, playerDamage 5 and a multiplier of 1.5 the entry becomes 112.5.
    /// </summary>
    public void ResetDamage(int level, float playerDamage)
    {
        for (int i = 0; i < damage.Length; i++)
        {
            damage[i] = ((baseDamage + damageUp * level + playerDamage) * damageTimes[i]);
        }

        superDamage = (baseDamage + damageUp * level + playerDamage) * superDamageTimes;
    }
}
