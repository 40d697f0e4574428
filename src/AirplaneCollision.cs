/*
 * Sends building collisions, and for the player also ring and vehicle collisions, to the root
 * Control together with the first contact point.
 */
using UnityEngine;

public class AirplaneCollision : MonoBehaviour {

	Control mControl;

	void Start () {
		mControl = transform.root.GetComponent<Control>();
	}

	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.tag == "Building" || mControl.IsPlayer && (collision.gameObject.tag == "Ring" || collision.gameObject.tag == "Vehicle"))
			mControl.OnHitBuilding (collision.contacts[0].point);
	}
}
