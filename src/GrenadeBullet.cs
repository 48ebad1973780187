/*
 * Drives a thrown grenade along an arc and detonates it as an area blast that hurts players and
 * NPCs. Initial stores force, damage, gun length and horizontal speed. OnEnable resets the timer,
 * the upward velocity and a floor height. Update applies gravity, moves and spins the model, and
 * calls HitSphere on expiry, on range running out, or on dropping below the floor. HitSphere
 * pushes and damages Player and NPC colliders, then despawns the grenade and spawns an explosion
 * effect.
 */
using UnityEngine;

public class GrenadeBullet : SimpleBullet
{
    public GameObject explosion, lowExplosion;
    public float attackingRange;

    public Transform modelTr;

    float upVelocity;
    /// <summary>
    /// Constant gravity in units per second squared. With the starting upVelocity of 20, the
    /// grenade rises for 0.5 s and climbs about 5 units before falling.
    /// </summary>
    float acceleratedVelocity = -40f;

    float rotateSpeed = 8;

    int enemyLayer;

    // 在这个高度一下销毁手雷，用于保证爆炸特效正常显示
    float planeHeight;

    /// <summary>
    /// Unlike the bazooka, this overload also sets the flight speed.
    /// </summary>
    public override void Initial(float force, float damage, float length, float speed)
    {
        bulletForce = force;
        bulletDamage = damage;
        gunLength = length;
        minDist = length + 1;
        this.speed = speed;
    }

    void Awake()
    {
        // Bit mask for the Enemy layer, inverted in HitSphere so enemies are skipped by the
        // overlap query.
        enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
    }

    void OnEnable()
    {
        tr = transform;
        spawnTime = Time.time;

        // Reset on every enable so that a reused grenade starts a fresh arc.
        upVelocity = 20f;

        if (GameController.GetInstance().onTop)
            planeHeight = 42.4f;
        else
            planeHeight = 1f;
    }


    void Update()
    {
        upVelocity += acceleratedVelocity * Time.deltaTime;

        tr.position += tr.forward * speed * Time.deltaTime + tr.up * upVelocity * Time.deltaTime;
        dist -= speed * Time.deltaTime;
        // Spins only the visual model around its own right axis, leaving the flight direction in
        // tr unchanged.
        modelTr.RotateAround(modelTr.right, rotateSpeed * Time.deltaTime);

        // 在这个高度一下销毁手雷，用于保证爆炸特效正常显示
        if (Time.time > spawnTime + lifeTime || dist < 0 || tr.position.y < planeHeight)
        {
            HitSphere();
        }
    }

    void HitSphere()
    {
        // Colliders on the Enemy layer are left out, and of the rest only Player or NPC tags are
        // pushed and damaged.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, attackingRange, ~enemyLayer);

        foreach (Collider col in hitColliders)
        {
            if (col.CompareTag("Player") || col.CompareTag("NPC"))
            {
                if (col.rigidbody)
                {
                    Vector3 worldDir = col.transform.position - transform.position;
                    // The vertical part is zeroed so the knockback is horizontal.
                    worldDir.y = 0;
					Vector3 force = worldDir.normalized * bulletForce;
                    col.rigidbody.AddForceAtPosition(force, col.transform.position, ForceMode.Impulse);
                }

                Health h = col.GetComponent<Health>();
                if (h)
                {
                    h.OnDamage(bulletDamage);
                }
            }
        }

        // Despawns first, then spawns the high or low quality effect chosen by
        // GlobalManager.useEffects.
        Spawner.Destory(gameObject);
        if (GlobalManager.useEffects)
            Spawner.Spawn(explosion, transform.position, Quaternion.identity);
        else
            Spawner.Spawn(lowExplosion, transform.position, Quaternion.identity);
        AudioController.GetInstance().Play(attackSound);
    }

}
