/*
 * Weapon pickup whose model spins around the world up axis. When the player touches it while
 * canChangeWeapon is true, it passes index and isGun to SetWeapon, plays a sound and is despawned
 * through Spawner. It has no timeout.
 */
using UnityEngine;

public class ItemWeapon : MonoBehaviour
{
    public Transform model;

    public bool isGun;

    public int index;

    public AudioClip dropUpSound;

    public Renderer weaponRenderer;

    private PlayerController pc;

    private void Start()
    {
        this.pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
    }

    private void Update()
    {
        this.model.RotateAround(Vector3.up, 3f * Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && this.pc.canChangeWeapon)
        {
            this.pc.SetWeapon(this.index, this.isGun);
            AudioController.GetInstance().Play(this.dropUpSound);
            Spawner.Destory(base.gameObject);
        }
    }
}
