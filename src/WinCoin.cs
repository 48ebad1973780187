/*
 * Reward coin that spins and homes in on the player with growing speed. When it gets close enough
 * or fast enough, it awards score, despawns and plays its sound.
 */
using System;
using UnityEngine;

public class WinCoin : MonoBehaviour
{
    public float rotateSpeed;

    public AudioClip dropUpSound;

    private Transform playerTr;

    private float moveSpeed;

    private float accelerate = 2f;

    private void OnEnable()
    {
        base.transform.position += Vector3.up;
        this.moveSpeed = 0f;
        // Each coin accelerates at 1.5 to 2.5, so a burst of coins arrives at staggered times.
        this.accelerate = 2f + UnityEngine.Random.Range(-0.5f, 0.5f);
    }

    private void Update()
    {
        base.transform.RotateAround(base.transform.up, this.rotateSpeed * Time.deltaTime);
        this.moveSpeed += Time.deltaTime * this.accelerate;
        // The step is moveSpeed world units per frame along the direction to the player.
        base.transform.position += (this.playerTr.position - base.transform.position).normalized * this.moveSpeed;
        // Finishes within about 2.24 units (a squared distance of 5), or once the speed passes 5,
        // which takes 2 to 3.3 seconds at accelerate 2.5 to 1.5.
        if ((base.transform.position - this.playerTr.position).sqrMagnitude < 5f || this.moveSpeed > 5f)
        {
            GameController.GetInstance().AddScore();
            Spawner.Destory(base.gameObject);
            AudioController.GetInstance().Play(this.dropUpSound);
        }
    }

    /// <summary>
    /// Must be called before the coin's first Update, because Update reads playerTr every frame.
    /// </summary>
    public void SetTarget(Transform playerTr)
    {
        this.playerTr = playerTr;
    }
}
