/*
 * Drives a bazooka round and detonates it as an area blast. Initial stores force, damage and gun
 * length, and OnEnable resets the timer, the energy factor and a floor height on each activation.
 * Update moves the round forward, while FixedUpdate casts three parallel rays and, on expiry,
 * sinking below the floor, or a near hit on an enemy or obstacle, calls HitSphere. HitSphere
 * pushes and damages every Enemy-tagged collider in range, then despawns the round and spawns an
 * explosion effect.
 */
using UnityEngine;

public class BazookaBullet : SimpleBullet
{
    public GameObject lowExplosion, explosion;
    public float attackingRange;

    RaycastHit hitInfo, hitInfoL, hitInfoR;

    float energy;
    float planeHeight;

    /// <summary>
    /// minDist is one unit more than the gun length because the rays start gunLength behind the
    /// round. With length 2 a hit counts at a ray distance under 3, which is within one unit ahead
    /// of the round.
    /// </summary>
    public override void Initial(float force, float damage, float length)
    {
        bulletForce = force;
        bulletDamage = damage;
        gunLength = length;
        minDist = length + 1;
    }

    void Awake()
    {
        hitInfo = new RaycastHit();
        hitInfoL = new RaycastHit();
        hitInfoR = new RaycastHit();
    }

    void OnEnable()
    {
        tr = transform;
        spawnTime = Time.time;

        energy = 1;

        // The detonation floor depends on the GameController onTop flag, so the round explodes
        // when it drops below the ground of the current level.
        if (GameController.GetInstance().onTop)
            planeHeight = 42.4f;
        else
            planeHeight = 1f;
    }

    void Update()
    {
        // energy is set to 1 on each enable and scales only the movement, while dist is reduced by
        // the unscaled speed.
        tr.position += tr.forward * speed * energy * Time.deltaTime;
        dist -= speed * Time.deltaTime;
    }

    void FixedUpdate()
    {
        // Three rays start gunLength behind the round, one centred and two shifted one unit to
        // each side, so a hit slightly off-axis still counts.
        Physics.Raycast(tr.position - tr.forward * gunLength, tr.forward, out hitInfo);
        Physics.Raycast(tr.position - tr.right - tr.forward * gunLength, tr.forward, out hitInfoL);
        Physics.Raycast(tr.position + tr.right - tr.forward * gunLength, tr.forward, out hitInfoR);


        // Lifetime, range and floor are checked before the ray hits, so an expired round explodes
        // wherever it is.
        if (Time.time > spawnTime + lifeTime || dist < 0 || tr.position.y < planeHeight)
        {
            HitSphere();
        }
        else if (hitInfo.transform && ((hitInfo.transform.CompareTag("Enemy") || hitInfo.transform.CompareTag(staticColliderTag)) && hitInfo.distance < minDist)

                || hitInfoL.transform && ((hitInfoL.transform.CompareTag("Enemy") || hitInfoL.transform.CompareTag(staticColliderTag)) && hitInfoL.distance < minDist)
                || hitInfoR.transform && ((hitInfoR.transform.CompareTag("Enemy") || hitInfoR.transform.CompareTag(staticColliderTag)) && hitInfoR.distance < minDist))
        {
            HitSphere();
        }
    }

    void HitSphere()
    {
        // The sphere is centred on the round's current position with radius attackingRange, and
        // only colliders tagged Enemy are affected.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, attackingRange);

        foreach (Collider col in hitColliders)
        {
            if (col.CompareTag("Enemy"))
            {
                if (col.rigidbody)
                {
                    Vector3 worldDir = col.transform.position - transform.position;
                    // The vertical part is zeroed, so the push is horizontal and away from the
                    // blast centre.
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

        // The round is returned to the Spawner before the effect is spawned at transform.position.
        Spawner.Destory(gameObject);
        if (GlobalManager.useEffects)
            Spawner.Spawn(explosion, transform.position, Quaternion.identity);
        else
            Spawner.Spawn(lowExplosion, transform.position, Quaternion.identity);
        AudioController.GetInstance().Play(attackSound);
    }

}
