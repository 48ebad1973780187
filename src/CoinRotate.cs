/*
 * Spins a coin about its own up axis each frame and, when needRising is set, lifts it from local
 * height 1 toward 3.2 after every enable.
 */
using UnityEngine;

public class CoinRotate : MonoBehaviour
{
    public float rotateSpeed;

    public bool needRising;

    private Vector3 des = new Vector3(0f, 3.2f, 0f);

    private float beginTime;

    private void OnEnable()
    {
        this.beginTime = Time.time;
        base.transform.localPosition = Vector3.up;
    }

    private void Update()
    {
        if (base.transform.localPosition.y < 3f && this.needRising)
        {
            // The blend factor grows from 0 to 0.7 over the first second after enabling and then
            // stays at 0.7; the height check above stops the lift once y passes 3.
            base.transform.localPosition = Vector3.Slerp(base.transform.localPosition, this.des, Mathf.Clamp01(Time.time - this.beginTime) * 0.7f);
        }
        base.transform.RotateAround(base.transform.up, this.rotateSpeed * Time.deltaTime);
    }
}
