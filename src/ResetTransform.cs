/*
 * Awake caches the RectTransform and logs its starting local angles; each OnEnable applies one
 * fixed local rotation.
 */
using UnityEngine;

public class ResetTransform : MonoBehaviour 
{
    private RectTransform mTransform;
    private Vector3 startRotation;

    private void Awake()
    {
        mTransform = GetComponent<RectTransform>();
        startRotation = mTransform.localEulerAngles;
        Debug.Log(startRotation);
    }

    private void OnEnable () 
	{
        mTransform.localRotation = Quaternion.Euler(new Vector3(-32.677f, 417.793f, 16.967f));
    }
}
