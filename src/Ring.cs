/*
 * Marks a ring as collected when the same airplane that entered it leaves it. The ring then stops
 * its particles, shows confetti, tells that airplane's Control and, for the player, scores the
 * ring and plays a sound. It deactivates two seconds later.
 */
using UnityEngine;

public class Ring : MonoBehaviour {

	public GameManager TheGameManager;
	public bool OnCar;

	private MeshRenderer mMeshRenderer;
	private MeshCollider mMeshCollider;
	private BoxCollider mBoxCollider;
	private ParticleSystem[] mParticleSystems;
	private GameObject mConfettiSystem;
	private AudioSource mAudioSource;
	private string airplaneName;
	private Vector3 inPosition;
	private Vector3 outPosition;
	
	private void Start(){
		mBoxCollider = this.GetComponent<BoxCollider>();
		mParticleSystems = this.transform.GetComponentsInChildren<ParticleSystem>();
		mAudioSource = this.GetComponent<AudioSource>();
		// The second child is used as the confetti object, so the child order matters.
		mConfettiSystem = this.transform.GetChild(1).gameObject;
		if(!OnCar){
			// Rings not mounted on a car have a 75% chance of being moved 10 units back along
			// their local z.
			if (Random.value > 0.25f){
				this.transform.Translate(new Vector3(0, 0, -10));
			}
		}
	}

	private void OnTriggerEnter(Collider other) {
		// Trigger colliders are skipped, so only solid airplane colliders count.
		if(!other.isTrigger){
			// Only the first airplane to enter is recorded; exits by other airplanes are ignored.
			if(airplaneName == null){
				airplaneName = other.transform.root.name;
				inPosition = this.transform.InverseTransformPoint(other.attachedRigidbody.position);
			}
		}
	}

	private void OnTriggerExit(Collider other) {
		if(!other.isTrigger){
			if(other.transform.root.name == airplaneName){
				outPosition = this.transform.InverseTransformPoint(other.attachedRigidbody.position);
				// Disabling the box collider keeps the ring from being collected again during its
				// two-second fade-out.
				mBoxCollider.enabled = false;
				foreach (ParticleSystem mParticleSystem in mParticleSystems){
					mParticleSystem.enableEmission = false;
				}
				mConfettiSystem.SetActive(true);
				Control mControl = other.GetComponentInParent<Control>();
				mControl.OnRingCollected();
				if(mControl.IsPlayer){
					TheGameManager.OnRingScored();
					mAudioSource.enabled = true;
					mAudioSource.Play();
				}
				Invoke("DisableMe", 2.0f);
			}
		}
	}

	private void DisableMe() {
		gameObject.SetActive(false);
	}
}
