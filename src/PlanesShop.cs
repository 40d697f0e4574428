/*
 * Runs the airplane shop screen: a three-page grid of 27 plane tiles with a preview, a direct buy,
 * a paid random unlock and a rewarded-ad button. Unlocks, the equipped plane and dollars are kept
 * in PlayerPrefs, and GameManager.Final_Dollars is updated alongside the stored value. Initialize
 * rebuilds every tile, dot and label from those prefs, and Refresh with
 * CheckCurrentSelectedPlaneBuyable sets button states from the cached anyPlaneUnlockable and the
 * selected plane. Page moves go through ExecuteSwitch and the SwitchPageIndex coroutine, and
 * currentPageSwitching blocks input until a move ends. When comeFromWheelOfFortune is set, the
 * shop moves to the first page with a locked plane, unlocks one at random without charging, and
 * hands control back to the wheel through timed Invoke calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Also receives rewarded-video callbacks once Start has added it to the adapter's listener list.
/// </summary>
public class PlanesShop : MonoBehaviour, MyVideoRewardListener {
	private const int PAGE_COUNT = 3;
	private const int AIRPLANE_COUNT = 27;
	
	/// <summary>
	/// Random-unlock price per page, indexed by page 0 to 2; a direct purchase on the same page
	/// costs twice this value.
	/// </summary>
	public int[] Page_Prices;

	public AudioClip HardClick;
	public AudioClip SoftClick;
	public AudioClip BuySound;
	public AudioClip SpinSound;

	public Transform Plane_Preview;

	/// <summary>
	/// Page indicator dots; DotColors[1] marks the active page and DotColors[0] the others.
	/// </summary>
	public UnityEngine.UI.Image[] DotImages;
	public Color[] DotColors;

	/// <summary>
	/// Attention and shine effects by slot: 1 follows the rocket shop, 2 the random-unlock button
	/// and Attentions[3] with Shinys[4] the direct buy. Shinys[3] follows the ad button, and slot 0
	/// is only ever switched off here.
	/// </summary>
	public GameObject[] Attentions;
	public GameObject[] Shinys;

	/// <summary>
	/// Lock overlays for the league-gated planes 23 to 26, indexed by plane number minus 23; an
	/// active overlay means the plane is still gated.
	/// </summary>
	public Animator[] LocksAnimators;

	public GameObject[] RequiresLeaguesTexts;

	/// <summary>
	/// Random-unlock price label; both entries always get the same text. BuyButtonTexts2 does the
	/// same for the direct-buy price.
	/// </summary>
	public Text[] BuyButtonTexts;
	public Text[] BuyButtonTexts2;
	public UnityEngine.UI.Image BuyButtonImage;
	public UnityEngine.UI.Image BuyButton3Image;
	/// <summary>
	/// Index 0 is the dimmed state, 1 the active buy state and 2 the ad-available state.
	/// </summary>
	public Color[] BuyButtonColors;

	public Text DollarsText;

	public Shop MainMenuShop;
	public LeagueBar TheLeagueBar;

	public ShopRotation TheShopRotation;

	public ParticleSystem ConfettiSystem;

	public Transform PlayerAirplane;
	public MoveAirplane moveAirplane;
	public Material[] PlaneMaterials;
	/// <summary>
	/// Body and propeller renderers of the three shared models, indexed by model 0 to 2; planes 0
	/// to 10 recolor these with PlaneMaterials indexed by plane number.
	/// </summary>
	public MeshRenderer[] PlayerBodyMeshRenderer;
	public MeshRenderer[] PlayerPropellerMeshRenderer;

	public Animator Main_Menu_Animator;
	public Animator Black_Screen_Animator;

	public GameManager TheGameManager;

	public RewardVideoAdapter TheRewardVideoAdapter;
	
	public RocketsShop Rockets_Shop;

	/// <summary>
	/// Filled in Start in hierarchy order, page by page, so index i is the tile of plane i.
	/// TileFrames holds each tile's first child.
	/// </summary>
	private Image[] TileBackgrounds;
	/// <summary>
	/// Index 2 is also used as the highlight while the random unlock spins.
	/// </summary>
	public Color[] TileBackgroundColors; // 0 - locked, 1 - unlocked

	private Image[] TileFrames;
	public Color[] TileFrameColors; // 0 - invalid, 1 - valid

	public Animator BuyButtonAnimator;

	public Image WatchAdButtonImage;
	public Animator WatchAdAnimator;

	/// <summary>
	/// Drag positions scaled by Screen.width / 750 and Screen.height / 1334, compared against a
	/// 60-unit swipe threshold in Update.
	/// </summary>
	private Vector2 touchStartPos;
	private Vector2 currentTouchPos;
	private bool currentTouching;
	
	private AudioSource mAudioSource;
	private Animator mAnimator;

	public Transform pagesParent;
	/// <summary>
	/// Page 0 to 2; plane n sits on page n / 9.
	/// </summary>
	private int currentActivePageIndex;
	private bool currentPageSwitching;
	/// <summary>
	/// Plane shown in the preview and framed; it can be a locked plane, so it may differ from the
	/// stored Active_Plane.
	/// </summary>
	private int currentSelectedPlaneNumber;

	internal bool startCalled;
	internal bool backArrowPressed;

	internal bool randomUnlockActive;

	/// <summary>
	/// Starts true so the first enable runs the shop-entry setup in OnEnable, which then clears it.
	/// </summary>
	internal bool currentSwitchedToShop = true;

	/// <summary>
	/// Cached result of IsPlaneAvailable for the current page with the price check; Refresh reads
	/// it, so it must be recomputed before each Refresh call.
	/// </summary>
	internal bool anyPlaneUnlockable;
	private bool planeBuyable;

	/// <summary>
	/// Makes the "SwitchToShop" black-screen trigger fire only once while it stays set.
	/// </summary>
	internal bool blackScreenTriggered;

	/// <summary>
	/// Set while the shop is opened from the wheel of fortune; it blocks touches, selection and
	/// buttons and makes the random unlock free.
	/// </summary>
	internal bool comeFromWheelOfFortune;

	/// <summary>
	/// Limits the wheel-triggered unlock in Initialize to one run while the flag stays set.
	/// </summary>
	internal bool planeRevenued;

	internal void Start () {
		mAudioSource = GetComponent<AudioSource> ();
		mAnimator = GetComponent<Animator> ();

		// Sized to 27 because the counter below assumes exactly 27 tiles across all pages.
		TileBackgrounds = new Image[AIRPLANE_COUNT];
		TileFrames = new Image[TileBackgrounds.Length];

		int counter = 0;
		foreach (Transform pageTransform in pagesParent) {
			foreach (Transform tileTransform in pageTransform) {
				TileBackgrounds[counter] = tileTransform.GetComponent<Image>();
				TileFrames[counter] = tileTransform.GetChild(0).GetComponent<Image>();
				counter++;
			}
		}
		// Runs after the tile arrays exist, because it colors every tile.
		Initialize();

		TheRewardVideoAdapter.rewardListeners.Add (this);
		// Sets the ad button for the current availability, since no change event may arrive before
		// the next one.
		OnAvailabilityChanged (IronSource.Agent.isRewardedVideoAvailable ());

		startCalled = true;
	}
	private void OnDestroy() {
		TheRewardVideoAdapter.rewardListeners.Remove (this);
	}

	private void OnEnable () {
		if (currentSwitchedToShop) {
			if (startCalled) {
				// "#,#" formats zero as an empty string, so values of 0 or less are shown as "0";
				// 12345 becomes "12,345".
				DollarsText.text = GameManager.Final_Dollars <= 0 ? "0" : GameManager.Final_Dollars.ToString ("#,#", CultureInfo.InvariantCulture);
				backArrowPressed = false;
				OnAvailabilityChanged (IronSource.Agent.isRewardedVideoAvailable ());

				// After a wheel visit the prefs and page may have changed, so the whole screen is
				// rebuilt; Initialize also starts the free unlock.
				if (comeFromWheelOfFortune) {
					Initialize ();
				}
			}
			Shinys [0].SetActive (false);
			Attentions [0].SetActive (false);

			if (!blackScreenTriggered && !comeFromWheelOfFortune) {
				Black_Screen_Animator.SetTrigger ("SwitchToShop");
				blackScreenTriggered = true;
			}

			currentSwitchedToShop = false;

			// Passing true to Refresh below delays the direct-buy button by 0.4 s so it appears
			// after the shop transition.
			anyPlaneUnlockable = IsPlaneAvailable (false, true, false, false, -1) > 0;
			Refresh (true);
		}
		currentTouching = false;
	}

	/// <summary>
	/// Wheel-flow version of BUY_RANDOM: the same UI reset and spin, but no dollars are charged.
	/// </summary>
	private void StartRandomUnlock () {
		randomUnlockActive = true;

		Shinys [1].SetActive (false);
		Attentions [1].SetActive (false);

		BuyButtonImage.color = BuyButtonColors [0];

		Shinys [2].SetActive (false);
		Attentions [2].SetActive (false);

		BuyButtonAnimator.gameObject.SetActive (false);

		StartCoroutine (RandomUnlock ());
	}

	private void Initialize () {
	    currentSelectedPlaneNumber = PlayerPrefs.GetInt("Active_Plane", 0);
		// Nine tiles per page, so plane 20 gives page 2 and a pages offset of -1530, one page
		// width of 765 per page.
		currentActivePageIndex = currentSelectedPlaneNumber / 9;

		pagesParent.localPosition = new Vector2(currentActivePageIndex * -765, 0);

		for (int i = 0; i < DotImages.Length; i++) {
			if (i == currentActivePageIndex) {
				DotImages [i].color = DotColors [1];
			} else {
				DotImages [i].color = DotColors [0];
			}
		}

		for (int i = 0; i < AIRPLANE_COUNT; i++) {
			bool unlocked = PlayerPrefs.GetInt ("Plane_" + i + "_Unlocked", 0) == 1;
			bool selected = (i == currentSelectedPlaneNumber);

			if (unlocked) {
				TileBackgrounds [i].color = TileBackgroundColors [1];
			} else {
				TileBackgrounds [i].color = TileBackgroundColors [0];
			}
			if (selected) {
				TileFrames [i].color = TileFrameColors [1];
				TileFrames [i].enabled = true;
			} else {
				TileFrames [i].enabled = false;
			}
		}
		int index = 0;
		// Preview children are ordered by plane number, so only the child whose index matches the
		// selected plane is shown.
		foreach (Transform previewTransform in Plane_Preview) {
			if ((currentSelectedPlaneNumber == index)) {
				previewTransform.gameObject.SetActive (true);
			} else {
				previewTransform.gameObject.SetActive (false);
			}
			index++;
		}

		BuyButtonTexts[0].text = Page_Prices[currentActivePageIndex].ToString("#,#", CultureInfo.InvariantCulture) + "$";
		BuyButtonTexts[1].text = BuyButtonTexts[0].text;

		anyPlaneUnlockable = IsPlaneAvailable (false, true, false, false, -1) > 0;

		Refresh (false);

		DollarsText.text = GameManager.Final_Dollars <= 0 ? "0" : GameManager.Final_Dollars.ToString ("#,#", CultureInfo.InvariantCulture);

		TheShopRotation.Reset ();

		// With comeFromWheelOfFortune set, IsPlaneAvailable skips the price check, so this scan
		// finds the first page with any locked, ungated plane. Moving between pages 0 and 2 passes
		// doubleJump, and SwitchPageIndex starts the unlock once the page arrives. If page 2 is
		// reached with nothing found, the shop hides and control returns to the wheel.
		if (comeFromWheelOfFortune && !planeRevenued) {
			planeRevenued = true;
			for (int i = 0; i < PAGE_COUNT; i++) {
				if (IsPlaneAvailable (false, true, false, false, i) > 0) {
					if (i != currentActivePageIndex) {
						ExecuteSwitch (currentActivePageIndex > i, currentActivePageIndex == 0 && i == 2 || currentActivePageIndex == 2 && i == 0);
						return;
					} else {
						Invoke ("StartRandomUnlock", 0.5f);
						return;
					}
				}
				if (i == 2) {
					Invoke ("HidePlanesShop", 0.5f);
					Invoke ("SwitchBackToWheelOfFortune", 1f);

					Invoke ("ResetComeFromWheel", 2f);
				}
			}	
		}
	}

	/// <summary>
	/// Hides the lock and league label of plane 23, 24, 25 or 26 once finalLPScore reaches 300,
	/// 900, 2001 or 3300. It only hides overlays and never shows them again.
	/// </summary>
	private void RemoveLocks () {
		for (int i = 23; i < AIRPLANE_COUNT; i++) {
			if (i == 23 && TheLeagueBar.finalLPScore >= 300) {
				LocksAnimators[i - 23].gameObject.SetActive (false);
				RequiresLeaguesTexts [i - 23].SetActive (false);

			}else if (i == 24 && TheLeagueBar.finalLPScore >= 900) {
							
				LocksAnimators[i - 23].gameObject.SetActive (false);
				RequiresLeaguesTexts [i - 23].SetActive (false);

			} else if (i == 25 && TheLeagueBar.finalLPScore >= 2001) {

				LocksAnimators[i - 23].gameObject.SetActive (false);
				RequiresLeaguesTexts [i - 23].SetActive (false);

			} else if (i == 26 && TheLeagueBar.finalLPScore >= 3300) {

				LocksAnimators[i - 23].gameObject.SetActive (false);
				RequiresLeaguesTexts [i - 23].SetActive (false);

			}
		}
	}

	/// <summary>
	/// Counts locked planes that can be bought. With fullCount false, it stops at the first one, so
	/// the result is 0 or 1. ignoreCoins skips the price check, and so does the wheel flow when
	/// onlyCurrentSite is set. targetPage -1 means the current page.
	/// </summary>
	internal int IsPlaneAvailable (bool fullCount, bool onlyCurrentSite, bool refreshLocks, bool ignoreCoins, int targetPage = -1) {
		if (targetPage == -1) {
			targetPage = currentActivePageIndex;
		}

		if (refreshLocks) {
			RemoveLocks ();
		}

		int planeCount = 0;

		if (onlyCurrentSite) {
			// The wheel flow and ignoreCoins both skip the price check for the page.
			if (GameManager.Final_Dollars < Page_Prices [targetPage] && !comeFromWheelOfFortune && !ignoreCoins) {
				return 0;
			} else {
				for (int i = targetPage * 9; i < targetPage * 9 + 9; i++) {
					// On page 2 the count stops at the first plane whose league lock is active.
					// For example, with plane 23 locked, planes 24 to 26 are not counted even if
					// their own locks are off.
					if (targetPage == 2 && i >= 23 && LocksAnimators[i - 23].gameObject.activeSelf) {
						return planeCount;
					}

					if (PlayerPrefs.GetInt ("Plane_" + i + "_Unlocked", 0) == 0) {
						planeCount++;
						if (!fullCount) {
							return planeCount;
						}
					}
				}
			}

		} else {
			// Each page's price gates that page and all later pages. With dollars below
			// Page_Prices[1], only locked planes on page 0 are counted.
			if (GameManager.Final_Dollars < Page_Prices [0] && !ignoreCoins) {
				return 0;
			} else {
				for (int i = 0; i < 9; i++) {
					if (PlayerPrefs.GetInt ("Plane_" + i + "_Unlocked", 0) == 0) {
						planeCount++;
						if (!fullCount) {
							return planeCount;
						}
					}
				}
			}
			if (GameManager.Final_Dollars < Page_Prices [1] && !ignoreCoins) {
				return planeCount;
			} else {
				for (int i = 9; i < 18; i++) {
					if (PlayerPrefs.GetInt ("Plane_" + i + "_Unlocked", 0) == 0) {
						planeCount++;
						if (!fullCount) {
							return planeCount;
						}
					}
				}
			}
			if (GameManager.Final_Dollars < Page_Prices [2] && !ignoreCoins) {
				return planeCount;
			} else {
				for (int i = 18; i < AIRPLANE_COUNT; i++) {
					if (i >= 23 && LocksAnimators[i - 23].gameObject.activeSelf) {
						return planeCount;
					}

					if (PlayerPrefs.GetInt ("Plane_" + i + "_Unlocked", 0) == 0) {
						planeCount++;
						if (!fullCount) {
							return planeCount;
						}
					}
				}
			}
		}
		return planeCount;
	}

	private void Update () {
		// No swipes during the random spin or the wheel flow.
		if (randomUnlockActive || comeFromWheelOfFortune) {
			return;
		}
		if (!currentTouching && Input.GetMouseButtonDown (0)) {
			touchStartPos = Input.mousePosition;
			touchStartPos.x *= (float)Screen.width / 750f;
			touchStartPos.y *= (float)Screen.height / 1334f;
			currentTouching = true;
		}
		if (currentTouching) {
			if (Input.GetMouseButtonUp (0)) {
				currentTouching = false;
				return;
			}
			currentTouchPos = Input.mousePosition;
			currentTouchPos.x *= (float)Screen.width / 750f;
			currentTouchPos.y *= (float)Screen.height / 1334f;

			// A drag of more than 60 scaled units to the right moves to the previous page, and a
			// drag to the left moves to the next. The start point is reset after each switch, so
			// one long drag can trigger another switch once the current one has ended.
			if (touchStartPos.x < currentTouchPos.x - 60) {
				ExecuteSwitch (true);
				touchStartPos = Input.mousePosition;
				touchStartPos.x *= (float)Screen.width / 750f;
				touchStartPos.y *= (float)Screen.height / 1334f;
			} else if (touchStartPos.x > currentTouchPos.x + 60) {
				ExecuteSwitch (false);
				touchStartPos = Input.mousePosition;
				touchStartPos.x *= (float)Screen.width / 750f;
				touchStartPos.y *= (float)Screen.height / 1334f;
			}
		}
	}

	public void OnPointerUp (string name) {
		// Receives button names from the UI. All presses are ignored while a page is sliding or
		// the component is disabled.
		if (currentPageSwitching || ! enabled) {
			return;
		}
		switch (name) {
		case "ARROW_BACK":
			// backArrowPressed blocks repeated presses until OnEnable clears it on the next shop
			// entry. The menu is shown 0.5 s later so the hide animation can play first.
			if (!randomUnlockActive && !backArrowPressed && !comeFromWheelOfFortune) {
				mAudioSource.PlayOneShot (SoftClick);

				mAnimator.SetTrigger ("Hide");
				Invoke ("OnBackArrowPressed", 0.5f);

				GameManager.DoHaptic (HapticTypes.LightImpact);

				if (BuyButtonAnimator.gameObject.activeSelf) {
					BuyButtonAnimator.SetTrigger ("PlopOut");
				}
				backArrowPressed = true;
			}
			break;
		case "BUY":
			if (!randomUnlockActive && planeBuyable && !comeFromWheelOfFortune) {
				PlayerPrefs.SetInt ("Active_Plane", currentSelectedPlaneNumber);
				PlayerPrefs.SetInt ("Plane_" + currentSelectedPlaneNumber + "_Unlocked", 1);
				// Model index: planes 0–3 use model 0, 4–7 model 1, 8–10 model 2, and 11 and above
				// use plane minus 8 (11 gives 3, 26 gives 18).
				PlayerPrefs.SetInt ("Active_Plane_Model", currentSelectedPlaneNumber < 4 ? 0 : (currentSelectedPlaneNumber < 8 ? 1 : (currentSelectedPlaneNumber < 11) ? 2 : (currentSelectedPlaneNumber - 8)));


				// Direct purchase costs twice the page price; for plane 12 that is Page_Prices[1]
				// * 2. The compound assignment updates Final_Dollars and stores the new value in
				// one step.
				PlayerPrefs.SetInt ("Dollars", GameManager.Final_Dollars -= Page_Prices [currentSelectedPlaneNumber < 9 ? 0 : (currentSelectedPlaneNumber < 18 ? 1 : 2)] * 2);

				DollarsText.text = GameManager.Final_Dollars <= 0 ? "0" : GameManager.Final_Dollars.ToString ("#,#", CultureInfo.InvariantCulture);

				TheGameManager.OnEverythingBuyed (false, false);

				GameManager.DoHaptic (HapticTypes.HeavyImpact);

				mAudioSource.PlayOneShot (BuySound);

				UpdateAirplane (currentSelectedPlaneNumber, false);

				ConfettiSystem.Play ();

				Initialize ();

			} else if (!planeBuyable && currentSelectedPlaneNumber >= 23 && LocksAnimators[currentSelectedPlaneNumber - 23].gameObject.activeSelf) {
				LocksAnimators[currentSelectedPlaneNumber - 23].SetTrigger ("Locked");
			} else if (enabled && !randomUnlockActive){
				WatchAdAnimator.SetTrigger ("Jump");
			}
			break;
		case "BUY_RANDOM":
			if (!randomUnlockActive && anyPlaneUnlockable && !comeFromWheelOfFortune) {
				
				randomUnlockActive = true;
			
				// Random unlock costs the page price once, half of a direct purchase on that page.
				PlayerPrefs.SetInt ("Dollars", GameManager.Final_Dollars -= Page_Prices [currentActivePageIndex]);
				DollarsText.text = GameManager.Final_Dollars <= 0 ? "0" : GameManager.Final_Dollars.ToString ("#,#", CultureInfo.InvariantCulture);

				Shinys [1].SetActive (false);
				Attentions [1].SetActive (false);

				Shinys [2].SetActive (false);

				BuyButtonImage.color = BuyButtonColors [0];

				Attentions [2].SetActive (false);

				BuyButtonAnimator.gameObject.SetActive (false);

				mAudioSource.PlayOneShot (SoftClick);
			
				GameManager.DoHaptic (HapticTypes.LightImpact);

				currentTouching = false;

				StartCoroutine (RandomUnlock ());
			} else if (!randomUnlockActive && IsPlaneAvailable (false, true, false, true) > 0) {
				WatchAdAnimator.SetTrigger ("Jump");
			}
			break;
		case "WATCH_AD":
			if (enabled && !comeFromWheelOfFortune) {
				// The reward itself arrives later through OnVideoAdRewarded or OnVideoClosed.
				TheRewardVideoAdapter.ResetState();
				if(IronSource.Agent.isRewardedVideoAvailable()) {
					GameManager.DoHaptic(HapticTypes.LightImpact);
					IronSource.Agent.showRewardedVideo();
				} else {
					OnAvailabilityChanged (false);
				}
			}
			break;
		case "Page_1":
			if (!randomUnlockActive && currentActivePageIndex != 0 && !comeFromWheelOfFortune) {
				// From page 2 to page 0 is a double jump to the left.
				ExecuteSwitch (true, currentActivePageIndex == 2);
			}
			break;
		case "Page_2":
			if (!randomUnlockActive && currentActivePageIndex != 1 && !comeFromWheelOfFortune) {
				// Page 1 lies to the left of page 2 and to the right of page 0.
				ExecuteSwitch (currentActivePageIndex == 2 ? true : false);
			}
			break;
		case "Page_3" :
			if (!randomUnlockActive && currentActivePageIndex != 2 && !comeFromWheelOfFortune) {
				ExecuteSwitch (false, currentActivePageIndex == 0);
			}
			break;
		// Button "Plane_N" selects plane N - 1.
		case "Plane_1" :
			OnPlaneSelected (0);
			break;
		case "Plane_2" :
			OnPlaneSelected (1);
			break;
		case "Plane_3" :
			OnPlaneSelected (2);
			break;
		case "Plane_4" :
			OnPlaneSelected (3);
			break;
		case "Plane_5" :
			OnPlaneSelected (4);
			break;
		case "Plane_6" :
			OnPlaneSelected (5);
			break;
		case "Plane_7" :
			OnPlaneSelected (6);
			break;
		case "Plane_8" :
			OnPlaneSelected (7);
			break;
		case "Plane_9" :
			OnPlaneSelected (8);
			break;
		case "Plane_10" :
			OnPlaneSelected (9);
			break;
		case "Plane_11" :
			OnPlaneSelected (10);
			break;
		case "Plane_12" :
			OnPlaneSelected (11);
			break;
		case "Plane_13" :
			OnPlaneSelected (12);
			break;
		case "Plane_14" :
			OnPlaneSelected (13);
			break;
		case "Plane_15" :
			OnPlaneSelected (14);
			break;
		case "Plane_16" :
			OnPlaneSelected (15);
			break;
		case "Plane_17" :
			OnPlaneSelected (16);
			break;
		case "Plane_18" :
			OnPlaneSelected (17);
			break;
		case "Plane_19" :
			OnPlaneSelected (18);
			break;
		case "Plane_20" :
			OnPlaneSelected (19);
			break;
		case "Plane_21" :
			OnPlaneSelected (20);
			break;
		case "Plane_22" :
			OnPlaneSelected (21);
			break;
		case "Plane_23" :
			OnPlaneSelected (22);
			break;
		case "Plane_24" :
			OnPlaneSelected (23);
			break;
		case "Plane_25" :
			OnPlaneSelected (24);
			break;
		case "Plane_26" :
			OnPlaneSelected (25);
			break;
		case "Plane_27" :
			OnPlaneSelected (26);
			break;
		}
	}

    /// <summary>
    /// PlayerAirplane children 0 to 18 are the models, chosen with the same mapping as
    /// Active_Plane_Model. With final false, all 19 models are hidden and the chosen one is shown,
    /// so this can be called again. With final true, the chosen model is shown and every other
    /// child from 0 to 18 is destroyed; children after index 18 are kept. Destroy runs at the end
    /// of the frame, so GetChild(i) indexes stay stable within the loop.
    /// </summary>
    internal void UpdateAirplane(int planeNumber, bool final)
    {
	    if (!final) {
				PlayerAirplane.GetChild (0).gameObject.SetActive (false);
				PlayerAirplane.GetChild (1).gameObject.SetActive (false);
				PlayerAirplane.GetChild (2).gameObject.SetActive (false);
				PlayerAirplane.GetChild (3).gameObject.SetActive (false);
				PlayerAirplane.GetChild (4).gameObject.SetActive (false);
				PlayerAirplane.GetChild (5).gameObject.SetActive (false);
				PlayerAirplane.GetChild (6).gameObject.SetActive (false);
				PlayerAirplane.GetChild (7).gameObject.SetActive (false);
				PlayerAirplane.GetChild (8).gameObject.SetActive (false);
				PlayerAirplane.GetChild (9).gameObject.SetActive (false);
				PlayerAirplane.GetChild (10).gameObject.SetActive (false);
				PlayerAirplane.GetChild (11).gameObject.SetActive (false);
				PlayerAirplane.GetChild (12).gameObject.SetActive (false);
				PlayerAirplane.GetChild (13).gameObject.SetActive (false);
				PlayerAirplane.GetChild (14).gameObject.SetActive (false);
				PlayerAirplane.GetChild (15).gameObject.SetActive (false);
				PlayerAirplane.GetChild (16).gameObject.SetActive (false);
				PlayerAirplane.GetChild (17).gameObject.SetActive (false);
				PlayerAirplane.GetChild (18).gameObject.SetActive (false);
			}
			PlayerAirplane.GetChild (planeNumber < 4 ? 0 : (planeNumber < 8 ? 1 : (planeNumber < 11) ? 2 : (planeNumber - 8))).gameObject.SetActive (true);
			// Planes below 11 share three models that differ only by material. Higher planes have
			// their own model and turn off moveAirplane.
			if (planeNumber < 11) {
				PlayerBodyMeshRenderer [planeNumber < 4 ? 0 : (planeNumber < 8 ? 1 : 2)].sharedMaterial = PlaneMaterials [planeNumber];
				PlayerPropellerMeshRenderer [planeNumber < 4 ? 0 : (planeNumber < 8 ? 1 : 2)].sharedMaterial = PlaneMaterials [planeNumber];
				moveAirplane.OnModelSwitched(planeNumber < 4 ? 0 : (planeNumber < 8 ? 1 : 2));
			} else {
				moveAirplane.enabled = false;
			}
			if (final) {
				bool validChildFound = false;
				for (int i = 0; i < PlayerAirplane.childCount; i++) {
				    Transform child = PlayerAirplane.GetChild(i);
					if (i > 18) {
						break;
					}

					if (validChildFound) {
						Destroy (child.gameObject);
					} else {
						if (planeNumber < 4 && i == 0) {
							validChildFound = true;
						} else if (planeNumber < 8 && i == 1) {
							validChildFound = true;
						} else if (planeNumber < 11 && i == 2) {
							validChildFound = true;
						} else if (i > 2 && (i == (planeNumber - 8))) {
							validChildFound = true;
						} else {
							Destroy (child.gameObject);
						}
					}
				}
			}
		}

	private void OnBackArrowPressed () {
		Main_Menu_Animator.SetTrigger ("Show");
		// These GameManager flags are set here, after the delay, so the main menu state changes
		// only once the shop has hidden.
		TheGameManager.mainMenuHidden = false;

		TheGameManager.coinsCollectInsideMainMenu = true;

		Black_Screen_Animator.SetTrigger ("SwitchToMainMenu");
	}

	private void OnPlaneSelected (int planeNumber, bool refresh = false) {
		bool unlocked = PlayerPrefs.GetInt ("Plane_" + planeNumber + "_Unlocked", 0) == 1;

		// Ignored while the wheel flow runs, and when the plane is already selected unless refresh
		// is set.
		if ( (planeNumber == currentSelectedPlaneNumber && !refresh) || comeFromWheelOfFortune) {
			return;
		}

		GameManager.DoHaptic (HapticTypes.LightImpact);

		// Uses the old selection before currentSelectedPlaneNumber is overwritten below; the
		// preview swap relies on the same order.
		TileFrames [currentSelectedPlaneNumber].enabled = false;
		// An unlocked plane is equipped at once and saved as active. A locked plane is only
		// previewed with the invalid frame color, and Active_Plane keeps the previous plane.
		if (unlocked) {
			TileFrames [planeNumber].color = TileFrameColors [1];
			TileFrames [planeNumber].enabled = true;

			UpdateAirplane (planeNumber, false);
			PlayerPrefs.SetInt ("Active_Plane", planeNumber);
			PlayerPrefs.SetInt ("Active_Plane_Model", planeNumber < 4 ? 0 : (planeNumber < 8 ? 1 : (planeNumber < 11) ? 2 : (planeNumber - 8)));

			BuyButton3Image.color = BuyButtonColors [0];

			Shinys [4].SetActive (false);
			Attentions [3].SetActive (false);
		} else {
			TileFrames [planeNumber].color = TileFrameColors [0];
			TileFrames [planeNumber].enabled = true;
		}

		if (!refresh) {
			mAudioSource.PlayOneShot (HardClick);
		}

		if (planeNumber >= 23 && LocksAnimators[planeNumber - 23].gameObject.activeSelf) {

			LocksAnimators[planeNumber - 23].SetTrigger ("Locked");

		}
			

		Plane_Preview.GetChild (currentSelectedPlaneNumber).gameObject.SetActive (false);
		Plane_Preview.GetChild (planeNumber).gameObject.SetActive (true);

		TheShopRotation.Reset ();

		currentSelectedPlaneNumber = planeNumber;

		CheckCurrentSelectedPlaneBuyable (false);
	}

	/// <summary>
	/// The parameter hides the field of the same name. When it is true and the button is hidden,
	/// the button appears 0.4 s later through ActivateBuyButtonDelayed. Sets planeBuyable, which
	/// BUY checks.
	/// </summary>
	private void CheckCurrentSelectedPlaneBuyable (bool currentSwitchedToShop) {
		BuyButtonTexts2[0].text = "Buy " + (Page_Prices [currentSelectedPlaneNumber < 9 ? 0 : (currentSelectedPlaneNumber < 18 ? 1 : 2)] * 2).ToString ("#,#", CultureInfo.InvariantCulture) + "$";
		BuyButtonTexts2[1].text = BuyButtonTexts2[0].text;
		
		// Owned planes have no buy button and are never buyable.
		if (PlayerPrefs.GetInt ("Plane_" + currentSelectedPlaneNumber + "_Unlocked", 0) == 1) {
			BuyButtonAnimator.gameObject.SetActive (false);
			planeBuyable = false;
			
			return;
		}

		if (!BuyButtonAnimator.gameObject.activeSelf) {
			if (currentSwitchedToShop) {
				Invoke ("ActivateBuyButtonDelayed", 0.4f);
			} else {
				BuyButtonAnimator.gameObject.SetActive (true);
				BuyButtonAnimator.SetTrigger ("PlopIn");
			}
		}

		// Buyable only when dollars cover twice the page price and no league lock is active on the
		// plane.
		if (GameManager.Final_Dollars < Page_Prices [currentSelectedPlaneNumber < 9 ? 0 : (currentSelectedPlaneNumber < 18 ? 1 : 2)] * 2) {
			BuyButton3Image.color = BuyButtonColors [0];

			Shinys [4].SetActive (false);
			Attentions [3].SetActive (false);

			planeBuyable = false;

		} else if (currentSelectedPlaneNumber >= 23 && LocksAnimators[currentSelectedPlaneNumber - 23].gameObject.activeSelf) {

			BuyButton3Image.color = BuyButtonColors [0];

			Shinys [4].SetActive (false);
			Attentions [3].SetActive (false);

			planeBuyable = false;
		}
		else {
			BuyButton3Image.color = BuyButtonColors [1];
			Shinys [4].SetActive (true);
			Attentions [3].SetActive (true);

			planeBuyable = true;
		}
	}

	private void ActivateBuyButtonDelayed () {
		BuyButtonAnimator.gameObject.SetActive (true);
		BuyButtonAnimator.SetTrigger ("PlopIn");
	}

	/// <summary>
	/// Bounds are checked for one step only, so callers pass doubleJump only for moves between
	/// pages 0 and 2. A request while a switch is running is dropped.
	/// </summary>
	private void ExecuteSwitch (bool left, bool doubleJump = false) {
		if (left) {
			if (!currentPageSwitching && currentActivePageIndex - 1 >= 0) {
				currentPageSwitching = true;

				GameManager.DoHaptic (HapticTypes.LightImpact);
				StartCoroutine (SwitchPageIndex (true, doubleJump));
			}	
		} else {
			if (!currentPageSwitching && currentActivePageIndex + 1 <= PAGE_COUNT - 1) {
				currentPageSwitching = true;

				GameManager.DoHaptic (HapticTypes.LightImpact);
				StartCoroutine (SwitchPageIndex (false, doubleJump));
			}
		}
	}

	internal void Refresh (bool currentSwitchedToShop) {
		BuyButtonTexts[0].text = Page_Prices[currentActivePageIndex].ToString("#,#", CultureInfo.InvariantCulture) + "$";
		BuyButtonTexts[1].text = BuyButtonTexts[0].text;

		// Relies on anyPlaneUnlockable having been recomputed for the current page by the caller.
		BuyButtonImage.color = anyPlaneUnlockable ? BuyButtonColors[1] : BuyButtonColors[0];

		if (anyPlaneUnlockable) {
			Attentions [2].SetActive (true);
			Shinys [2].SetActive (true);
		} else {
			Attentions [2].SetActive (false);
			Shinys [2].SetActive (false);
		}

		Shinys [0].SetActive (false);
		Attentions [0].SetActive (false);

		Shinys [1].SetActive (Rockets_Shop.IsRocketAvailable (false, false) > 0);
		// Reads activeInHierarchy, so the attention stays off if the shine is hidden by an
		// inactive parent.
		Attentions [1].SetActive (Shinys [1].activeInHierarchy);

		CheckCurrentSelectedPlaneBuyable (currentSwitchedToShop);
	}

	private IEnumerator SwitchPageIndex (bool left, bool doubleJump) {
		WaitForEndOfFrame wfeof = new WaitForEndOfFrame();

		float startPosX = currentActivePageIndex * -765;

		// The page index changes before the slide, so prices, highlights and dots already show the
		// target page while it moves. From page 0 with doubleJump it goes to page 2.
		currentActivePageIndex += left ? doubleJump ? -2 : -1 : doubleJump ? 2 : 1;

		float finalPosX = currentActivePageIndex * -765;

		float lerpTimer = 0f;

		anyPlaneUnlockable = IsPlaneAvailable (false, true, false, false, -1) > 0;
		Refresh (false);

		for (int i = 0; i < DotImages.Length; i++) {
			if (i == currentActivePageIndex) {
				DotImages [i].color = DotColors [1];
			} else {
				DotImages [i].color = DotColors [0];
			}
		}


		// lerpTimer grows by 3 per second, so the slide takes about a third of a second. Lerp
		// clamps at 1, so the position reaches finalPosX exactly and the loop ends; 0 to 1 slides
		// from 0 to -765.
		while (pagesParent.localPosition.x != finalPosX) {
			pagesParent.localPosition = new Vector2 (Mathf.Lerp (startPosX, finalPosX, lerpTimer += Time.deltaTime * 3), 0f);

			yield return wfeof;
		}

		// In the wheel flow the free unlock starts only once the page has arrived.
		if (comeFromWheelOfFortune) {
			StartRandomUnlock ();
		}

		// Cleared last so touches and page buttons stay blocked for the whole slide.
		currentPageSwitching = false;
	}

	/// <summary>
	/// Collects the current page's locked planes, leaving out those with an active league lock,
	/// then spins a highlight over them and unlocks the last tile hit. Callers start it only after
	/// IsPlaneAvailable has found a locked plane on this page; with no candidates,
	/// finalUnlockablePlaneTiles is empty.
	/// </summary>
	private IEnumerator RandomUnlock () {
		mAudioSource.clip = SpinSound;
		mAudioSource.Play ();

		int unlockablePlaneTileCount = 0;
		int[] unlockablePlaneTiles =  new int[9];

		int nextCounter = 0;
		for (int i = currentActivePageIndex * 9; i < currentActivePageIndex * 9 + 9; i++) {

		    if (currentActivePageIndex == 1 && i >= 23 && LocksAnimators[i - 23].gameObject.activeSelf) {
				unlockablePlaneTiles[nextCounter++] = -1;
			} else if (currentActivePageIndex == 2 && i >= 23 && LocksAnimators[i - 23].gameObject.activeSelf) {
				unlockablePlaneTiles[nextCounter++] = -1;
			} else if (PlayerPrefs.GetInt ("Plane_" + i + "_Unlocked", 0) == 0) {
				unlockablePlaneTileCount++;
				unlockablePlaneTiles[nextCounter++] = i;    
			} else {
				unlockablePlaneTiles[nextCounter++] = -1;
			}
		}

		// Compacts the nine slots, where -1 means not a candidate, into the list of candidate
		// plane numbers.
		int[] finalUnlockablePlaneTiles = new int[unlockablePlaneTileCount];

		nextCounter = 0;
		for (int i = 0; i < unlockablePlaneTiles.Length; i++) {
			if (unlockablePlaneTiles[i] != -1) {
				finalUnlockablePlaneTiles[nextCounter++] = unlockablePlaneTiles[i];
			}
		}

		// With a single candidate, the else branch unlocks it at once with no spin.
		if (unlockablePlaneTileCount > 1) {
			float waitTime = 0.03f;
			int oldTileNumber = -1;
			int randomTile = -1;
			// Runs 18 highlight steps. The while loop redraws until the tile differs from the
			// previous one, and the waits grow from 0.04 s to 0.21 s, about 2.25 s in total. The
			// tile highlighted last is the one unlocked.
			for (int i = 0; i < 18; i++) {
			
				while (oldTileNumber == randomTile) {
					randomTile = UnityEngine.Random.Range(0, finalUnlockablePlaneTiles.Length);
			
					randomTile = finalUnlockablePlaneTiles[randomTile];
				}
				if (oldTileNumber != -1) {
					TileBackgrounds [oldTileNumber].color = TileBackgroundColors [0];
				}
				oldTileNumber = randomTile;
				TileBackgrounds [randomTile].color = TileBackgroundColors [2];

				if (i < 19) {
					GameManager.DoHaptic (HapticTypes.LightImpact);
				}

				waitTime += 0.01f;
				yield return new WaitForSeconds (waitTime);
			}

			currentSelectedPlaneNumber = randomTile;
			PlayerPrefs.SetInt ("Active_Plane", currentSelectedPlaneNumber);
			PlayerPrefs.SetInt ("Plane_" + currentSelectedPlaneNumber + "_Unlocked", 1);
			PlayerPrefs.SetInt ("Active_Plane_Model", currentSelectedPlaneNumber < 4 ? 0 : (currentSelectedPlaneNumber < 8 ? 1 : (currentSelectedPlaneNumber < 11) ? 2 : (currentSelectedPlaneNumber - 8)));
			TheGameManager.OnEverythingBuyed (false, false);

			GameManager.DoHaptic (HapticTypes.HeavyImpact);

			mAudioSource.Stop ();
			mAudioSource.PlayOneShot (BuySound);

			UpdateAirplane (currentSelectedPlaneNumber, false);

			ConfettiSystem.Play ();

			// Rebuilds all tiles, which also clears the spin highlight.
			Initialize ();
		} else {
			currentSelectedPlaneNumber = finalUnlockablePlaneTiles[0];
			PlayerPrefs.SetInt ("Active_Plane", currentSelectedPlaneNumber);
			PlayerPrefs.SetInt ("Plane_" + currentSelectedPlaneNumber + "_Unlocked", 1);
			PlayerPrefs.SetInt ("Active_Plane_Model", currentSelectedPlaneNumber < 4 ? 0 : (currentSelectedPlaneNumber < 8 ? 1 : (currentSelectedPlaneNumber < 11) ? 2 : (currentSelectedPlaneNumber - 8)));

			TheGameManager.OnEverythingBuyed (false, false);

			GameManager.DoHaptic (HapticTypes.HeavyImpact);

			mAudioSource.Stop ();
			mAudioSource.PlayOneShot (BuySound);

			UpdateAirplane (currentSelectedPlaneNumber, false);

			ConfettiSystem.Play ();

			Initialize ();
		}

		// Cleared only after Initialize, so input stays blocked until the new state is drawn.
		randomUnlockActive = false;

		if (comeFromWheelOfFortune) {
			// The shop hides after 1.5 s and the wheel returns at 2 s; SwitchBackToWheelOfFortune
			// clears comeFromWheelOfFortune 2 s after that.
			Invoke ("HidePlanesShop", 1.5f);
			Invoke ("SwitchBackToWheelOfFortune", 2f);
		}
	}

	private void HidePlanesShop () {
		mAnimator.SetTrigger ("Hide");
		if (BuyButtonAnimator.gameObject.activeSelf) {
			BuyButtonAnimator.SetTrigger ("PlopOut");
		}
	}

	private void SwitchBackToWheelOfFortune () {
		TheGameManager.ShowWheelOfFortune ();
		Invoke ("ResetComeFromWheel", 2f);
	}

	/// <summary>
	/// Clearing this re-enables touches and buttons and restores the price checks.
	/// </summary>
	private void ResetComeFromWheel () {
		comeFromWheelOfFortune = false;
	}

	public void OnVideoAdRewarded(bool adClosed)
	{
		if (enabled && gameObject.activeInHierarchy) {
			if (adClosed) {
				// Stored dollars, less the accumulated reward they already hold, are read again
				// and the accumulated reward is added, so Final_Dollars matches storage before the
				// shop refreshes.
				GameManager.Current_Dollars = PlayerPrefs.GetInt ("Dollars", 0) - GameManager.Dollars_Reward;
				// Each reward adds 5000. With 10000 stored and a reward of 2000, Current_Dollars
				// becomes 8000, the reward 7000 and Final_Dollars 15000, which is then saved.
				GameManager.Dollars_Reward += 5000;
				GameManager.Final_Dollars = GameManager.Current_Dollars + GameManager.Dollars_Reward;
				PlayerPrefs.SetInt ("Dollars", GameManager.Final_Dollars);

				TheGameManager.CheckCoinsCollect();
				anyPlaneUnlockable = IsPlaneAvailable (false, true, false, false, -1) > 0;
				Refresh (false);
				TheGameManager.OnEverythingBuyed (false, false);

				// Resets the interstitial timer after a rewarded video.
				StartScene.INTERSTITIAL_TIMER = 0f;
			}
		}
	}

	/// <summary>
	/// Grants the same 5000 as OnVideoAdRewarded when the close reports a reward, and only while
	/// this shop is enabled and active.
	/// </summary>
	public void OnVideoClosed(bool rewarded)
	{
		if (enabled && gameObject.activeInHierarchy) {
			if (rewarded) {
				GameManager.Current_Dollars = PlayerPrefs.GetInt ("Dollars", 0) - GameManager.Dollars_Reward;
				GameManager.Dollars_Reward += 5000;
				GameManager.Final_Dollars = GameManager.Current_Dollars + GameManager.Dollars_Reward;
				PlayerPrefs.SetInt ("Dollars", GameManager.Final_Dollars);

				TheGameManager.CheckCoinsCollect();
				anyPlaneUnlockable = IsPlaneAvailable (false, true, false, false, -1) > 0;
				Refresh (false);
				TheGameManager.OnEverythingBuyed (false, false);

				StartScene.INTERSTITIAL_TIMER = 0f;
			}
		}
	}
		
	/// <summary>
	/// Shows the ad button as active with its shine when a video is available, and dimmed without a
	/// shine otherwise.
	/// </summary>
	public void OnAvailabilityChanged(bool available)
	{
		if (available) {
			WatchAdButtonImage.color = BuyButtonColors [2];
			Shinys [3].SetActive (true);
		} else {
			WatchAdButtonImage.color = BuyButtonColors [0];
			Shinys [3].SetActive (false);
		}
	}

	public void OnVideoAdFailed()
	{
		OnAvailabilityChanged (false);
	}
}
