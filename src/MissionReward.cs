/*
 * Ends a match, or acts as a plain reward panel when IsMatchReward is false. For a match, collect
 * adds the score to Dollars_Revenue and then shows the rate popup, an interstitial, or the next
 * level. The multiplier button plays a rewarded video, and the video callbacks add the score times
 * 2 or 3 before starting the next level. The other kind of panel hides itself and returns to the
 * main menu after 0.5 s. buttonPressed stops a second tap from acting while one path runs; it is
 * reset on enable, on video close and on ad failure.
 */
using System.Collections;
using Telbetor;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class MissionReward : MonoBehaviour, MyVideoRewardListener {

	public bool IsMatchReward;
	Animator mAnimator;
	bool setTriggerShow = true;
	public GameManager TheGameManager;
	public Animator Main_Menu_Animator;
	public Animator Black_Screen_Animator;
	public GameObject RatePopup;
	public RewardVideoAdapter TheRewardVideoAdapter;
	public Text[] rewardTexts;
	public Image CollectX2ButtonImage;
    public Text[] CollectX2Texts;
    float collectMultiplier;
    public Color[] CollectX2FinalColors;
    public GameObject CollectX2Shiny;
    bool buttonPressed;
    bool interstitialShowed;
    bool facebookAppOpened;

    // Use this for initialization
    void Start () {
		
		mAnimator = GetComponent<Animator> ();

		if (IsMatchReward) {
            TheRewardVideoAdapter.rewardListeners.Add(this);
            // A 25% chance of x3, otherwise x2; picked once in Start, so it stays the same each
            // time the panel is enabled again.
            collectMultiplier = (Random.value < 0.25f) ? 3 : 2;
            CollectX2Texts[0].text = "x"+collectMultiplier;
            CollectX2Texts[1].text = CollectX2Texts[0].text;

            // Sets the button's look before any later availability update arrives.
            OnAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());
        }

	}

	void OnEnable () {
        buttonPressed = false;
        setTriggerShow = true;
	}

    void OnDestroy ()
    {
        // The handlers are attached only when an interstitial is shown, so they are detached only
        // in that case.
        if (interstitialShowed)
        {
            IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailedEvent;
        }
        TheRewardVideoAdapter.rewardListeners.Remove(this);
    }

    void InterstitialAdClosedEvent ()
    {
        TheGameManager.StartNewLevel();
    }

    void InterstitialAdShowFailedEvent (IronSourceError error)
    {
        TheGameManager.StartNewLevel();
    }

    public void OnCollectButtonPressed (string whichOne)
    {
        if (!buttonPressed)
        {
            if (whichOne == "COLLECT")
            {
                GameManager.DoHaptic(HapticTypes.MediumImpact);
                if (IsMatchReward)
                {
                    // Adds the plain score: a score of 340 adds 340.
                    PlayerPrefs.SetInt("Dollars_Revenue", PlayerPrefs.GetInt("Dollars_Revenue", 0) + TheGameManager.score);

                    // The popup needs at least three matches, rank 1 or 2, a network connection,
                    // and no earlier showing; Game_Rated makes it appear at most once. This branch
                    // neither starts a level nor sets buttonPressed.
                    if (TheGameManager.matchCounter >= 3 && TheGameManager.realPlayerRank <= 2 && Application.internetReachability != NetworkReachability.NotReachable && PlayerPrefs.GetInt("Game_Rated", 0) == 0)
                    {
                        RatePopup.SetActive(true);
                        PlayerPrefs.SetInt("Game_Rated", 1);
                    }
                    else
                    {
                        if (!TelbetorPromotionController.noAds && StartScene.INTERSTITIAL_TIMER > StartScene.TIME_BETWEEN_INTERSTITIAL && IronSource.Agent.isInterstitialReady())
                        {
                            // The next level starts from the closed or failed handler, not here,
                            // so the game waits for the ad to finish.
                            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
                            IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
                            interstitialShowed = true;
                            IronSource.Agent.showInterstitial();
                            StartScene.INTERSTITIAL_TIMER = 0;
                            buttonPressed = true;
                        }
                        else
                        {
                            TheGameManager.StartNewLevel();
                            buttonPressed = true;
                        }
                    }
                }
                else
                {
                    mAnimator.SetTrigger("Hide");

                    // With the main menu inactive, OnBackArrowPressed skips its Show trigger.
                    if (!Main_Menu_Animator.gameObject.activeInHierarchy)
                    {
                        setTriggerShow = false;
                    }

                    Invoke("OnBackArrowPressed", 0.5f);

                    TheGameManager.coinsCollectInsideMainMenu = true;

                    TheGameManager.OnWheelOfFortuneLeaved(false);
                    
                }
            }
            else
            {
                TheRewardVideoAdapter.ResetState();
                // The shiny's active state stands for video availability, so with it off the tap
                // does nothing; an unavailable video also greys the button.
                if (CollectX2Shiny.activeSelf)
                {
                    if (IronSource.Agent.isRewardedVideoAvailable())
                    {
                        GameManager.DoHaptic(HapticTypes.LightImpact);
                        IronSource.Agent.showRewardedVideo();
                        buttonPressed = true;
                    }
                    else
                    {
                        OnAvailabilityChanged(false);
                    }
                }
            }
        }
	}

	public void OnSocialButtonPressed (string name)
	{
		switch (name)
		{
		case "FACEBOOK":

			StartCoroutine(OpenFacebookPage());

			break;

		case "INSTAGRAM":

			Application.OpenURL("https://www.instagram.com/examplestudio/");

			break;

		case "TWITTER":

			Application.OpenURL("https://twitter.com/examplestudio?lang=us");

			break;

        case "SHARE":

                GameManager.TheNativeShare.SetText("OMG! I scored " + TheGameManager.score + " points in Pilot Master ! Can you beat my score?\nhttps://play.google.com/store/apps/details?id=com.example.pilotmaster");

                GameManager.TheNativeShare.Share();

            break;

        }
        GameManager.DoHaptic(HapticTypes.LightImpact);
    }

    IEnumerator OpenFacebookPage()
    {

        Application.OpenURL("fb://page/000000000000000/");

        yield return new WaitForSeconds(0.5f);

        if (facebookAppOpened)
        {
            facebookAppOpened = false;
        }
        else {
            Application.OpenURL("https://www.facebook.com/examplestudio/");
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            facebookAppOpened = true;
        }
    }

	internal void UpdateTexts (int dollars, int exp, int lps) {

		// The "#,#" format gives an empty string for zero, hence the explicit "0"; 12500 becomes
		// "12,500". Each value fills a pair of texts.
		rewardTexts [0].text = (dollars == 0) ? "0" : dollars.ToString("#,#",CultureInfo.InvariantCulture);
		rewardTexts [1].text = rewardTexts [0].text;
		rewardTexts [2].text = (exp == 0) ? "0" : exp.ToString("#,#",CultureInfo.InvariantCulture);
		rewardTexts [3].text = rewardTexts [2].text;
		rewardTexts [4].text = lps.ToString();
		rewardTexts [5].text = rewardTexts [4].text;

        // On the match screen, the league point texts are hidden when none were earned.
        if(IsMatchReward && lps == 0)
        {
            rewardTexts[4].gameObject.SetActive(false);
            rewardTexts[5].gameObject.SetActive(false);
        }
	}

	void OnBackArrowPressed()
    {
        if (setTriggerShow)
        {
            Main_Menu_Animator.SetTrigger("Show");
        }

        TheGameManager.mainMenuHidden = false;

		Black_Screen_Animator.SetTrigger("SwitchToMainMenu");
	}

    public void OnVideoAdRewarded(bool adClosed)
    {
        if (gameObject.activeInHierarchy) {
            if (adClosed)
            {
                StartScene.INTERSTITIAL_TIMER = 0;
                // The score times the multiplier, cast to int after adding 0.5; a score of 340 at
                // x3 adds 1020.
                PlayerPrefs.SetInt("Dollars_Revenue", PlayerPrefs.GetInt("Dollars_Revenue", 0) + (int)(TheGameManager.score * collectMultiplier + .5f));

                StartScene.INTERSTITIAL_TIMER = 0;

                TheGameManager.StartNewLevel();
            }
        }
    }

	/// <summary>
	/// Also grants the multiplied reward when the video reports a reward as it closes;
	/// buttonPressed is cleared either way so the player can tap again after skipping.
	/// </summary>
	public void OnVideoClosed (bool rewarded) {

        if (gameObject.activeInHierarchy) {
            if (rewarded)
            {
                StartScene.INTERSTITIAL_TIMER = 0;

                PlayerPrefs.SetInt("Dollars_Revenue", PlayerPrefs.GetInt("Dollars_Revenue", 0) + (int)(TheGameManager.score * collectMultiplier + .5f));

                TheGameManager.StartNewLevel();

                StartScene.INTERSTITIAL_TIMER = 0;
            }

            buttonPressed = false;
        }
	}

	/// <summary>
	/// Colour index 1 means available and index 0 unavailable; the shiny's state is what
	/// OnCollectButtonPressed checks.
	/// </summary>
	public void OnAvailabilityChanged(bool available) {

        if (available)
        {
            CollectX2ButtonImage.color = CollectX2FinalColors[1];
            CollectX2Shiny.SetActive(true);
        }
        else {
            CollectX2ButtonImage.color = CollectX2FinalColors[0];
            CollectX2Shiny.SetActive(false);
        }
	}

    /// <summary>
    /// A failed ad greys the button and reopens taps so the plain collect still works.
    /// </summary>
    public void OnVideoAdFailed()
    {
        OnAvailabilityChanged(false);
        buttonPressed = false;
    }
}
