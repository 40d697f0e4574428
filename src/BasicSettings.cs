/*
 * Caps the frame rate at 60 when the scene starts.
 */
using UnityEngine;

public class BasicSettings : MonoBehaviour {
	void Start () {
		Application.targetFrameRate = 60;
	}
}
