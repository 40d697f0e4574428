/*
 * Spins a shop item around its y axis every frame, at a speed chosen by its flags.
 */
using UnityEngine;

public class ShopRotation : MonoBehaviour {

	private const int SPEED = 75;
	private const int NOISE_SPEED = -5;
	public bool IsNoiseSystem;
	public bool IsRocket;
	public bool IsRocketX;
	private Transform mTransform;
	private Animator mAnimator;

	private void Awake() {
		mTransform = this.transform;
		mAnimator = this.GetComponent<Animator>();
	}

	private void Update(){
		// Degrees per second: noise -5, rocket -225, rocket X 112.5, otherwise 75; the flags are
		// checked in that order.
		mTransform.Rotate(Vector3.up * Time.deltaTime * (IsNoiseSystem ? NOISE_SPEED : (IsRocket) ? SPEED * -3f : (IsRocketX) ? SPEED * 1.5f : SPEED));
	}

	internal void Reset() {
		mAnimator.SetTrigger("Plop");
	}
}
