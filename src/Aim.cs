/*
 * Gives the plane an aim assist and auto-fire that locks onto a nearby bot. Every 0.1 s it tests
 * the screen distance from the crosshair to each visible bot, and it keeps the previous target
 * first. While a target is held, a rocket charge and a bullet timer fill; when the charge is full
 * a rocket fires, otherwise bullets fire, and the crosshair eases toward the target ring. Without
 * a target, the charge drains at a third of the fill rate. When no bot is visible, an arrow with a
 * pulsing colour points to the closest enemy.
 */
using UnityEngine;
using UnityEngine.UI;

public class Aim : MonoBehaviour {
	const float CHECK_TARGET_INTERVALL = 0.1f;
	float AIM_SCREEN_DISTANCE;
	float ROCKET_TIME_FULL = 1.3f;
	float BULLET_TIME_FULL = 0.325f;

	public Camera MainCamera;
	public GameManager TheGameManager;
	public RectTransform CrosshairTransform;
	public RectTransform TargetRingTransform;
	public Image CrosshairImage;
	public Image TargetRingImage;
	public BulletPool TheRocketPool;
	public BulletPool TheBulletPool;
	public Transform mBulletSpawn;

	public Material ArrowMaterial;
	public Color FromArrowColor;
	public Color ToArrowColor;
	float arrowLerpTimer;
	bool arrowFromToColorSwitch = true;
	public Transform nearestPlaneArrow;
	internal Transform nearestPlane;
	internal bool targetAssistanceActive;

	/// <summary>
	/// Holds 19 bots, filled in Start from AirplanesComponents indices 1 to 19, so index 0 is never
	/// used as a target.
	/// </summary>
	[HideInInspector] public MeshRenderer[] BotsRenderers = new MeshRenderer[19];
	[HideInInspector] public Rigidbody[] BotsBodys = new Rigidbody[19];

	Vector3 crosshairStartPosition;
	RaycastHit lastHit;
	Rigidbody lastTarget;
	MeshRenderer lastTargetRenderer;
	Airplane mAirplane;
	AudioSource mAudiosource;
	Transform mTransform;
	internal Control mControl;
	Vector2 smoothDampVelocity = Vector2.zero;
	/// <summary>
	/// Starts at 1, above BULLET_TIME_FULL, so a bullet fires on the first frame of the first lock.
	/// </summary>
	float bulletTimer = 1f;

	void Start() {
		mTransform = transform;
		mAirplane = GetComponent<Airplane>();
		mControl = GetComponent<Control>();
		// Uses the second AudioSource on this object, so the object needs at least two.
		mAudiosource = GetComponents<AudioSource>()[1];
		for (int i = 0; i < BotsRenderers.Length; i++) {
			BotsRenderers[i] = TheGameManager.AirplanesComponents[i + 1].VisiblePartRenderer;
			BotsBodys[i] = TheGameManager.AirplanesComponents[i + 1].GetComponent<Rigidbody>();
		}
		// Scales the aim radius with screen height: 110 px at a height of 1334, 55 px at 667.
		AIM_SCREEN_DISTANCE = 110f * (Screen.height / 1334f);
		crosshairStartPosition = CrosshairTransform.position;

		// The WOOD class and the first match get a 1 s rocket charge. Otherwise each
		// RocketFrequencyLvl above 1 takes 0.01 s off 1.3 s, so level 11 gives 1.2 s.
		if (TheGameManager.TheLeagueBar.currentClassName == "WOOD" || TheGameManager.matchCounter == 0)
			ROCKET_TIME_FULL = 1f; else
			ROCKET_TIME_FULL -= (PlayerPrefs.GetInt("RocketFrequencyLvl", 1) * 0.01f) - 0.01f;
	}
	
	float performanceTimer;
	bool hit, currentRed;

