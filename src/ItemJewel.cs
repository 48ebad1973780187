/*
 * Jewel pickup with no expiry. It shows itself and opens its trigger after one second. On player
 * contact it disables the trigger, plays its sound, adds one jewel through GlobalManager and
 * removes itself with index 5.
 */
using System.Collections;
using UnityEngine;

public class ItemJewel : MonoBehaviour
{
    public EntityProperty entity;

    public AudioClip dropUpSound;

    private void OnEnable()
    {
        base.StartCoroutine(this.EnableCollider());
    }

    private IEnumerator EnableCollider()
    {
        this.entity.entityRenderer.enabled = true;
        yield return new WaitForSeconds(1f);
        base.collider.enabled = true;
        yield break;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            base.collider.enabled = false;
            AudioController.GetInstance().Play(this.dropUpSound);
            GlobalManager.ChangeJewel(1);
            this.entity.CallGameRemove(5);
        }
    }
}
