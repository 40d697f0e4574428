/*
 * Picks the first airplane, player or ring entering this trigger as the steering target and feeds
 * its position to Control each frame. A building ahead instead reports its position and clears the
 * focus.
 */
using UnityEngine;

public class TargetArea : MonoBehaviour {

	private Transform target;
	private int targetID;
	private Control mControl;
	private ShootArea mShootArea;

	private void Start(){
		mControl = this.transform.root.GetComponent<Control>();
		mShootArea = this.transform.root.GetComponentInChildren<ShootArea>();
	}

	private void OnTriggerEnter(Collider other) {
		if(target == null && GameManager.GameRunning){
			if(other.tag == "Airplane" || other.tag == "Player"){
				// Airplanes and the player are tracked by their root transform, rings by their own
				// transform.
				target = other.transform.root;
				mControl.targetFocused = true;
				targetID = other.GetInstanceID();
			}else if(other.tag == "Ring"){
				target = other.transform;
				mControl.targetFocused = true;
				targetID = other.GetInstanceID();
				// Ring focus is shared with the ShootArea on the same root.
				mShootArea.ringFocused = true;
			}else if(other.tag == "Building"){
				// Buildings are only handled while no target is held, because of the outer check.
				if(GameManager.GameRunning){
					mControl.BuildingAhead(other.transform.position);
					OnBuildingAhead();
				}
			}
		}
	}

	private void OnTriggerExit(Collider other) {
		// Instance ids let only the tracked collider's exit release the target.
		if(targetID == other.GetInstanceID()){
			target = null;
			mControl.OnLostTarget();
			mShootArea.ringFocused = false;
		}
	}

	private void Update() {
		if(target != null){
			// A target deactivated while tracked, such as a collected ring, is dropped without
			// calling OnLostTarget.
			if(!target.gameObject.activeInHierarchy){
				target = null;
			}else{
				mControl.FollowTarget(target.position);
			}
		}
	}

	internal void OnBuildingAhead() {
		target = null;
		mControl.targetFocused = false;
	}
}
