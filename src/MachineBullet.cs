/*
 * Drives a straight-flying bullet that either the player or an enemy can fire. The three-argument
 * Initial sets up a player bullet at a fixed speed, and the four-argument one sets up an enemy
 * bullet at a given speed. Update moves the bullet, and FixedUpdate casts one short ray to find a
 * valid target, applying force and damage and despawning on a hit, or despawning on expiry or when
 * its range runs out.
 */
using UnityEngine;

public class MachineBullet : SimpleBullet
{
    const string lowObstacleTag = "LowObstacle";
    RaycastHit hitInfo;

    bool enemyUse;
    bool lowHeight;

    public override void Initial(float force, float damage, float length)
    {
        bulletForce = force;
        bulletDamage = damage;
        gunLength = length;
        // The ray starts gunLength behind the bullet, so with length 2 a hit counts at ray
        // distance under 1.5, which is up to 0.5 units behind the bullet.
        minDist = length - 0.5f;

        enemyUse = false;

        // Player bullets always fly at 30, overriding the inspector speed.
        speed = 30;

        lowHeight = false;
    }


    /// <summary>
    /// Marks the bullet as enemy-fired, so it hits Player and NPC instead of Enemy.
    /// </summary>
    public override void Initial(float force, float damage, float length, float bulletSpeed)
    {
        bulletForce = force;
        bulletDamage = damage;
        gunLength = length;
        minDist = length - 0.5f;

        speed = bulletSpeed;
        enemyUse = true;

        lowHeight = false;
    }

    /// <summary>
    /// Enables hits on LowObstacle-tagged objects, which are otherwise ignored.
    /// </summary>
    public override void SetLowHeight()
    {
        lowHeight = true;
    }

    void OnEnable()
    {
        tr = transform;
        spawnTime = Time.time;
    }

    void Update()
    {
        tr.position += tr.forward * speed * Time.deltaTime;
        dist -= speed * Time.deltaTime;
    }

    void FixedUpdate()
    {
        // The ray is limited to 7 units from its start behind the bullet.
        Physics.Raycast(tr.position - tr.forward * gunLength, tr.forward, out hitInfo, 7);

        if (hitInfo.transform)
        {
            // Static obstacles always stop the bullet, low obstacles only do after SetLowHeight,
            // and the target side depends on enemyUse.
            if (((lowHeight && hitInfo.transform.CompareTag(lowObstacleTag)) || hitInfo.transform.CompareTag(staticColliderTag) || (!enemyUse && (hitInfo.transform.CompareTag("Enemy"))) || (enemyUse && (hitInfo.transform.CompareTag("Player") || hitInfo.transform.CompareTag("NPC")))) && hitInfo.distance < minDist)
            {
                if (hitInfo.rigidbody)
                {
                    // The push follows the bullet's flight direction and is applied at the exact
                    // hit point.
                    Vector3 force = transform.forward * bulletForce;
                    hitInfo.rigidbody.AddForceAtPosition(force, hitInfo.point, ForceMode.Impulse);
                }

                Health h = hitInfo.transform.GetComponent<Health>();
                if (h)
                {
                    h.OnDamage(bulletDamage);
                }
                
                Spawner.Destory(gameObject);
                // Returning skips the lifetime check, so the bullet is not despawned twice in one
                // step.
                return;
            }
        }

        if(Time.time > spawnTime + lifeTime || dist < 0)
        {
            Spawner.Destory(gameObject);
        }
    }
}
