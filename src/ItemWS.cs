/*
 * Pickup that sets the player's canSuperAttack flag. It is timed like the bullet and health items:
 * random facing, show animation, a trigger after one second, and five blinks after eleven seconds
 * before removal with index 3.
 */
using System;
using System.Collections;
using UnityEngine;

public class ItemWS : MonoBehaviour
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
        this.entity.CallGameRemove(3);
    }

    private void OnTriggerEnter(Collider other)
    {
        // If the player already has canSuperAttack, the contact is ignored. The item then remains
        // until it expires or is entered again while the flag is false.
        if (other.CompareTag("Player") && !this.pc.canSuperAttack)
        {
            this.pc.canSuperAttack = true;
            base.collider.enabled = false;
            AudioController.GetInstance().Play(this.dropUpSound);
            this.entity.CallGameRemove(3);
        }
    }
}
