/*
 * Runs the rockets tab of the shop: one row of tiles per page, with unlock state under
 * "Rocket_i_Unlocked", the chosen rocket under "Active_Rocket" and money in
 * GameManager.Final_Dollars, mirrored to "Dollars". Start builds the tile lists and calls
 * Initialize, which redraws everything from the saved prefs. OnPointerUp routes the UI buttons:
 * BUY unlocks the selected rocket for twice the page price, while BUY_RANDOM pays the page price
 * and spins RandomUnlock over the locked tiles. Update turns horizontal drags into page switches,
 * and the reward-video callbacks add money and call Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Globalization;
using com.telbetor.neutral;

public class RocketsShop : MonoBehaviour, MyVideoRewardListener
{

    /// <summary>
    /// Tiles are numbered page * ROCKET_COUNT + slot; with PAGE_COUNT 1 only tiles 0–8 exist.
    /// </summary>
    private const int PAGE_COUNT = 1, ROCKET_COUNT = 9;

    /// <summary>
    /// Indexed by page. A random unlock costs this price; a direct buy costs twice it.
    /// </summary>
    public int[] Page_Prices;

    public AudioClip HardClick, SoftClick, BuySound, SpinSound;

    public Transform Rocket_Preview, pagesParent;
    public Image[] DotImages;
    /// <summary>
    /// Index 1 marks the current page dot, index 0 marks the others.
    /// </summary>
    public Color[] DotColors;

    /// <summary>
    /// Slots used below: 1 marks the planes shop, 2 the random buy and 3 (Shinys only) the watch-ad
    /// button; Shinys 4 and Attentions 3 mark the direct buy.
    /// </summary>
    public GameObject[] Attentions, Shinys;

    public Text[] BuyButtonTexts, BuyButtonTexts2;
    public Image BuyButtonImage, BuyButton3Image;
    /// <summary>
    /// Index 0 is the greyed state, 1 an affordable buy, 2 an available ad.
    /// </summary>
    public Color[] BuyButtonColors;

    public Text DollarsText;
    public Shop MainMenuShop;
    public LeagueBar TheLeagueBar;
    public RewardVideoAdapter TheRewardVideoAdapter;

    public ParticleSystem ConfettiSystem;
    public Animator Main_Menu_Animator;
    public Animator Black_Screen_Animator;

    public GameManager TheGameManager;
    public PlanesShop Planes_Shop;

    private Image[] TileBackgrounds;
    /// <summary>
    /// Index 0 is locked, 1 unlocked, 2 the tile lit during the random spin.
    /// </summary>
    public Color[] TileBackgroundColors;
    private Image[] TileFrames;
    /// <summary>
    /// Index 1 frames a selected unlocked rocket, index 0 a selected locked one.
    /// </summary>
    public Color[] TileFrameColors;

    public Animator BuyButtonAnimator;
    public Image WatchAdButtonImage;
    public Animator WatchAdAnimator;

    private Vector2 touchStartPos;
    private Vector2 currentTouchPos;
    private bool currentTouching;

    private AudioSource mAudioSource;
    private Animator mAnimator;
    private int currentActivePageIndex;
    /// <summary>
    /// True while SwitchPageIndex animates; blocks new swipes and all OnPointerUp buttons.
    /// </summary>
    private bool currentPageSwitching;
    private int currentSelectedRocketNumber;
    /// <summary>
    /// Starts true so the first OnEnable does the full shop setup.
    /// </summary>
    internal bool currentSwitchedToShop = true;
    /// <summary>
    /// randomUnlockActive blocks input for the whole RandomUnlock run; backArrowPressed stops a
    /// second back press until OnEnable clears it.
    /// </summary>
    internal bool startCalled, backArrowPressed, randomUnlockActive, anyRocketUnlockable;
    /// <summary>
    /// Set only by CheckCurrentSelectedRocketBuyable; gates the BUY button.
    /// </summary>
    private bool rocketBuyable;

    internal void Start()
    {
        this.mAudioSource = this.GetComponent<AudioSource>();
        this.mAnimator = this.GetComponent<Animator>();

        //Initializing Background And Frame Image Arrays
        this.TileBackgrounds = new Image[RocketsShop.ROCKET_COUNT];
        this.TileFrames = new Image[this.TileBackgrounds.Length];
        int index = 0;
        // Fills the arrays in hierarchy order, page by page, so index matches rocket number. Each
        // tile is a direct child of a page, and the total must not exceed ROCKET_COUNT.
        foreach (Transform parent in this.pagesParent)
        {
            foreach (Transform child in parent)
            {
                this.TileBackgrounds[index] = child.GetComponent<Image>();
                //The Tile Frame is always the First Child
                this.TileFrames[index] = child.GetChild(0).GetComponent<Image>();
                ++index;
            }
        }

        // Must follow the array setup, because Initialize colours TileBackgrounds and TileFrames
        // by index.
        this.Initialize();

        // Add Video Listener
        this.TheRewardVideoAdapter.rewardListeners.Add(this);
        // Listening starts only now, so the current ad state is read once directly.
        this.OnAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());

        // OnEnable runs before Start on the first enable; this flag lets later enables refresh
        // money and ad state that Start has already set.
        this.startCalled = true;
    }

    private void OnDestroy()
    {
        // Removes the listener added in Start so the adapter keeps no reference to a destroyed
        // shop.
        this.TheRewardVideoAdapter.rewardListeners.Remove(this);
    }

    private void OnEnable()
    {
        // GameManager sets currentSwitchedToShop each time the shop or its Rockets tab opens; it is
        // cleared below, so other enables just reset touch state.
        if (this.currentSwitchedToShop)
        {
            if (this.startCalled)
            {
                this.DollarsText.text = GameManager.Final_Dollars > 0 ? GameManager.Final_Dollars.ToString("#,#", CultureInfo.InvariantCulture) : "0";
                this.backArrowPressed = false;
                this.OnAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());
            }

            this.Shinys[0].SetActive(false);
            this.Attentions[0].SetActive(false);

            // Fires the transition only while the planes shop's flag is clear, then sets that
            // flag.
            if (!this.Planes_Shop.blackScreenTriggered)
            {
                this.Black_Screen_Animator.SetTrigger("SwitchToShop");
                this.Planes_Shop.blackScreenTriggered = true;
            }
            this.currentSwitchedToShop = false;

            // Refresh reads this flag, so it is updated first.
            this.anyRocketUnlockable = this.IsRocketAvailable(false, true) > 0;
            this.Refresh(true);
        }

        this.currentTouching = false;
    }

    private void Initialize()
    {
        this.currentSelectedRocketNumber = PlayerPrefs.GetInt("Active_Rocket", 0);
        // Example: saved rocket 5 gives 5 / 9 = page 0; rocket 10 would give page 1.
        this.currentActivePageIndex = this.currentSelectedRocketNumber / RocketsShop.ROCKET_COUNT;
        // Pages sit 765 units apart, so page 1 is at x = -765.
        this.pagesParent.localPosition = new Vector2(this.currentActivePageIndex * -765f, 0f);

        for (int i = 0; i < this.DotImages.Length; ++i)
        {
            if (i == this.currentActivePageIndex)
            {
                this.DotImages[i].color = this.DotColors[1];
            }
            else
            {
                this.DotImages[i].color = this.DotColors[0];
            }
        }

        for (int i = 0; i < RocketsShop.ROCKET_COUNT; ++i)
        {
            // Unlocked tiles get background colour 1 and locked ones colour 0; this also clears
            // the spin highlight left by RandomUnlock.
            bool unlocked = PlayerPrefs.GetInt("Rocket_" + i + "_Unlocked", 0) == 1;
            bool isTileSelected = i == this.currentSelectedRocketNumber;

            if (unlocked)
            {
                this.TileBackgrounds[i].color = this.TileBackgroundColors[1];
            }
            else {
                this.TileBackgrounds[i].color = this.TileBackgroundColors[0];
            }

            if (isTileSelected)
            {
                this.TileFrames[i].color = this.TileFrameColors[1];
                this.TileFrames[i].enabled = true;
            }
            else {
                this.TileFrames[i].enabled = false;
            }
        }

        // Preview children are ordered like rocket numbers; only the selected one stays active.
        int c = 0;
        foreach (Transform r in this.Rocket_Preview)
        {
            if (currentSelectedRocketNumber == c)
            {
                r.gameObject.SetActive(true);
            }
            else {
                r.gameObject.SetActive(false);
            }
            c++;
        }

        this.BuyButtonTexts[0].text = this.Page_Prices[this.currentActivePageIndex]
            .ToString("#,#", CultureInfo.InvariantCulture) + "$";
        this.BuyButtonTexts[1].text = this.BuyButtonTexts[0].text;

        this.anyRocketUnlockable = this.IsRocketAvailable(false, true) > 0;
        this.Refresh(false);

        // The "#,#" format writes 0 as an empty string, so zero and negative balances show "0".
        this.DollarsText.text = GameManager.Final_Dollars > 0 ? GameManager.Final_Dollars.ToString("#,#", CultureInfo.InvariantCulture) : "0";
    }

    /// <summary>
    /// Counts locked rockets, but returns 0 whenever the relevant page price can't be paid. With
    /// fullCount false it returns 1 at the first locked rocket found. onlyCurrentSite scans the
    /// current page against its price; otherwise page 0 and Page_Prices[0] are used.
    /// </summary>
    internal int IsRocketAvailable(bool fullCount, bool onlyCurrentSite)
    {
        int unlockableCount = 0;
        if (onlyCurrentSite)
        {
            if (GameManager.Final_Dollars < this.Page_Prices[this.currentActivePageIndex]) return 0;
            for (int i = RocketsShop.ROCKET_COUNT * this.currentActivePageIndex; i < RocketsShop.ROCKET_COUNT * this.currentActivePageIndex + RocketsShop.ROCKET_COUNT; ++i)
            {
                if (PlayerPrefs.GetInt("Rocket_" + i + "_Unlocked", 0) == 0)
                {
                    ++unlockableCount;
                    if (!fullCount) return unlockableCount;
                }
            }
        }
        else {
            if (GameManager.Final_Dollars < this.Page_Prices[0]) return 0;
            for (int i = 0; i < RocketsShop.ROCKET_COUNT; ++i)
            {
                if (PlayerPrefs.GetInt("Rocket_" + i + "_Unlocked", 0) == 0)
                {
                    ++unlockableCount;
                    if (!fullCount) return unlockableCount;
                }
            }
        }
        return unlockableCount;
    }

    /// <summary>
    /// Example: Page_Prices[0] = 1000 labels the button "Buy 2,000$" and makes it buyable once
    /// Final_Dollars reaches 2000.
    /// </summary>
    private void CheckCurrentSelectedRocketBuyable(bool currentSwitchedToShop)
    {
        this.BuyButtonTexts2[0].text = "Buy " + (this.Page_Prices[0] * 2).ToString("#,#", CultureInfo.InvariantCulture) + "$";
        this.BuyButtonTexts2[1].text = this.BuyButtonTexts2[0].text;
        // An owned rocket can't be bought, so the button is hidden and BUY does nothing.
        if (PlayerPrefs.GetInt("Rocket_" + this.currentSelectedRocketNumber + "_Unlocked", 0) == 1)
        {
            this.BuyButtonAnimator.gameObject.SetActive(false);
            this.rocketBuyable = false;
            return;
        }
        else if (!this.BuyButtonAnimator.gameObject.activeSelf)
        {
            // When the shop has just been opened, the button pops in after 0.4 s through
            // ActivateBuyButtonDelayed; otherwise it pops in at once.
            if (currentSwitchedToShop)
            {
                this.Invoke("ActivateBuyButtonDelayed", 0.4f);
            }
            else
            {
                this.BuyButtonAnimator.gameObject.SetActive(true);
                this.BuyButtonAnimator.SetTrigger("PlopIn");
            }
        }

        if (GameManager.Final_Dollars < this.Page_Prices[0] * 2)
        {
            this.BuyButton3Image.color = BuyButtonColors[0];
            this.Shinys[4].SetActive(false);
            this.Attentions[3].SetActive(false);
            this.rocketBuyable = false;
        }
        else {
            this.BuyButton3Image.color = BuyButtonColors[1];
            this.Shinys[4].SetActive(true);
            this.Attentions[3].SetActive(true);
            this.rocketBuyable = true;
        }
    }

    private void ActivateBuyButtonDelayed()
    {
        this.BuyButtonAnimator.gameObject.SetActive(true);
        this.BuyButtonAnimator.SetTrigger("PlopIn");
    }

    private void Update()
    {
        // All touch input is ignored while the random spin runs.
        if (this.randomUnlockActive) return;

        if (!this.currentTouching && Input.GetMouseButtonDown(0))
        {
            this.touchStartPos = Input.mousePosition;
            // Mouse coordinates are scaled by the screen size over 750×1334 before comparing
            // against the 60-unit swipe distance.
            this.touchStartPos.x *= Screen.width / 750f;
            this.touchStartPos.y *= Screen.height / 1334f;
            this.currentTouching = true;
        }

        if (this.currentTouching)
        {
            if (Input.GetMouseButtonUp(0))
            {
                this.currentTouching = false;
            }
            else
            {
                currentTouchPos = Input.mousePosition;
                currentTouchPos.x *= Screen.width / 750f;
                currentTouchPos.y *= Screen.height / 1334f;
                // A drag of more than 60 units to the right goes to the previous page. Example:
                // start x 100, current 161.
                if (touchStartPos.x < currentTouchPos.x - 60f)
                {
                    this.ExecuteSwitch(true);
                    // Resetting the start point lets one long drag trigger one switch per 60
                    // units, though ExecuteSwitch ignores requests while a switch is running.
                    this.touchStartPos = Input.mousePosition;
                    this.touchStartPos.x *= Screen.width / 750f;
                    this.touchStartPos.y *= Screen.height / 1334f;
                }
                else if (touchStartPos.x > currentTouchPos.x + 60f)
                {
                    this.ExecuteSwitch(false);
                    this.touchStartPos = Input.mousePosition;
                    this.touchStartPos.x *= Screen.width / 750f;
                    this.touchStartPos.y *= Screen.height / 1334f;
                }
            }
        }
    }


    public void OnPointerUp(string name)
    {
        // Buttons are ignored during a page slide or while this component is disabled.
        if (this.currentPageSwitching || !this.enabled)
        {
            return;
        }
        switch (name)
        {
            case "ARROW_BACK":
                if (this.randomUnlockActive || this.backArrowPressed) break;
                this.mAudioSource.PlayOneShot(this.SoftClick);
                this.mAnimator.SetTrigger("Hide");
                // Waits 0.5 s for the Hide animation before the main menu is shown.
                this.Invoke("OnBackArrowPressed", 0.5f);
                GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                if (BuyButtonAnimator.gameObject.activeSelf)
                {
                    this.BuyButtonAnimator.SetTrigger("PlopOut");
                }
                this.backArrowPressed = true;
                break;

            case "BUY":
                if (!this.randomUnlockActive && this.rocketBuyable)
                {
                    PlayerPrefs.SetInt("Active_Rocket", this.currentSelectedRocketNumber);
                    PlayerPrefs.SetInt("Rocket_" + this.currentSelectedRocketNumber + "_Unlocked", 1);
                    // Subtracts twice the current page price and writes the new balance to both
                    // GameManager and PlayerPrefs in one step.
                    PlayerPrefs.SetInt("Dollars", GameManager.Final_Dollars = GameManager.Final_Dollars - this.Page_Prices[this.currentActivePageIndex] * 2);

                    this.DollarsText.text = GameManager.Final_Dollars > 0 ? GameManager.Final_Dollars.ToString("#,#", CultureInfo.InvariantCulture) : "0";

                    this.TheGameManager.OnEverythingBuyed(false, false);

                    GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.HeavyImpact);
                    this.mAudioSource.PlayOneShot(this.BuySound);
                    this.ConfettiSystem.Play();

                    this.currentTouching = false;

                    // Rebuilds tiles, frames, preview, labels and button states from the prefs
                    // just saved.
                    this.Initialize();
                }
                else if (!this.randomUnlockActive)
                {
                    // Nudges the watch-ad button when the rocket can't be bought here.
                    this.WatchAdAnimator.SetTrigger("Jump");
                }
                break;
			
            case "BUY_RANDOM":
                if (this.enabled && !this.randomUnlockActive && this.anyRocketUnlockable)
                {
                    // Set before anything else so Update, the back arrow and the other buttons
                    // stay locked until RandomUnlock clears it.
                    this.randomUnlockActive = true;

                    // The random unlock costs one page price, half of a direct buy.
                    PlayerPrefs.SetInt("Dollars", GameManager.Final_Dollars = GameManager.Final_Dollars - this.Page_Prices[this.currentActivePageIndex]);

                    this.DollarsText.text = GameManager.Final_Dollars > 0 ? GameManager.Final_Dollars.ToString("#,#", CultureInfo.InvariantCulture) : "0";

                    this.Shinys[1].SetActive(false);
                    this.Attentions[1].SetActive(false);

                    this.Shinys[2].SetActive(false);
                    this.BuyButtonImage.color = this.BuyButtonColors[0];
                    this.Attentions[2].SetActive(false);

                    // Hidden until Initialize at the end of RandomUnlock re-runs the buy check.
                    this.BuyButtonAnimator.gameObject.SetActive(false);

                    this.mAudioSource.PlayOneShot(this.SoftClick);
                    GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
					
                    this.currentTouching = false;
                    this.StartCoroutine(this.RandomUnlock());
                }
                else if (this.enabled && !this.randomUnlockActive)
                {
                    this.WatchAdAnimator.SetTrigger("Jump");
                }
                break;
			
            case "WATCH_AD":
                if (!this.enabled) break;
		// The adapter is reset before each attempt; an unavailable ad greys the button instead of
		// showing.
		this.TheRewardVideoAdapter.ResetState();
		
		if (IronSource.Agent.isRewardedVideoAvailable ()) 
		{
                    GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                    IronSource.Agent.showRewardedVideo ();
                }
		else 
		{
                    this.OnAvailabilityChanged(false);
		}
                break;
			
            // Button names count from 1; rocket numbers count from 0.
            case "Rocket_1":
                this.OnRocketSelected(0); break;
            case "Rocket_2":
                this.OnRocketSelected(1); break;
            case "Rocket_3":
                this.OnRocketSelected(2); break;
            case "Rocket_4":
                this.OnRocketSelected(3); break;
            case "Rocket_5":
                this.OnRocketSelected(4); break;
            case "Rocket_6":
                this.OnRocketSelected(5); break;
            case "Rocket_7":
                this.OnRocketSelected(6); break;
            case "Rocket_8":
                this.OnRocketSelected(7); break;
            case "Rocket_9":
                this.OnRocketSelected(8); break;
        }
    }

    private void OnBackArrowPressed()
    {
        this.Main_Menu_Animator.SetTrigger("Show");
        // Reopens the main menu state on GameManager after the shop's Hide animation.
        TheGameManager.mainMenuHidden = false;
		this.TheGameManager.coinsCollectInsideMainMenu = true;
        this.Black_Screen_Animator.SetTrigger("SwitchToMainMenu");
    }

    /// <summary>
    /// With refresh true, the same rocket is processed again silently (no click sound).
    /// </summary>
    private void OnRocketSelected(int rocketNumber, bool refresh = false)
    {
        bool rocketUnlocked = PlayerPrefs.GetInt("Rocket_" + rocketNumber + "_Unlocked", 0) == 1;

        if (rocketNumber == this.currentSelectedRocketNumber && !refresh)
        {
            return;
        }

        GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
        this.TileFrames[this.currentSelectedRocketNumber].enabled = false;
        // Only an unlocked rocket becomes the saved active rocket. A locked one is framed in
        // colour 0 and previewed, while the saved choice stays unchanged.
        if (rocketUnlocked)
        {
            this.TileFrames[rocketNumber].color = this.TileFrameColors[1];
            this.TileFrames[rocketNumber].enabled = true;
            PlayerPrefs.SetInt("Active_Rocket", rocketNumber);
        }
        else
        {
            this.TileFrames[rocketNumber].color = this.TileFrameColors[0];
            this.TileFrames[rocketNumber].enabled = true;
        }

        if (!refresh)
        {
            this.mAudioSource.PlayOneShot(this.HardClick);
        }

        // Preview children are indexed by rocket number, like the tile arrays.
        this.Rocket_Preview.GetChild(this.currentSelectedRocketNumber).gameObject.SetActive(false);
        this.Rocket_Preview.GetChild(rocketNumber).gameObject.SetActive(true);

        this.currentSelectedRocketNumber = rocketNumber;
        this.CheckCurrentSelectedRocketBuyable(false);
    }

    private void ExecuteSwitch(bool left)
    {
        if (left)
        {
            // left moves to a lower page index, so it is bounded by 0 and the right move by
            // PAGE_COUNT - 1; with PAGE_COUNT 1 neither bound passes.
            if (!this.currentPageSwitching && this.currentActivePageIndex - 1 >= 0)
            {
                this.currentPageSwitching = true;
                GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                this.StartCoroutine(this.SwitchPageIndex(true));
            }
        }
        else if (!this.currentPageSwitching && this.currentActivePageIndex + 1 <= RocketsShop.PAGE_COUNT - 1)
        {
            this.currentPageSwitching = true;
            GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
            this.StartCoroutine(this.SwitchPageIndex(false));
        }
    }

    /// <summary>
    /// Callers update anyRocketUnlockable before calling, because the random-buy button is coloured
    /// from it.
    /// </summary>
    internal void Refresh(bool currentSwitchedToShop)
    {
        this.BuyButtonTexts[0].text = this.Page_Prices[this.currentActivePageIndex].ToString("#,#", CultureInfo.InvariantCulture) + "$";
        this.BuyButtonTexts[1].text = this.BuyButtonTexts[0].text;

        this.BuyButtonImage.color = this.anyRocketUnlockable ? this.BuyButtonColors[1] : this.BuyButtonColors[0];
        if (this.anyRocketUnlockable)
        {
            this.Attentions[2].SetActive(true);
            this.Shinys[2].SetActive(true);
        }
        else {
            this.Attentions[2].SetActive(false);
            this.Shinys[2].SetActive(false);
        }

        this.Shinys[0].SetActive(false);
        this.Attentions[0].SetActive(false);

        // The planes-shop hint is lit when any plane can be bought.
        this.Shinys[1].SetActive(this.Planes_Shop.IsPlaneAvailable(false, false, false, false, -1) > 0);
        // Follows the shiny's activeInHierarchy, so it also stays off when the shiny's parent is
        // inactive.
        this.Attentions[1].SetActive(this.Shinys[1].activeInHierarchy);

        this.CheckCurrentSelectedRocketBuyable(currentSwitchedToShop);
    }


    private IEnumerator SwitchPageIndex(bool left)
    {
        WaitForEndOfFrame wfeof = new WaitForEndOfFrame();

        float startPosX = this.currentActivePageIndex * -765f;
        // The index changes before the slide so Refresh and the dots already show the new page.
        this.currentActivePageIndex += left ? -1 : 1;
        float finalPosX = this.currentActivePageIndex * -765f;
        float lerpTimer = 0f;

        this.anyRocketUnlockable = this.IsRocketAvailable(false, true) > 0;
        this.Refresh(false);

        for (int i = 0; i < this.DotImages.Length; ++i)
        {
            if (i == this.currentActivePageIndex)
            {
                this.DotImages[i].color = this.DotColors[1];
            }
            else
            {
                this.DotImages[i].color = this.DotColors[0];
            }
        }

        // Mathf.Lerp clamps t at 1, so the position lands exactly on finalPosX after about 1/3 s
        // and the loop ends. Example: 0.1 s into 0→-765 gives t 0.3 and x -229.5.
        while (this.pagesParent.localPosition.x != finalPosX)
        {
            this.pagesParent.localPosition = new Vector2(Mathf.Lerp(startPosX, finalPosX, 
                lerpTimer = lerpTimer + Time.deltaTime * 3f), 0f);
            yield return wfeof;
        }

        this.currentPageSwitching = false;
    }

    /// <summary>
    /// Relies on the caller having checked anyRocketUnlockable, so at least one locked tile exists
    /// on the page.
    /// </summary>
    private IEnumerator RandomUnlock()
    {
        this.mAudioSource.clip = this.SpinSound;
        this.mAudioSource.Play();
        int unlockableCount = 0; int[] tempUnlockableRockets = new int[RocketsShop.ROCKET_COUNT];
        int tempIndex = 0;
        // Locked tiles of the current page are gathered with -1 marking owned ones, then packed
        // into an array of exactly the locked tiles.
        for (int i = RocketsShop.ROCKET_COUNT * this.currentActivePageIndex; i < RocketsShop.ROCKET_COUNT * this.currentActivePageIndex + RocketsShop.ROCKET_COUNT; ++i)
        {
            if (PlayerPrefs.GetInt("Rocket_" + i + "_Unlocked", 0) == 0)
            {
                ++unlockableCount;
                tempUnlockableRockets[tempIndex++] = i;
            }
            else
            {
                tempUnlockableRockets[tempIndex++] = -1;
            }
        }

        int[] finalUnlockableRocketTiles = new int[unlockableCount];
        
        tempIndex = 0;
        for (int i = 0; i < tempUnlockableRockets.Length; ++i)
        {
            if (tempUnlockableRockets[i] != -1) finalUnlockableRocketTiles[tempIndex++] = tempUnlockableRockets[i];
        }
        // The spin needs at least two candidates, because each step must pick a tile different
        // from the last.
        if (unlockableCount > 1)
        {
            float waitTime = 0.03f; int oldTileNumber = -1; int randomTile = -1;
            // Eighteen highlight steps, each wait 0.01 s longer, starting at 0.04 s: about 2.25 s
            // of slowing spin.
            for (int i = 0; i < RocketsShop.ROCKET_COUNT * 2; ++i)
            {
                do
                {
                    randomTile = UnityEngine.Random.Range(0, finalUnlockableRocketTiles.Length);
                    randomTile = finalUnlockableRocketTiles[randomTile];
                } while (oldTileNumber == randomTile);

                if (oldTileNumber != -1)
                {
                    // The previous tile returns to the locked colour; the last lit tile becomes
                    // the rocket that is unlocked.
                    this.TileBackgrounds[oldTileNumber].color = this.TileBackgroundColors[0];
                }
				
                oldTileNumber = randomTile;
                this.TileBackgrounds[randomTile].color = this.TileBackgroundColors[2];

                if (i < RocketsShop.ROCKET_COUNT * 2)
                {
                    GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                }

                waitTime += 0.01f;
                yield return new WaitForSeconds(waitTime);
            }
			
            this.currentSelectedRocketNumber = randomTile;
            PlayerPrefs.SetInt("Active_Rocket", this.currentSelectedRocketNumber);
            PlayerPrefs.SetInt("Rocket_" + this.currentSelectedRocketNumber + "_Unlocked", 1);

            this.TheGameManager.OnEverythingBuyed(false, false);

            GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.HeavyImpact);
            this.mAudioSource.Stop();
            this.mAudioSource.PlayOneShot(this.BuySound);
            this.ConfettiSystem.Play();

            // Initialize recolours every tile, including the one still lit from the spin.
            this.Initialize();
        }
        else {

            // With a single locked rocket it is unlocked at once, without a spin.
            this.currentSelectedRocketNumber = finalUnlockableRocketTiles[0];
            PlayerPrefs.SetInt("Active_Rocket", this.currentSelectedRocketNumber);
            PlayerPrefs.SetInt("Rocket_" + this.currentSelectedRocketNumber + "_Unlocked", 1);

            this.TheGameManager.OnEverythingBuyed(false, false);

            GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.HeavyImpact);
            this.mAudioSource.Stop();
            this.mAudioSource.PlayOneShot(this.BuySound);
            this.ConfettiSystem.Play();

            this.Initialize();
        }

        // Cleared only after Initialize, so input stays blocked for the whole unlock.
        this.randomUnlockActive = false;
    }

    public void OnVideoAdRewarded(bool adClosed)
    {
        // Rewards are applied only while this shop is enabled and active.
        if (this.enabled && this.gameObject.activeInHierarchy)
        {
            if (adClosed)
            {
                // The saved Dollars already hold the running Dollars_Reward that the coins are
                // still collecting, so the total is rebuilt from the Dollars before it.
                GameManager.Current_Dollars = PlayerPrefs.GetInt("Dollars", 0) - GameManager.Dollars_Reward;

                // Each reward adds 5000 to the running Dollars_Reward.
                GameManager.Dollars_Reward += 5000;

                // Example: saved Dollars 12000 and Dollars_Reward 5000 give Current 7000, reward
                // 10000, Final 17000.
                GameManager.Final_Dollars = GameManager.Current_Dollars + GameManager.Dollars_Reward;
                PlayerPrefs.SetInt("Dollars", GameManager.Final_Dollars);
                this.TheGameManager.CheckCoinsCollect();

                this.anyRocketUnlockable = this.IsRocketAvailable(false, true) > 0;
                this.Refresh(false);

                this.TheGameManager.OnEverythingBuyed(true, false);
                // Resets the interstitial timer after a reward.
                StartScene.INTERSTITIAL_TIMER = 0f;
                //Skip Timer
            }
        }
    }

    /// <summary>
    /// Applies the same reward as OnVideoAdRewarded, here gated on the rewarded flag.
    /// </summary>
    public void OnVideoClosed(bool rewarded)
    {
        if (this.enabled && this.gameObject.activeInHierarchy)
        {
            if (rewarded)
            {
                GameManager.Current_Dollars = PlayerPrefs.GetInt("Dollars", 0) - GameManager.Dollars_Reward;

                GameManager.Dollars_Reward += 5000;

                GameManager.Final_Dollars = GameManager.Current_Dollars + GameManager.Dollars_Reward;
                PlayerPrefs.SetInt("Dollars", GameManager.Final_Dollars);
                this.TheGameManager.CheckCoinsCollect();

                this.anyRocketUnlockable = this.IsRocketAvailable(false, true) > 0;
                this.Refresh(false);

                this.TheGameManager.OnEverythingBuyed(true, false);
                StartScene.INTERSTITIAL_TIMER = 0f;
                //Skip Timer
            }
        }
    }

    /// <summary>
    /// Shows the watch-ad button in colour 2 with its shiny when an ad can play, otherwise greyed
    /// in colour 0.
    /// </summary>
    public void OnAvailabilityChanged(bool available)
    {
        if (available == true)
        {
            WatchAdButtonImage.color = BuyButtonColors[2];
            Shinys[3].SetActive(true);
        }
        else
        {
            WatchAdButtonImage.color = BuyButtonColors[0];
            Shinys[3].SetActive(false);
        }
    }

    /// <summary>
    /// A failed ad greys the button the same way an unavailable one does.
    /// </summary>
    public void OnVideoAdFailed()
    {
        OnAvailabilityChanged(false);
    }
}
