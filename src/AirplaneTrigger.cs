/*
 * Keeps Control's contact flags in step with trigger volumes. Entering a ground, roof or ramp
 * trigger sets its flag, exiting clears it, and ground-ramp colliders are stored. Leaving the
 * airspace trigger takes away control, marks the plane out of airspace, restarts its timer, and
 * for bots also warns their TargetArea.
 */
using UnityEngine;

public class AirplaneTrigger : MonoBehaviour {

	const float TIME_BETWEEN_TRIGGER = .5f;

	Control mControl;
	TargetArea mTargetArea;

	void Start () {
		mControl = GetComponent<Control>();
		// Only bots look up a TargetArea, and OnTriggerExit uses it only for bots.
		if (!mControl.IsPlayer)
			mTargetArea = GetComponentInChildren<TargetArea>();
	}

	void OnTriggerExit(Collider other) {
		if (other.tag == "Airspace") {
			mControl.currentControllable = false;
			mControl.currentOutOfAirspace = true; 
			mControl.airspaceTimer = 0f;
			if (!mControl.IsPlayer) {
				mTargetArea.OnBuildingAhead ();
			}
		} else 
		if (other.tag == "Ground") {
			mControl.currentHitGround = false;
		} else 
		if (other.tag == "Roof") {
			mControl.currentHitRoof = false;
		} else 	
		if (other.tag == "Ramp_Ground1") {
			mControl.currentHitRampGround1 = false;
		} else 
		if (other.tag == "Ramp_Ground2") {
			mControl.currentHitRampGround2 = false;
		} else
		if (other.tag == "Ramp_Roof") {
			mControl.currentHitRampRoof = false;
		}
	}

	void OnTriggerEnter(Collider other) {
		if (other.tag == "Ground") {
			mControl.currentHitGround = true;
		} else 
		if (other.tag == "Roof") {
			mControl.currentHitRoof = true;
		} else 	
		if (other.tag == "Ramp_Ground1") {
			mControl.currentHitRampGround1 = true;
			mControl.rampGroundCollider = other;
		} else 
		if (other.tag == "Ramp_Ground2") {
			mControl.currentHitRampGround2 = true;
			mControl.rampGroundCollider = other;
		} else
		if (other.tag == "Ramp_Roof") {
			mControl.currentHitRampRoof = true;
		}
	}
}
