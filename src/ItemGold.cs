/*
 * Gold pickup that awards score on contact. Enabling plays the drop sound unless the start
 * animation is running. It then starts a coroutine that shows the item, opens its trigger after
 * one second and, after fifteen more seconds, blinks it five times and removes it. The whole
 * lifetime is about nineteen seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class ItemGold : MonoBehaviour
{
    public EntityProperty entity;

    public AudioClip dropUpSound;

    public AudioClip dropDownSound;

    private int score;

    private void OnEnable()
    {
        if (!GameController.GetInstance().inStartAnimation)
        {
            AudioController.GetInstance().Play(this.dropDownSound);
        }
        base.StartCoroutine(this.EnableCollider());
    }

    private IEnumerator EnableCollider()
    {
        this.entity.entityRenderer.enabled = true;
        yield return new WaitForSeconds(1f);
        base.collider.enabled = true;
        yield return new WaitForSeconds(15f);
        int loop = 0;
        while (loop < 5)
        {
            this.entity.entityRenderer.enabled = false;
            yield return new WaitForSeconds(0.3f);
            this.entity.entityRenderer.enabled = true;
            yield return new WaitForSeconds(0.3f);
            loop++;
        }
        base.collider.enabled = false;
        this.entity.CallGameRemove(0);
        yield break;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // score is whatever SetValue last set, and stays 0 if SetValue was never called.
            GameController.GetInstance().AddScore(this.score, false);
            base.collider.enabled = false;
            AudioController.GetInstance().Play(this.dropUpSound);
            this.entity.CallGameRemove(0);
        }
    }

    public void SetValue(int moneyValue)
    {
        // For example, moneyValue 60 draws spread in 0–19, so the score is 51 to 70.
        int spread = UnityEngine.Random.Range(0, moneyValue / 3);
        this.score = moneyValue + spread - moneyValue / 6 + 1;
    }
}
