/*
 * Coin that pops up and bounces when spawned, then waits to be collected for score. OnEnable lifts
 * it three units and gives it a random launch. Update runs a simple gravity arc that reverses and
 * damps the vertical speed at each floor contact until the bounce limit is reached, then enables
 * the trigger and later removes the coin. SetValue sets the score that OnTriggerEnter passes to
 * GameController.
 */
using System;
using UnityEngine;

public class ItemCoin : MonoBehaviour
{
    private const float DISAPPEAR_TIME = 25f;

    public float acceleratedVelocity = -40f;

    public float upVelocity = 40f;

    public float horizontalVelocity = 10f;

    public EntityProperty entity;

    public int baseScore;

    public int itemIndex;

    public AudioClip dropUpSound;

    public AudioClip dropDownSound;

    private Transform selfTrRef;

    private float startTime;

    private Vector3 speedDir;

    private float startUpVelocity;

    private bool onGround;

    private int downTimes;

    private int maxDownTimes;

    private float energyReduce;

    private int score;

    /// <summary>
    /// Runs once per instance, so gravity, damping and bounce count stay fixed when the object is
    /// reused; launch speed and direction are redrawn on each enable.
    /// </summary>
    private void Awake()
    {
        this.acceleratedVelocity += UnityEngine.Random.Range(-10f, 10f);
        this.energyReduce = UnityEngine.Random.Range(0.2f, 0.4f);
        // The integer Range excludes its maximum, so this is 3, 4 or 5.
        this.maxDownTimes = UnityEngine.Random.Range(3, 6);
        this.selfTrRef = base.transform;
    }

    private void OnEnable()
    {
        this.startUpVelocity = this.upVelocity + UnityEngine.Random.Range(-10f, 10f);
        this.speedDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
        this.onGround = false;
        this.downTimes = 0;
        base.transform.position += Vector3.up * 3f;
        this.startTime = Time.time;
        // The drop sound is skipped while GameController reports the start animation.
        if (!GameController.GetInstance().inStartAnimation)
        {
            AudioController.GetInstance().Play(this.dropDownSound);
        }
        // The trigger stays off while the coin is flying; Update enables it after landing.
        base.collider.enabled = false;
    }

    private void Update()
    {
        if (!this.onGround)
        {
            this.startUpVelocity += this.acceleratedVelocity * Time.deltaTime;
            this.selfTrRef.position += this.speedDir * this.horizontalVelocity * Time.deltaTime + Vector3.up * this.startUpVelocity * Time.deltaTime;
            // Floor contact is measured against the plane height that GameController supplies; the
            // coin is snapped back onto it.
            if (this.selfTrRef.position.y < GameController.GetInstance().planeHeight)
            {
                this.selfTrRef.position = new Vector3(this.selfTrRef.position.x, GameController.GetInstance().planeHeight, this.selfTrRef.position.z);
                this.downTimes++;
                if (this.downTimes > this.maxDownTimes)
                {
                    this.onGround = true;
                }
                else
                {
                    // For example, landing at -40 with energyReduce 0.3 sends it back up at 12.
                    // After maxDownTimes bounces, the next contact settles it.
                    this.startUpVelocity = -this.startUpVelocity * this.energyReduce;
                }
            }
        }
        else if (Time.time - this.startTime > 1f && !base.collider.enabled)
        {
            // Opens at least one second after spawn; if bouncing took longer, it opens as soon as
            // the coin lands.
            base.collider.enabled = true;
        }
        else if (Time.time - this.startTime > DISAPPEAR_TIME)
        {
            // Reached only with the collider already on, because the branch above catches the
            // disabled case; removal comes 25 s after spawn.
            base.collider.enabled = false;
            this.entity.CallGameRemove(this.itemIndex);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GameController.GetInstance().AddScore(this.score, false);
            base.collider.enabled = false;
            AudioController.GetInstance().Play(this.dropUpSound);
            this.entity.CallGameRemove(this.itemIndex);
        }
    }

    public void SetValue(int moneyValue)
    {
        // For example, moneyValue 100 draws spread in 0–49, giving a score from 76 to 125; moneyValue
        // 0 gives a score of 1.
        int spread = UnityEngine.Random.Range(0, moneyValue / 2);
        this.score = moneyValue + spread - moneyValue / 4 + 1;
    }
}
