/*
 * Moves the object forward every frame and, on each trigger on layer 14, takes the next MyWay
 * entry to choose a quarter turn, a half turn or none. Update blends rotation toward the target
 * set by OnTriggerEnter while still moving along the local forward axis.
 */
using UnityEngine;

public class Vehicle :MonoBehaviour
{
    const int DEFAULT_DRIVE_SPEED = 6;
    const float LERP_SPEED = 0.4f;

    public enum Directions { LEFT, RIGHT, TURN, STRAIGHT }
    public Directions[] MyWay;
    /// <summary>
    /// Position of the next direction in MyWay; it wraps to 0 once past the end, so the route
    /// repeats.
    /// </summary>
    int index;

    Vector3 fromRotation, toRotation;
    bool lerpActive;
    float lerpTimer;

    Transform mTransform;
    void Start()
    {
        mTransform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        mTransform.Translate(Vector3.forward * DEFAULT_DRIVE_SPEED * Time.deltaTime);

        if (lerpActive)
        {
            mTransform.rotation = Quaternion.Lerp(Quaternion.Euler(fromRotation), Quaternion.Euler(toRotation),
                lerpTimer += Time.deltaTime * LERP_SPEED);
            if (lerpTimer >= 1) { lerpActive = false; }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != 14) { return; }

        if (index >= MyWay.Length)
        {
            index = 0;
        }

        switch (MyWay[index++])
        {
            case Directions.LEFT:
                fromRotation = mTransform.rotation.eulerAngles;
                toRotation = fromRotation;
                toRotation.y -= 90;
                lerpActive = true;
                lerpTimer = 0;
                break;
            case Directions.RIGHT:
                fromRotation = mTransform.rotation.eulerAngles;
                toRotation = fromRotation;
                toRotation.y += 90;
                lerpActive = true;
                lerpTimer = 0;
                break;
            case Directions.TURN:
                // Unlike left and right, the half turn is applied at once with no lerp.
                mTransform.Rotate(Vector3.down * 180);
                break;
            case Directions.STRAIGHT:
                break;
        }
    }
}
