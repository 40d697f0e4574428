/*
 * Drives one pooled projectile, either a plain bullet or a rocket (IsRocket), from a shooter's
 * spawn point to a target Rigidbody. OnShoot stores the target and resets per-shot state, and for
 * rockets it also picks a model, a particle effect and a spin. Update then moves the shot each
 * frame and reveals it one frame later, once it has been aimed. A flight ends in OnExplode for
 * rockets, or by deactivation for bullets, after arrival, a trigger contact, a building hit or
 * OnDodge. Rockets schedule DisableInvoke two seconds after exploding, so sound and particles can
 * finish before the object is parked and switched off for reuse.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;

public class Bullet : MonoBehaviour
{
	/// <summary>
	/// Position every rocket is moved to in DisableInvoke before it is deactivated.
	/// </summary>
	private static Vector3 DefaultPosition = new Vector3(0, 100, 0);

	public GameManager TheGameManager;
	private Transform mTransform;
	private Transform mMeshTransform;
	private MeshFilter mMeshFilter;
	private MeshRenderer mMeshRenderer;

	private GameObject mSmokeSystem;
	private GameObject mStarSystem;
	private GameObject mFootballSystem;
	private GameObject mDodgeballSystem;
	private GameObject mHeartsSystem;
	private GameObject mHamburgerSystem;
	private GameObject mOctopusSystem;
	private GameObject mRocketXSystem;
	private TrailRenderer mTrailRenderer;
	private ParticleSystem mExplosion;
	private SphereCollider mSphereCollider;
	
	private AudioSource[] mAudioSource;
	public AudioClip LaunchSound;
	public AudioClip[] ExplosionSounds;

	/// <summary>
	/// Set in the Inspector. Only rockets look up the child effects, trail, explosion, mesh child
	/// and audio sources in Start, so those fields stay null on plain bullets.
	/// </summary>
	public bool IsRocket;
	/// <summary>
	/// useSmoke and defaultRocket describe model 0, the state OnShoot restores before it applies a
	/// chosen model.
	/// </summary>
	private bool useSmoke = true;
	private bool defaultRocket = true;
	private int rotationSpeed = 200;
	private const int SPEED = 65;
	public GameObject mBigExplosionSystems;
	/// <summary>
	/// Flight progress from 0 at the spawn to 1 at the destination; Update treats reaching 1 as
	/// arrival.
	/// </summary>
	public float lerpTimer;
	public bool hasDestination;
	/// <summary>
	/// Divisor of the lerp step, so it should be positive; at 0 the step becomes infinite and the
	/// shot lands in its first frame.
	/// </summary>
	private float distance;
	private void Start()
	{
		mTransform = transform;
		mMeshFilter = GetComponentInChildren<MeshFilter>();
		mMeshRenderer = GetComponentInChildren<MeshRenderer>();

		if (IsRocket)
		{
			mSmokeSystem = mTransform.Find("Steam").gameObject;
			mStarSystem = mTransform.Find("Stars").gameObject;
			mFootballSystem = mTransform.Find("Footballs").gameObject;
			mDodgeballSystem = mTransform.Find("Dodgeballs").gameObject;
			mHeartsSystem = mTransform.Find("Hearts").gameObject;
			mHamburgerSystem = mTransform.Find("Hamburgers").gameObject;
			mOctopusSystem = mTransform.Find("Octopusses").gameObject;
			mRocketXSystem = mTransform.Find("RocketXs").gameObject;
			mTrailRenderer = mTransform.Find("Trail").GetComponent<TrailRenderer>();
			mExplosion = mTransform.Find("Explosion").GetComponent<ParticleSystem>();
			mMeshTransform = mTransform.GetChild(0);
			// Index 0 carries the launch sound and index 1 plays explosions in OnExplode, so a
			// rocket needs at least two AudioSources.
			mAudioSource = GetComponents<AudioSource>();
			mAudioSource[0].clip = LaunchSound;
		}
		mSphereCollider = GetComponent<SphereCollider>();
        // Once caching is done the object hides itself; it is reused by being switched on again
        // and given a shot through OnShoot.
        gameObject.SetActive(false);
    }

	private float rotationTimer;
	/// <summary>
	/// Seconds between two re-aims of a flying rocket.
	/// </summary>
	private const float ROTATION_UPDATE_INTERVALL = 0.15f;
	private void Update()
	{
		if (hasDestination)
		{
			Vector3 vecDiff = (destination.position - mTransform.position);
			// A zero difference means the shot sits on the destination, and LookRotation would
			// have no direction, so aiming and movement are skipped that frame.
			if (vecDiff != Vector3.zero)
			{
				SetRotation(vecDiff);

				if (dodged)
				{
					// Once dodged, the rocket stops lerping and flies straight along its own axis.
					// Default-oriented meshes point along local up, the others along forward. It
					// moves 0.65 a frame at the game's 60 frames a second.
					Vector3 dir = defaultRocket ? Vector3.up : Vector3.forward;
					mTransform.Translate(dir * 0.65f * 60 * Time.deltaTime);
				}
				else
				{
					// lerpTimer grows by step / distance, so flight time tracks distance rather
					// than being fixed. Example: distance 130 at speed 65 advances by 0.5 per
					// second, whatever the frame rate; bullets move 1.25 times faster.
					mTransform.position = Vector3.Lerp(attackerSpawn.position, destination.position, lerpTimer += Time.deltaTime * (IsRocket ? SPEED : (SPEED * 1.25f)) / distance);
				}


				// rotationPrepared turns true only at the end of the first Update after OnShoot.
				// On the next frame SetRotation aims the shot first, so the mesh appears already
				// facing its target.
				if (!mMeshRenderer.enabled && rotationPrepared)
				{
					mMeshRenderer.enabled = true;

					// The first matching flag wins. OnShoot sets useSmoke or one model flag;
					// usePanda shares the football effect. The collider is enabled only here, so a
					// rocket cannot hit anything while it is still hidden.
					if (IsRocket)
					{
						mTrailRenderer.Clear();
						mTrailRenderer.emitting = true;
						if (useSmoke)
						{
							mSmokeSystem.SetActive(true);
							mTrailRenderer.startColor = Color.red;
							mTrailRenderer.endColor = Color.red;
						}
						else if (useStars)
						{
							mStarSystem.SetActive(true);
							mTrailRenderer.startColor = Color.yellow;
							mTrailRenderer.endColor = Color.yellow;
						}
						else if (useFootballs || usePanda)
						{
							mFootballSystem.SetActive(true);
							mTrailRenderer.startColor = Color.black;
							mTrailRenderer.endColor = Color.white;
						}
						else if (useDodgeballs)
						{
							mDodgeballSystem.SetActive(true);
							mTrailRenderer.startColor = Color.magenta;
							mTrailRenderer.endColor = Color.magenta;
						}
						else if (useHearts)
						{
							mHeartsSystem.SetActive(true);
							mTrailRenderer.startColor = Color.red;
							mTrailRenderer.endColor = Color.red;
						}
						else if (useHamburger)
						{
							mHamburgerSystem.SetActive(true);
							mTrailRenderer.startColor = Color.red;
							mTrailRenderer.endColor = Color.white;
						}
						else if (useOctopus)
						{
							mOctopusSystem.SetActive(true);
							mTrailRenderer.startColor = Color.cyan;
							mTrailRenderer.endColor = Color.white;
						}
						else if (useRocketX)
						{
							mRocketXSystem.SetActive(true);
							mTrailRenderer.startColor = Color.red;
							mTrailRenderer.endColor = Color.red;
						}
						mSphereCollider.enabled = true;
					}
				}
			}

			// After arriving, the shot waits another 0.05 s, counted in destinationReachedTimer,
			// before it finishes.
			if (lerpTimer >= 1)
			{
				if (destinationReachedTimer >= 0.05f)
				{
					if (IsRocket)
					{
						// OnExplode clears hasDestination, so this branch runs only once per shot.
						OnExplode();
					}
					else
					{
						mMeshRenderer.enabled = false;
						gameObject.SetActive(false);
					}
				}
				else
				{
					destinationReachedTimer += Time.deltaTime;
				}
			}
		}

		// This runs after the movement block, so the first frame after OnShoot already moves the
		// shot but keeps it hidden.
		if (hasDestination && !rotationPrepared)
		{
			rotationPrepared = true;
			rotationTimer = 1; // Sets the timer sufficiently high, so that it will be set in the first frame afterwards already...
		}
	}

	private bool useStars = false;
	private bool useFootballs = false;
	private bool useDodgeballs = false;
	private bool useHearts = false;
	private bool useHamburger = false;
	private bool usePanda = false;
	private bool useOctopus = false;
	private bool useRocketX = false;
	private bool autoRocket = false;
	private bool useRotation = false;
	private bool leftRotation = false;
	private bool dodged = false;
	private bool rotationPrepared = false;
	private float destinationReachedTimer;
	/// <summary>
	/// Advances rotationTimer on every call, but only a rocket that has not been dodged is re-aimed
	/// or spun; plain bullets keep their orientation.
	/// </summary>
	void SetRotation(Vector3 direction)
	{
		rotationTimer += Time.deltaTime;
		if (IsRocket && !dodged)
		{
			// Rotating the Bullet towards its destination is costly, so the rotation
			// is only updated in a certain intervall instead of every frame.
			if (rotationTimer >= ROTATION_UPDATE_INTERVALL)
			{
				Vector3 rot = Quaternion.LookRotation(direction).eulerAngles;
				if (defaultRocket)
				{
					// Tilts the forward-facing LookRotation result by 90 degrees around x, so a
					// default mesh's up axis points at the target.
					rot.x += 90;
				}
				mTransform.rotation = Quaternion.Euler(rot);
				rotationTimer = 0;
			}
			if (useRotation)
			{
				if (useRocketX)
				{
					// RocketX spins about the mesh's up axis at a fixed 300 degrees a second. The
					// others spin about forward at rotationSpeed, which is 250 by default and 350
					// for footballs and dodgeballs.
					mMeshTransform.Rotate((leftRotation ? Vector3.up : Vector3.down) * 300 * Time.deltaTime);
				}
				else
				{
					mMeshTransform.Rotate((leftRotation ? Vector3.forward : Vector3.back) * rotationSpeed * Time.deltaTime);
				}
			}
		}
	}

	private Transform attackerSpawn;
	private string attackerName;
	private bool playerIsAttacker;
	private bool destinationIsPlayer;
	private Rigidbody destination;
	/// <summary>
	/// Resets every per-shot field so nothing carries over from the object's last use. It must run
	/// after Start has cached the child objects, because the rocket path switches them off.
	/// </summary>
	internal void OnShoot(Transform attackerSpawn, Rigidbody destination, float distance, string attackerName, bool destinationIsPlayer, bool autoRocket)
	{
		this.attackerSpawn = attackerSpawn;
		this.destination = destination;
		this.distance = distance;
		this.attackerName = attackerName;
		this.destinationIsPlayer = destinationIsPlayer;
		this.autoRocket = autoRocket;
		dodged = false;
		rotationPrepared = false;
		rotationTimer = 0;

		// The attacker counts as the player only when its name equals the game manager's player
		// name. That choice drives the haptics, the model selection and the audio blend.
		if (attackerName == TheGameManager.playerName)
		{
			playerIsAttacker = true;
		}
		else
		{
			playerIsAttacker = false;
		}

		if (IsRocket)
		{
			// Restores the model 0 defaults and hides every effect system before a model is
			// applied.
			useSmoke = true;
			useStars = false;
			useFootballs = false;
			useDodgeballs = false;
			useHearts = false;
			useHamburger = false;
			usePanda = false;
			useOctopus = false;
			useRocketX = false;
			defaultRocket = true;
			useRotation = true;
			rotationSpeed = 250;
			mSmokeSystem.SetActive(false);
			mStarSystem.SetActive(false);
			mFootballSystem.SetActive(false);
			mDodgeballSystem.SetActive(false);
			mHeartsSystem.SetActive(false);
			mHamburgerSystem.SetActive(false);
			mOctopusSystem.SetActive(false);
			mRocketXSystem.SetActive(false);

			if (playerIsAttacker)
			{
				mMeshFilter.sharedMesh = TheGameManager.RocketMeshes[TheGameManager.RocketModel];
				mMeshRenderer.sharedMaterial = TheGameManager.RocketMaterials[TheGameManager.RocketModel];
				// Model 0 keeps the smoke and default orientation and does not spin. Model 4 shows
				// hearts without spinning. The others turn off smoke and spin in a random
				// direction, unless they set useRotation back to false.
				if (TheGameManager.RocketModel != 0)
				{
					useSmoke = false;
					defaultRocket = false;
					if (TheGameManager.RocketModel != 4)
					{
						leftRotation = Random.value < 0.5f;
						if (TheGameManager.RocketModel == 1)
						{
							useStars = true;
						}
						else if (TheGameManager.RocketModel == 2)
						{
							useFootballs = true;
							rotationSpeed = 350;
						}
						else if (TheGameManager.RocketModel == 3)
						{
							useDodgeballs = true;
							rotationSpeed = 350;
						}
						else if (TheGameManager.RocketModel == 5)
						{
							useHamburger = true;
							useRotation = false;
							mMeshTransform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
						}
						else if (TheGameManager.RocketModel == 6)
						{
							usePanda = true;
							useRotation = false;
							mMeshTransform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
						}
						else if (TheGameManager.RocketModel == 7)
						{
							useOctopus = true;
							useRotation = false;
							mMeshTransform.localScale = new Vector3(1.23f, 1.23f, 1.23f);
						}
						else if (TheGameManager.RocketModel == 8)
						{
							useRocketX = true;
							defaultRocket = true;
							mMeshTransform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
						}
					}
					else if (TheGameManager.RocketModel == 4)
					{
						useHearts = true;
						useRotation = false;
					}
				}
				else
				{
					useRotation = false;
				}
				GameManager.DoHaptic(HapticTypes.MediumImpact);
            }
            else
			{
				float modelChance = Random.value;
				// Weighted pick: below 0.6 gives model 0 (60%), then 6% each for models 1 to 4, 5%
				// each for models 5 and 6, 4% for model 7 and 2% for model 8. Example: 0.75 is not
				// below 0.72 but is below 0.78, so it gives model 3.
				int rocketModel = modelChance < 0.6f ? 0 : (modelChance < 0.66f ? 1 : (modelChance < 0.72f ? 2 : (modelChance < 0.78f ? 3 : (modelChance < 0.84f ? 4 : (modelChance < 0.89f ? 5 : (modelChance < 0.94f ? 6 : (modelChance < 0.98f ? 7 : 8)))))));
				// This can pick index 8, so RocketMeshes and RocketMaterials both need at least
				// nine entries that line up by model.
				mMeshFilter.sharedMesh = TheGameManager.RocketMeshes[rocketModel];
				mMeshRenderer.sharedMaterial = TheGameManager.RocketMaterials[rocketModel];
                if (rocketModel != 0)
				{
					useSmoke = false;
					defaultRocket = false;
					if (rocketModel != 4)
					{
						useRotation = true;
						leftRotation = Random.value > 0.5f;
						if (rocketModel == 1)
						{
							useStars = true;
						}
						else if (rocketModel == 2)
						{
							useFootballs = true;
							rotationSpeed = 350;
						}
						else if (rocketModel == 3)
						{
							useDodgeballs = true;
							rotationSpeed = 350;
						}
						else if (rocketModel == 5)
						{
							useHamburger = true;
							useRotation = false;
						}
						else if (rocketModel == 6)
						{
							usePanda = true;
							useRotation = false;
						}
						else if (rocketModel == 7)
						{
							useOctopus = true;
							useRotation = false;
							mMeshTransform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
						}
						else if (rocketModel == 8)
						{
							useRocketX = true;
							defaultRocket = true;
							mMeshTransform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
						}
					}
					else if(rocketModel == 4)
					{
						useHearts = true;
						useRotation = false;
					}
				}
				else
				{
					useRotation = false;
				}
			}
			Vector3 vecDiff = (destination.position - mTransform.position);
			SetRotation(vecDiff);
			// The large explosion effects are hidden at every launch; only a shot-down hit or
			// NeedBigExplosion turns them on.
			mBigExplosionSystems.SetActive(false);
		}
		else
		{
			if(playerIsAttacker)
				GameManager.DoHaptic(HapticTypes.LightImpact);
		}

		lerpTimer = 0;
		destinationReachedTimer = 0;
        // Set last, so Update starts the flight from lerpTimer 0 on the next frame.
        hasDestination = true;

		if (IsRocket)
        {
			mAudioSource[0].Play();
			// A spatialBlend of 0.25 keeps the player's own launch sound mostly two-dimensional,
			// while 0.9 makes enemy launches mostly positional.
			if(playerIsAttacker)
				mAudioSource[0].spatialBlend = 0.25f;
			else
				mAudioSource[0].spatialBlend = 0.9f;
		}
	}
	/// <summary>
	/// Moves to the given point, shows the large effects and explosion particles, then finishes
	/// through OnExplode.
	/// </summary>
	internal void NeedBigExplosion(Vector3 position)
    {
		mTransform.position = position;
		mBigExplosionSystems.SetActive(true);
		mExplosion.Play();
		OnExplode();
    }

	internal void OnDodge()
	{
		// dodged makes Update fly straight on and makes SetRotation stop aiming, and the disabled
		// collider stops the rocket from hitting anything.
		dodged = true;
		mSphereCollider.enabled = false;
		// Both calls fire two seconds later; OnExplode then schedules DisableInvoke two seconds
		// after that, so a dodged rocket is parked about four seconds after the dodge.
		Invoke("PlayExplodeAnimation", 2.0f);
		Invoke("OnExplode", 2.0f);
	}
	private void OnExplode()
	{
		hasDestination = false;
		mSphereCollider.enabled = false;
		mTrailRenderer.emitting = false;
		mTrailRenderer.Clear();
		mMeshRenderer.enabled = false;
		// Reports to the game manager only when the shot targeted the player.
		if (destinationIsPlayer)
		{
			TheGameManager.OnRocketReachedPlayer();
		}
		// Undoes the per-model scale and spin, so the next shot starts from the mesh's neutral
		// pose.
		mMeshTransform.localScale = Vector3.one;
		mMeshTransform.localRotation = Quaternion.identity;
		mAudioSource[1].spatialBlend = 0.85f;
		// Random.Range with int bounds excludes the upper bound, so any clip in the array can
		// play.
		mAudioSource[1].PlayOneShot(ExplosionSounds[Random.Range(0, ExplosionSounds.Length)]);
		// Deactivation waits two seconds so the explosion sound and particles can finish.
		Invoke("DisableInvoke", 2.0f);
	}

	private void PlayExplodeAnimation()
	{
		mExplosion.Play();
	}

	private void DisableInvoke()
	{
		transform.position = DefaultPosition;
		gameObject.SetActive(false);
	}
	private void OnTriggerEnter(Collider other)
	{
		// Contacts with anything under the same root name as the shooter are ignored, except for
		// autoRocket shots.
		if (other.transform.root.name == attackerSpawn.root.name && !autoRocket)
		{
			return;
		}
		if (IsRocket && !dodged)
		{
			if (other.tag == "Airplane" || other.tag == "Player")
			{
				// OnHit returns the target's hit count; three means it is shot down, which shows
				// the large explosion.
				int hits = other.GetComponentInParent<Airplane>().OnHit(false, attackerName);
				bool isShotdown = hits == 3;
				if (isShotdown)
				{
					mBigExplosionSystems.SetActive(true);
				}
				// Only hits from the player's own shots are reported through OnEnemyHit.
				if (attackerSpawn.tag == "Player")
				{
					TheGameManager.OnEnemyHit(isShotdown);
				}
				
				PlayExplodeAnimation();
				OnExplode();
			}
			else if (other.tag == "Building")
			{
				// A building hit explodes at the rocket's current position; rockets that touch
				// other objects fly on.
				NeedBigExplosion(mTransform.position);
			}
		}
		else
		{
			// Plain bullets, and rockets already dodged, vanish on first contact without a hit
			// being counted.
			mSphereCollider.enabled = false;
            mMeshRenderer.enabled = false;
            gameObject.SetActive(false);
        }
	}
}
