/*
 * Animates one reward coin through grow, spread, staggered pull-back and fly-to-counter phases,
 * then adds its share of the reward to the dollar total. A single timer drives every phase and is
 * reset to 0 whenever a phase ends. The static finalUpdateDone is shared by all coins, so once the
 * coin at sibling index 29 writes the final amount, coins that land later leave the text alone.
 * Deactivating and reactivating the coin restarts the sequence through OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class CoinCollect : MonoBehaviour {
	
	/// <summary>
	/// Static, so one coin setting it stops every other coin from updating DollarsText.
	/// </summary>
	private static bool finalUpdateDone = false;
	private static Vector3 pullBack = new Vector3(12, 8, 0);
	public RectTransform FinalPositionTransform;
	public Animator DollarsAnimator;
	public Text DollarsText;
	private RectTransform mTransform;
	private Image mImage;
	private Vector3 finalPosition;
	private AudioSource mSound;
	private int childIndex;
	private float timer;
	private bool fullSized;
	private bool finishPositioning;
	private bool finishPullBack;
	private bool started = true;
	private bool pullBackStarted;
	private bool startCalled;

	private void Start(){
		mTransform = this.GetComponent<RectTransform>();
		mImage = this.GetComponent<Image>();
		mSound = this.GetComponent<AudioSource>();
		// The sibling index sets the stagger delay, the pull-back length and which coins fire the
		// sound, the animator trigger and the final update.
		childIndex = mTransform.GetSiblingIndex();
		startCalled = true;
		finalUpdateDone = false;
	}

	private void OnEnable() {
		// On the first activation OnEnable runs before Start, so the cached components are still
		// null; the reset only runs on later re-enables.
		if(startCalled){
			mImage.enabled = true;
			fullSized = false;
			finishPositioning = false;
			finishPullBack = false;
			pullBackStarted = false;
			started = true;
			timer = 0;
			finalUpdateDone = false;
		}
		// A new random destination within 325 units of the parent centre is rolled on every
		// enable; assigning it through Vector2 below drops the z component.
		finalPosition = Random.insideUnitSphere * 325;
	}

	private void Update() {
		if(started){
			// Each phase also adds its own step to timer, so a phase ends sooner than its step
			// alone would make it.
			timer += Time.deltaTime;
			if(!fullSized){
				mTransform.localScale += Vector3.one * 0.07f;
				if(mTransform.localScale.x > 0.45f){
					fullSized = true;
				}
			}
			if(!finishPositioning){
				mTransform.localPosition = Vector2.Lerp(Vector2.zero, finalPosition, Mathf.SmoothStep(0,1, timer += Time.deltaTime / 1.4f));
				if(timer > 1){
					finishPositioning = true;
					timer = 0;
				}
			}else if(!finishPullBack){
				timer += Time.deltaTime;
				if(!pullBackStarted){
					// Stagger: coin 10 waits 0.25s before pulling back.
					if(timer > childIndex * 0.05f){
						pullBackStarted = true;
						timer = 0;
					}else{
						return;
					}
				}
				// Pull-back offset grows with index, e.g. index 20 gives 1.5 × (12, 8) = (18, 12).
				mTransform.localPosition = Vector2.Lerp(finalPosition, finalPosition - pullBack * (1 + childIndex * 0.025f), Mathf.SmoothStep(0,1, timer += Time.deltaTime * 2));
				if(timer > 1){
					finishPullBack = true;
					timer = 0;
				}
			}else{
				mTransform.localPosition = Vector2.Lerp(finalPosition - pullBack * (1 + childIndex * 0.025f), FinalPositionTransform.localPosition - Vector3.right * 30, Mathf.SmoothStep(0,1, timer += Time.deltaTime / 2));
				mTransform.localScale -= Vector3.one * (Time.deltaTime * 0.2f);
				if(timer > 1){
					if(childIndex % 5 == 0){
						DollarsAnimator.SetTrigger("ScaleUp");
					}
					if(childIndex % 3 == 0){
						mSound.Play();
					}
					mTransform.localScale = Vector2.zero;
					// Each coin adds a truncated thirtieth of the reward; index 29 then overwrites
					// the total with Final_Dollars, so rounding losses don't remain.
					GameManager.Current_Dollars += (int) (GameManager.Dollars_Reward / 30f);
					if(childIndex == 29){
						GameManager.Current_Dollars = GameManager.Final_Dollars;
						GameManager.Dollars_Reward = 0;
						DollarsText.text = GameManager.Final_Dollars.ToString("#,#", CultureInfo.InvariantCulture);
						// After one second DisableRoot hides the parent, and with it every coin.
						Invoke("DisableRoot", 1);
						finalUpdateDone = true;
					}else if(!finalUpdateDone){
						DollarsText.text = GameManager.Current_Dollars.ToString("#,#", CultureInfo.InvariantCulture);
					}
					GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.MediumImpact);
					mImage.enabled = false;
					started = false;
				}
			}
		}
	}

	private void DisableRoot(){
		mTransform.parent.gameObject.SetActive(false);
	}
}
