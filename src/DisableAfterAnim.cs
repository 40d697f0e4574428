/*
 * Deactivates its object, presumably when an animation event calls it.
 */
using UnityEngine;

public class DisableAfterAnim : MonoBehaviour {

	public void OnAnimFinished(){
		gameObject.SetActive(false);
	}
}
