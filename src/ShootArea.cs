/*
 * Fires at an airplane that enters this trigger: rockets every 2.25 s and bullets every 0.4 s
 * between them. Whether the player is targeted depends on the league class, and a warning is
 * raised shortly before each rocket aimed at the player. Leaving the trigger clears the target.
 */
using UnityEngine;

public class ShootArea : MonoBehaviour {

	public BulletPool TheRocketPool;
	public BulletPool TheBulletPool;
	public GameManager TheGameManager;

	private const float TIME_TO_FOCUS = 2.25f;
	private float BULLET_TIME_FULL = 0.4f;
	private Airplane airplane;
	private Transform mRootTransform;
	private Rigidbody currentTargetBody;
	private string currentTargetName;
	private float rocketTimer;
	private float bulletTimer;
	internal bool ringFocused;
	private bool playerAsTarget;
	private bool informationShared;

	private void Start(){
		mRootTransform = this.transform.root;
		airplane = mRootTransform.GetComponent<Airplane>();
	}

	private void FixedUpdate(){
		if(currentTargetBody != null){
			// Both timers grow only while there is a target.
			rocketTimer += Time.deltaTime;
			bulletTimer += Time.deltaTime;
			// A rocket takes priority; a bullet fires only in a step with no rocket.
			if(rocketTimer >= TIME_TO_FOCUS){
				Bullet rocket = TheRocketPool.GetNext();
				// The value passed is 1.5 times the current distance to the target.
				rocket.OnShoot(mRootTransform, currentTargetBody, Vector3.Distance(mRootTransform.position, currentTargetBody.position) * 1.5f, airplane.airplaneName , playerAsTarget, false);
				if(playerAsTarget){
					TheGameManager.OnRocketShotToPlayer(rocket);
				}
				rocketTimer = 0;
			}else if(bulletTimer >= BULLET_TIME_FULL){
				Bullet bullet = TheBulletPool.GetNext();
				bullet.OnShoot(mRootTransform, currentTargetBody, Vector3.Distance(mRootTransform.position, currentTargetBody.position) * 1.5f, airplane.airplaneName, playerAsTarget, false);
				bulletTimer = 0;
			}
			// Warns once when the rocket timer passes 2.2 s, just under the 2.25 s firing time;
			// informationShared is reset whenever the player is targeted again.
			if(playerAsTarget && rocketTimer > 2.2f && !informationShared){
				TheGameManager.OnTargetWarning();
				informationShared = true;
			}
		}
	}

	private void OnTriggerEnter(Collider other) {
		// Locks onto only one target at a time, and only while the game runs.
		if(other.tag == "Airplane" && GameManager.GameRunning && currentTargetBody == null){
			if (other.name == "Object010_Player"){
				int classIndex = TheGameManager.TheLeagueBar.classIndexNumber;
				// The player is never targeted in the first match.
				if(TheGameManager.matchCounter == 0){
					return;
				}
				float shootRandom = Random.value;
				float shootStatus;
				// Chance of targeting the player by class index: 3 is 60%, 2 is 40%, 1 is 25%, 0
				// is 10%, and any other value always targets.
				switch (classIndex){
					case 3: 
						shootStatus = 0.6f;
						break;
					case 2:
						shootStatus = 0.4f;
						break;
					case 1:
						shootStatus = 0.25f;
						break;
					case 0:
						shootStatus = 0.1f;
						break;
					default:
						shootStatus = 1;
						break;
				};
				if(shootRandom > shootStatus){
					return;
				}
				playerAsTarget = true;
				informationShared = false;
			}else{
				playerAsTarget = false;
			}
			currentTargetBody = other.attachedRigidbody;
			// Starting at 1.4 s makes the first rocket fire about 0.85 s after lock-on.
			rocketTimer = 1.4f;
		}
	}

	private void OnTriggerExit(Collider other) {
		// Any collider leaving the trigger clears the target, not only the one being tracked.
		currentTargetBody = null;
		if(playerAsTarget){
			TheGameManager.OnTargetWarningLost();
		}
	}
}
