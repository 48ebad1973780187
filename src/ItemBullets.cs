/*
 * Bullet pickup that gives the player ammo on contact. Each enable gives it a random facing, shows
 * both renderers, plays the show animation and starts a timer coroutine. The coroutine opens the
 * trigger after one second and, if the item is not taken, blinks it and removes it about fourteen
 * seconds after spawning.
 */
using System;
using System.Collections;
using UnityEngine;

public class ItemBullets : MonoBehaviour
{
    public EntityProperty entity;

    public Renderer childRenderer;

    public ItemAnimationController animationController;

    public AudioClip dropUpSound;

    private PlayerController pc;

    private void Start()
    {
        this.pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
    }

    private void OnEnable()
    {
        // A yaw between 120 and 240 degrees, redrawn on every reuse.
        base.transform.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(120f, 240f), 0f);
        this.entity.entityRenderer.enabled = true;
        this.childRenderer.enabled = true;
        this.animationController.Play();
        base.StartCoroutine(this.EnableCollider());
    }

    private IEnumerator EnableCollider()
    {
        yield return new WaitForSeconds(1f);
        base.collider.enabled = true;
        yield return new WaitForSeconds(10f);
        // Five cycles of 0.3 s off and 0.3 s on, three seconds in all, follow the 11 s wait before
        // removal.
        int loop = 0;
        while (loop < 5)
        {
            this.entity.entityRenderer.enabled = false;
            this.childRenderer.enabled = false;
            yield return new WaitForSeconds(0.3f);
            this.entity.entityRenderer.enabled = true;
            this.childRenderer.enabled = true;
            yield return new WaitForSeconds(0.3f);
            loop++;
        }
        base.collider.enabled = false;
        this.entity.CallGameRemove(1);
        yield break;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            this.pc.AddBullets();
            // Disabled before removal, so later contacts in the same frame are not counted again.
            base.collider.enabled = false;
            AudioController.GetInstance().Play(this.dropUpSound);
            this.entity.CallGameRemove(1);
        }
    }
}
