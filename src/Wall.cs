/*
 * Fades a red wall in when the player comes within 25 units of its line on x or z, then pulses its
 * alpha. Distance is checked once per second, while the fade runs every frame.
 */
using UnityEngine;

public class Wall : MonoBehaviour {
	
	private const int CHECK_INTERVALL = 1;
	private const float MAX_ALPHA_RED = 0.5f;
	private const float MIN_ALPHA_RED = 0.22f;
	private const int WALL_VISIBLE_DISTANCE = 25;
	public Transform PlayerTransform;
	private MeshRenderer renderer;
	public bool DistanceX = true;
	public float DistancePosition;
	private float currentAlpha;
	private float timer;
	private float lerpTimer;
	private bool visible;
	private bool currentUp = true;
	private bool firstUp = true;

	private void Start(){
		renderer = this.GetComponent<MeshRenderer>();
		// Reading material gives this renderer its own material instance, so the sharedMaterial
		// writes below only change this wall.
		Color c = renderer.material.color;
		c.a = 0;
		renderer.material.color = c;
	}

	void Update(){
		timer += Time.deltaTime;
		if(timer >= CHECK_INTERVALL){
			// Only one axis is measured: x when DistanceX is set, otherwise z.
			float distance = Mathf.Abs(DistanceX ? DistancePosition - PlayerTransform.position.x : DistancePosition - PlayerTransform.position.z);
			if(!visible && distance <= WALL_VISIBLE_DISTANCE){
				visible = true;
				lerpTimer = 0;
				currentUp = true;
				firstUp = true;
			}else if(distance > WALL_VISIBLE_DISTANCE){
				visible = false;
				// Out of range, the alpha is cleared at once rather than faded.
				if(currentAlpha > 0){
					Color c = renderer.sharedMaterial.color;
					c.a = 0;
					currentAlpha = 0;
					renderer.sharedMaterial.color = c;
				}
			}
			timer = 0;
		}
		if(visible){
			Color c = renderer.sharedMaterial.color;
			if(currentUp){
				// The first leg fades from 0 to 0.5, and later legs swing between 0.22 and 0.5,
				// each leg lasting about 1 / 1.75 ≈ 0.57 s.
				c.a = Mathf.Lerp(firstUp ? 0 : MIN_ALPHA_RED, MAX_ALPHA_RED, lerpTimer += Time.deltaTime * 1.75f);
			}else{
				c.a = Mathf.Lerp(MAX_ALPHA_RED, MIN_ALPHA_RED, lerpTimer += Time.deltaTime * 1.75f);
			}
			if(lerpTimer >= 1){
				currentUp = !currentUp;
				if(firstUp){
					firstUp = false;
				}
				lerpTimer = 0;
			}
			currentAlpha = c.a;
			renderer.sharedMaterial.color = c;
		}
	}
}
