/*
 * Shakes the object it sits on by nudging its position every 0.06 seconds. Shake starts the
 * repeating CameraShake after the given delay and sets a total time, which Update counts against
 * before it calls StopShaking. Each tick moves the object sideways by the shake amount,
 * alternating left and right.
 */
using UnityEngine;

public class CameraShakeSimple : MonoBehaviour
{
    private Transform target;
    private float shakeAmount;
    private float shakeDuration;
    private bool left;
    private bool up;
    private int counter;

    private void Start()
    {
        target = transform;
    }

    internal void Shake(float shakeAmount, float shakeDuration, float delay)
    {
        left = Random.value < 0.5f ? true : false;
        up = Random.value < 0.5f ? true : false;
        this.shakeAmount = shakeAmount;
        InvokeRepeating("CameraShake", delay, 0.06f);
        // The duration counts from this call, so it includes the delay: Shake(0.2, 0.5, 0.1)
        // starts ticking at 0.1 s and stops once the timer passes 0.6 s.
        shakeDuration += delay;
        this.shakeDuration = shakeDuration;
        isActive = true;
        timer = 0;
    }

    private float timer;
    private bool isActive = false;
    void Update()
    {
        if (isActive)
        {
            timer += Time.deltaTime;
            if (timer > shakeDuration)
            {
                StopShaking();
                isActive = false;
            }
        }
    }
    internal void StopShaking()
    {
        CancelInvoke("CameraShake");
    }

    private void CameraShake()
    {
        if (shakeAmount > 0)
        {
            float x;
            if (left)
            {
                // x changes sign on every tick, so each pair of ticks brings x back to where it
                // started.
                x = -shakeAmount;
                left = false;
            }
            else
            {
                x = shakeAmount;
                left = true;
            }

            float y = 0;
            if (up)
            {
                // Every three ticks make one pause, one downward and one upward step, so the y
                // offsets cancel out over each cycle of three ticks.
                if (counter < 1)
                {
                    ++counter;
                }
                else
                {

                    counter = 0;
                    y = -shakeAmount;
                    up = false;
                }
            }
            else
            {
                y = shakeAmount;
                up = true;
            }
            Vector3 pos = target.transform.position;
            pos.y += y;
            pos.x += x;
            target.transform.position = pos;
        }
    }
}
