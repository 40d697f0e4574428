// Small working replacement for the camera follow script. Not the original's code: written from
// the game's calls. While enabled, the camera rig keeps the pose it had toward its target when it
// started following, moving there with SmoothDamp over smoothDampTime.
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
    public Transform target;
    public float smoothDampTime = 0.15f;

    Vector3 localOffset;
    Quaternion localRotation;
    Vector3 velocity;

    void Start()
    {
        localOffset = target.InverseTransformDirection(transform.position - target.position);
        localRotation = Quaternion.Inverse(target.rotation) * transform.rotation;
    }

    void LateUpdate()
    {
        transform.position = Vector3.SmoothDamp(transform.position, target.position + target.rotation * localOffset, ref velocity, smoothDampTime);
        transform.rotation = target.rotation * localRotation;
    }
}