	float rocketTimer;
	bool targetRingVisible;
	void Update() {
		performanceTimer += Time.deltaTime;
		targetAssistanceActive = false;
		if (performanceTimer > CHECK_TARGET_INTERVALL) {
			bool hitted = false;
			// Keeps the current target while it is still rendered, the plane is controlled, and it
			// lies within AIM_SCREEN_DISTANCE/2.1 of the crosshair (about 52 px at a height of
			// 1334). Bots are rescanned only when this fails.
			if (lastTarget != null && lastTargetRenderer.isVisible && mControl.currentControlled && Vector2.Distance(MainCamera.WorldToScreenPoint(lastTarget.position), CrosshairTransform.position) < AIM_SCREEN_DISTANCE / 2.1f) {
				hit = true;
				hitted = true;
			}

			if (!hitted && mControl.currentControlled) {
				for (int i = 0; i < BotsRenderers.Length; i++) {
					if (BotsRenderers[i].isVisible && Vector2.Distance(MainCamera.WorldToScreenPoint(BotsBodys[i].position), CrosshairTransform.position) < AIM_SCREEN_DISTANCE / 2.1f) {
						lastTarget = BotsBodys[i];
						lastTargetRenderer = BotsRenderers[i];
						hit = true;
						hitted = true;
						break;
					}
				}
			}

			if (!hitted) {
				hit = false;
			}

			// The colour changes only on a switch between hit and no hit, and the enemy arrow is
			// hidden as soon as a lock starts.
			if (hit && !currentRed) {
				CrosshairImage.color = Color.red;
				currentRed = true;
				nearestPlaneArrow.gameObject.SetActive(false);
			} else
			if (!hit && currentRed) {
				CrosshairImage.color = Color.white;
				currentRed = false;
			}

			performanceTimer = 0;
		}

		if (hit) {
			rocketTimer += Time.deltaTime;
			bulletTimer += Time.deltaTime;
			SimpleHealthBar.UpdateBar("Crosshair_Left", rocketTimer, ROCKET_TIME_FULL);
			SimpleHealthBar.UpdateBar("Crosshair_Right", rocketTimer, ROCKET_TIME_FULL);

			if (!targetRingVisible) {
				TargetRingImage.enabled = true;
				targetRingVisible = true;
				mAudiosource.Play();
			}

			TargetRingTransform.position = MainCamera.WorldToScreenPoint(lastTarget.position);
			float dist = Vector2.Distance(crosshairStartPosition, TargetRingTransform.position);
			// Distance is measured from the crosshair's start point, not from where it is now.
			// Within AIM_SCREEN_DISTANCE/0.85 the crosshair smooth-damps onto the ring with a
			// 0.075 s smoothing time.
			if (dist < AIM_SCREEN_DISTANCE / 0.85f) {
				targetAssistanceActive = true;
				CrosshairTransform.position = Vector2.SmoothDamp(CrosshairTransform.position, TargetRingTransform.position, ref smoothDampVelocity, .075f); 
			} else 
			if (dist < AIM_SCREEN_DISTANCE) {
				targetAssistanceActive = true;
				CrosshairTransform.position = Vector2.SmoothDamp(CrosshairTransform.position, Vector2.Lerp(crosshairStartPosition, TargetRingTransform.position, AIM_SCREEN_DISTANCE / dist), ref smoothDampVelocity, .075f); 
			}

			// A rocket takes priority, so a bullet due on the same frame waits until a later
			// frame.
			if (rocketTimer >= ROCKET_TIME_FULL) {
				TheRocketPool.GetNext().OnShoot(mBulletSpawn, lastTarget, Vector3.Distance(transform.position, lastTarget.position), mAirplane.airplaneName, false, false);
				rocketTimer = 0;
			} else 
			if (bulletTimer >= BULLET_TIME_FULL) {
				TheBulletPool.GetNext().OnShoot(mBulletSpawn, lastTarget, Vector3.Distance(transform.position, lastTarget.position), mAirplane.airplaneName, false, false);
				bulletTimer = 0;
			}

			// Clears the arrow target, so the closest-enemy search runs again when the lock is
			// lost.
			nearestPlane = null;
		} else {
			if (rocketTimer > 0) {
				// Drains three times slower than it fills, so a full 1.3 s charge takes 3.9 s to
				// empty.
				rocketTimer -= Time.deltaTime / 3f;
				SimpleHealthBar.UpdateBar("Crosshair_Left", rocketTimer, ROCKET_TIME_FULL);
				SimpleHealthBar.UpdateBar("Crosshair_Right", rocketTimer, ROCKET_TIME_FULL);
			}
			if (targetRingVisible) {
				TargetRingImage.enabled = false;
				targetRingVisible = false;
			}

			// The arrow appears only when no bot is on screen and more than 5.5 s of game timer
			// has passed. The next branch hides it again when either condition stops holding.
			if (nearestPlane == null && !TheGameManager.IsAnyBotVisible() && TheGameManager.timer > 5.5f) {
				nearestPlane = TheGameManager.GetClosestEnemy();
				nearestPlaneArrow.gameObject.SetActive(true);
			} else
			if (nearestPlane != null && (TheGameManager.IsAnyBotVisible() || TheGameManager.timer < 5.5f)) {
				nearestPlane = null;
				nearestPlaneArrow.gameObject.SetActive(false);
			} else
			if (nearestPlane != null) {
				// Each colour sweep takes 0.5 s, then it reverses, which makes the colour pulse
				// back and forth.
				arrowLerpTimer += Time.deltaTime * 2f;
				if (arrowFromToColorSwitch) {
					ArrowMaterial.color = Color.Lerp (FromArrowColor, ToArrowColor, arrowLerpTimer);
					if (arrowLerpTimer > 1f) {
						arrowFromToColorSwitch = false;
						arrowLerpTimer = 0;
					}
				} else {
					ArrowMaterial.color = Color.Lerp (ToArrowColor, FromArrowColor, arrowLerpTimer);
					if (arrowLerpTimer > 1f) {
						arrowFromToColorSwitch = true;
						arrowLerpTimer = 0;
					}
				}

				Vector3 rotation = Quaternion.LookRotation(nearestPlane.position - mTransform.position).eulerAngles;
				// Adds a 90° pitch to the look rotation before applying it to the arrow.
				rotation.x += 90;
				nearestPlaneArrow.rotation = Quaternion.Euler(rotation);
			}
		}
	}
}
