/*
 * Collectible that stays until it is touched. It shows itself and opens its trigger one second
 * after enabling. On player contact it reports a collected item to GameController, plays a sound
 * and removes itself with index 4.
 */
using System.Collections;
using UnityEngine;

public class ItemGoldenSnail : MonoBehaviour
{
    public EntityProperty entity;

    public AudioClip dropUpSound;

    private void OnEnable()
    {
        this.entity.entityRenderer.enabled = true;
        base.StartCoroutine(this.EnableCollider());
    }

    private IEnumerator EnableCollider()
    {
        yield return new WaitForSeconds(1f);
        base.collider.enabled = true;
        yield break;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GameController.GetInstance().AddCollectedItem();
            base.collider.enabled = false;
            AudioController.GetInstance().Play(this.dropUpSound);
            this.entity.CallGameRemove(4);
        }
    }
}
