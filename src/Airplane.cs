/*
 * Tracks damage, shields and respawn for one plane. A hit is absorbed first by a timed ring
 * shield, then by defense charges, which come from the player's DefenseLvl. Each hit that gets
 * through moves the plane from smoke to fire to destroyed. On destruction, control is taken away
 * and Respawn is scheduled. A crown above the name is shown while intendendFirst is set and
 * AirplanesComponents[0] is not rank 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class Airplane : MonoBehaviour {
	const float PROTECTION_TIME = 2f;

	public GameManager TheGameManager;
	public ParticleSystem SmokeSystem;
	public ParticleSystem FireSystem;
	public Text NameText;
	public Animator RedAnimator;
	internal MeshRenderer VisiblePartRenderer;

	GameObject[] mVisibleObjects = new GameObject[2];
	internal int currentRank = 20;
	ParticleSystem sphereShield;
	bool isShielded;
	float shieldDuration;

	Transform mTransform;
	Control mControl;
	MeshCollider mCollider;
	GameObject mCrown;

	int hits;
	int additionalDefenseDefault;
	internal int additionalDefense;
	internal bool alive = true;

	float protectedTimer;
	float shieldTimer;
	internal string airplaneName;
	internal int currentScore;
	bool crownActive;

	internal bool intendendFirst;

	void Start() {
		mTransform = transform;
		mControl = GetComponent<Control>();
		sphereShield = mTransform.Find ("SphereShield").GetComponent<ParticleSystem> ();
		if (mControl.IsPlayer) {
			airplaneName = TheGameManager.playerName;
			// DefenseLvl 1 gives no charges and level 3 gives two; each absorbs one hit.
			additionalDefenseDefault = PlayerPrefs.GetInt ("DefenseLvl", 1) - 1;
			additionalDefense = additionalDefenseDefault;
			if (additionalDefense > 0)
				sphereShield.Play ();
		}
			
		if (!mControl.IsPlayer) {
			// Bot meshes are direct children 0 and 1, while the player's are nested under child 0.
			mVisibleObjects [0] = mTransform.GetChild (0).gameObject;
			mVisibleObjects [1] = mTransform.GetChild (1).gameObject;
		} else {
			mVisibleObjects [0] = mTransform.GetChild (0).GetChild (0).gameObject;
			mVisibleObjects [1] = mTransform.GetChild (0).GetChild (1).gameObject;
		}
		VisiblePartRenderer = mVisibleObjects [0].GetComponent<MeshRenderer> ();
	}

	void Update() {
		if (TheGameManager.gameAlive) {
			protectedTimer += Time.deltaTime;
			if (isShielded) {
				shieldTimer += Time.deltaTime;
				// When the ring shield ends, the sphere keeps playing if defense charges remain.
				if (shieldTimer > shieldDuration) {
					isShielded = false;
					shieldTimer = 0;
					if (additionalDefense < 1)
						sphereShield.Stop ();
					shieldDuration = 0;
				}
			}

			if (intendendFirst && TheGameManager.AirplanesComponents[0].currentRank != 1) {
				if (!crownActive) {					
					mCrown.SetActive (true);
					crownActive = true;
				}
			} else
			if (crownActive) {
				mCrown.SetActive (false);
				crownActive = false;
			}
		}
	}

	internal void SetName(string name) {
		airplaneName = name;
		NameText.text = name;
		NameText.transform.GetChild (0).GetComponent<Text> ().text = name;
		// mCrown is set only here, so SetName must run before Update tries to show or hide the
		// crown.
		mCrown = NameText.transform.GetChild (0).GetChild (0).gameObject;
	}

	/// <summary>
	/// Returns 0 when the hit is absorbed or ignored, otherwise the new hit count from 1 to 3.
	/// </summary>
	internal int OnHit(bool building, string attackerName) {
		if (isShielded)
			return 0;	
		
		if (additionalDefense > 0) {
			additionalDefense--;
			if (additionalDefense < 1) {
				sphereShield.Stop ();
			}
			return 0;
		}

		if (building) {
			// A building hit within 2 s of the last counted building hit is ignored, which stops
			// one crash from counting every frame.
			if (protectedTimer < PROTECTION_TIME)
				return 0;
			protectedTimer = 0f;
		}

		hits++;

		switch(hits) {
		case 1: {
				SmokeSystem.Play ();
				if (mControl.IsPlayer) {
					RedAnimator.SetTrigger("Damage");
					GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.MediumImpact);
					if (!building)
						TheGameManager.OnPlayerHitByRocket ();
				}
				break;
			}
		case 2: {
				SmokeSystem.Stop ();
				FireSystem.Play ();
				if (mControl.IsPlayer) {			
					GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.MediumImpact);
					if (!building)
						TheGameManager.OnPlayerHitByRocket ();
				}
				break;
			}
		case 3: {
				FireSystem.Stop ();
				foreach (var o in mVisibleObjects)
					o.SetActive (false);
				if (mControl.IsPlayer) {
					mControl.currentControllable = false;
					mControl.currentControlled = false;
					TheGameManager.OnPlayerDied (!building ? attackerName : "yourself");
					if (!building)
						TheGameManager.OnPlayerHitByRocket ();
				} else
					NameText.transform.parent.gameObject.SetActive (false);
				alive = false;
				mControl.OnAirplaneDied ();
				mControl.enabled = false;
				// The respawn delay is 4 s at RespawnSpeedLvl 1, and each level takes off 0.1 s,
				// so level 11 gives 3 s.
				Invoke ("Respawn", 4f - ((PlayerPrefs.GetInt("RespawnSpeedLvl", 1) * 0.025f) - 0.025f) * 4f);
				break;
			}
		}

		return hits;
	}

	internal void OnGameOver() {
		SmokeSystem.gameObject.SetActive (false);
		FireSystem.gameObject.SetActive (false);
		if (mControl.IsPlayer)
			RedAnimator.gameObject.SetActive (false);
	}

	internal void OnRingCollected() {
		isShielded = true;
		sphereShield.Play ();
		// Durations add up: a second ring adds 5 s to what remains, because shieldTimer is reset
		// only when the shield expires.
		shieldDuration += 5;
	}

	void Respawn() {
        // After the game has ended, the plane stays destroyed.
        if (!TheGameManager.gameAlive) return;
		
		// One index picks both position and rotation, so SpawnRotations must be at least as long
		// as SpawnPositions.
		int spawnIndex = Random.Range (0, TheGameManager.SpawnPositions.Length);
		mTransform.position = TheGameManager.SpawnPositions [spawnIndex];
		mTransform.rotation = TheGameManager.SpawnRotations [spawnIndex];
		foreach (var o in mVisibleObjects)
			o.SetActive (true);
		mControl.enabled = true;
		mControl.OnAirplaneRespawned ();
		if (!mControl.IsPlayer) {
			NameText.transform.parent.gameObject.SetActive (true);
		}
        if (mControl.IsPlayer)
            TheGameManager.OnPlayerRespawned();

		FireSystem.Stop ();
		SmokeSystem.Stop ();

		hits = 0;

		// Refills the defense charges used up in the previous life.
		additionalDefense = additionalDefenseDefault;
		if (additionalDefense > 0)
			sphereShield.Play ();
	}
}
