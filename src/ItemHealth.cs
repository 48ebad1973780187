/*
 * Health pickup with the same lifetime as the bullet item: random facing, show animation, a
 * trigger after one second, and blinking removal after about fourteen seconds. On contact it adds
 * amount to the player's health.
 */
using System;
using System.Collections;
using UnityEngine;

public class ItemHealth : MonoBehaviour
{
    public EntityProperty entity;

    public Renderer childRenderer;

    public ItemAnimationController animationController;

    public AudioClip dropUpSound;

    /// <summary>
    /// The value passed to PlayerController.AddHealth on pickup.
    /// </summary>
    public float amount = 300f;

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
        this.entity.CallGameRemove(2);
        yield break;
    }

    private void OnTriggerEnter(Collider other)
    {
        // This check runs before the tag check. While the player is dead, has won or failed, or is
        // at full health, the pickup ignores contact and stays enabled, so it can be taken on a
        // later entry into the trigger.
        if (this.pc.isDead || this.pc.isWin || this.pc.isFail || this.pc.isFullHealth)
        {
            return;
        }
        if (other.CompareTag("Player"))
        {
            this.pc.AddHealth(this.amount);
            base.collider.enabled = false;
            AudioController.GetInstance().Play(this.dropUpSound);
            this.entity.CallGameRemove(2);
        }
    }
}
