/*
 * Runs a rocket shop screen of nine tiles where the player swipes between pages, taps a tile to
 * preview it and buys it with dollars. Ownership and the chosen rocket live in PlayerPrefs under
 * "Rocket_<index>_Unlocked" and "Active_Rocket" (both 0-based), with the balance under "Dollars".
 * Start gathers each tile's images from the page hierarchy, then Initialize paints tiles, frame,
 * preview model and dollar text from those prefs. OnPointerUp routes taps either to
 * OnRocketSelected or to the purchase path, which saves and calls Initialize again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using MoreMountains.NiceVibrations;

public class OldRockets : MonoBehaviour
{
    private const int PAGE_COUNT = 1;
    private const int ROCKET_COUNT = 9;

    /// <summary>
    /// 1-based; the 0-based index (number minus one) keys PlayerPrefs, tile arrays, prices and
    /// preview children.
    /// </summary>
    private int currentSelectedRocketNumber = 1;

    public int[] Rocket_Prices;

    public AudioClip HardClick, SoftClick, BuySound;

    public Transform Rocket_Preview;

    // Unlock rockets stuff
    public UnityEngine.UI.Image[] DotImages;
    public Color[] DotColors;
    public UnityEngine.UI.Text[] BuyButtonTexts;
    public UnityEngine.UI.Image BuyButtonImage;
    public Color[] BuyButtonColors;
    public GameObject RocketContent;
    public Text DollarsText;
    public GameObject[] Attentions;
    public GameObject[] Shinys;
    public Shop MainMenuShop;
    public PlanesShop Planes_Shop;
    public LeagueBar TheLeagueBar;
    public Text[] ClassNameTexts;
    public ShopRotation TheShopRotation;
    public ParticleSystem ConfettiSystem;
    public GameManager TheGameManager;

    private Image[] TileBackgrounds;

    public Color[] TileBackgroundColors;
    public Image[] TileFrames;
    public Color[] TileFrameColors;

    private Vector2 touchStartPos, currentTouchPos;
    private bool currentTouching;

    private AudioSource mAudioSource;
    private Animator mAnimator;
	public Transform pagesParent;
    private int currentActivePageIndex;
    private bool currentPageSwitching;

    private bool lockedByClass;

    void Start()
    {
        mAudioSource = GetComponent<AudioSource>();
        mAnimator = GetComponent<Animator>();
		
		TileBackgrounds = new Image[ROCKET_COUNT];
		
		// The public TileFrames is replaced here, so any inspector assignment is overwritten by
		// the frames found below.
		TileFrames = new Image[TileBackgrounds.Length];
		
		// Tiles are numbered across all pages in hierarchy order, and each tile's first child must
		// hold its frame Image; more than ROCKET_COUNT tiles would run past the arrays.
		int imageIndex = 0;
		foreach(Transform pageParent in pagesParent)
		{
			foreach(Transform pageChild in pageParent)
			{
				TileBackgrounds[imageIndex] = pageChild.GetComponent<Image>();
				TileFrames[imageIndex] = pageChild.GetChild(0).GetComponent<Image>();
				imageIndex++;
			}
		}

        Initialize();
    }

    private bool currentEnabled;
    /// <summary>
    /// When the planes shop flagged a switch here, this clears the first badge, plays SwitchToShop
    /// and clears the flag. currentEnabled is set only once the planes shop has started, and it
    /// makes the next OnRocketSelected skip its haptic. Resetting currentTouching drops a press
    /// held from before.
    /// </summary>
    void OnEnable()
    {

        if (Planes_Shop.currentSwitchedToShop)
        {
            if (Planes_Shop.startCalled)
            {
                currentEnabled = true;
                Planes_Shop.backArrowPressed = false;
            }

            Shinys[0].SetActive(false);
            Attentions[0].SetActive(false);
            Planes_Shop.Black_Screen_Animator.SetTrigger("SwitchToShop");
            Planes_Shop.currentSwitchedToShop = false;
        }
        currentTouching = false;
    }
    private void Initialize()
    {
        // The saved index is 0-based and defaults to 0, so a fresh player starts on rocket 1.
        currentSelectedRocketNumber =
            PlayerPrefs.GetInt("Active_Rocket", 0) + 1;

        // Nine tiles per page: rocket 10 would give page 1 and an x of -750; with nine rockets
        // this is always page 0 at x 0.
        currentActivePageIndex =
            ((currentSelectedRocketNumber - 1) / 9);
        pagesParent.localPosition =
            new Vector2(currentActivePageIndex * -750, 0);

        for (int i = 0; i < ROCKET_COUNT; i++)
        {
            bool archieved =
                PlayerPrefs.GetInt("Rocket_" + i + "_Unlocked", 0) == 1;

            bool selected =
                ((i + 1) == currentSelectedRocketNumber);

            if (archieved)
            {
                TileBackgrounds[i].color = TileBackgroundColors[1];
            }
            else
            {
                TileBackgrounds[i].color = TileBackgroundColors[0];
            }

            // Only the selected frame is switched on; other frames keep their state, and
            // OnRocketSelected turns the old one off.
            if (selected)
            {
                TileFrames[i].color = TileFrameColors[1];
                TileFrames[i].enabled = true;
            }
        }

        int rocketIndex = 0;
        // Preview children are in rocket order, so only the child at the selected index stays
        // active.
        foreach (Transform rocket in Rocket_Preview)
        {
            if ((currentSelectedRocketNumber - 1) == rocketIndex)
            {
                rocket.gameObject.SetActive(true);
            }
            else
            {
                rocket.gameObject.SetActive(false);
            }
            rocketIndex++;
        }

        // The "#,#" format gives an empty string for zero, hence the explicit "0"; 12345 shows as
        // "12,345" whatever the device culture.
        DollarsText.text =
            GameManager.Final_Dollars <= 0 ?
                "0" :
                GameManager.Final_Dollars.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Hides every badge, then walks indices 1 to 8 and badges each locked rocket that is
    /// affordable and meets its league score. The first rocket is never checked, and owned rockets
    /// are skipped. The walk stops at the first locked rocket that fails a test: if index 3 passes
    /// and index 4 is too expensive, only badge 2 lights. Returns whether any badge was shown.
    /// </summary>
    internal bool IsRocketAvailable()
    {
        bool hasNew = false;
        foreach (GameObject go in Attentions)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in Shinys)
        {
            go.SetActive(false);
        }

        for (int i = 1; i < ROCKET_COUNT; i++)
        {
            bool archieved = (PlayerPrefs.GetInt("Rocket_" + i + "_Unlocked", 0) == 1);

            if (!archieved)
            {
                if (GameManager.Final_Dollars < Rocket_Prices[i]) break;

                // League score floors: index 5 needs at least 0, 6 at least 300, 7 at least 900
                // and 8 at least 2001; OnRocketSelected uses the same ones.
                if ((i == 5 && TheLeagueBar.finalLPScore < 0)) break;
                if ((i == 6 && TheLeagueBar.finalLPScore < 300)) break;
                if ((i == 7 && TheLeagueBar.finalLPScore < 900)) break;
                if ((i == 8 && TheLeagueBar.finalLPScore < 2001)) break;

                Attentions[i - 1].SetActive(true);
                Shinys[i - 1].SetActive(true);
                hasNew = true;
            }
        }
        return hasNew;
    }

    void Update()
    {
        // Start and current points are both multiplied by Screen.width/750 and Screen.height/1334,
        // so the 60-unit swipe threshold is measured in the same scaled units.
        if (!currentTouching && (Input.GetMouseButtonDown(0)))
        {
            touchStartPos = Input.mousePosition;
            touchStartPos.x *= Screen.width / 750f;
            touchStartPos.y *= Screen.height / 1334f;
            currentTouching = true;
        }

        if (currentTouching)
        {
            if (Input.GetMouseButtonUp(0))
            {
                currentTouching = false;
                return;
            }

            currentTouchPos = Input.mousePosition;
            currentTouchPos.x *= Screen.width / 750f;
            currentTouchPos.y *= Screen.height / 1334f;

            // Dragging right by more than 60 goes to the previous page, and dragging left by more
            // than 60 goes to the next. The start point is reset after each switch, so a long drag
            // can flip one page per 60 units.
            if (touchStartPos.x < currentTouchPos.x - 60f)
            {
                ExecuteSwitch(left: true);
                touchStartPos = Input.mousePosition;
                touchStartPos.x *= Screen.width / 750f;
                touchStartPos.y *= Screen.height / 1334f;
            }
            else if (touchStartPos.x > currentTouchPos.x + 60f)
            {
                ExecuteSwitch(left: false);
                touchStartPos = Input.mousePosition;
                touchStartPos.x *= Screen.width / 750f;
                touchStartPos.y *= Screen.height / 1334f;
            }
        }
    }

    public void OnPointerUp(string name)
    {
        // Taps are ignored while a page slide is running, so a tile under a moving page is not
        // selected.
        if (currentPageSwitching)
            return;

        switch (name)
        {
            case "Rocket_1":
                OnRocketSelected(rocketNumber: 1);
                break;
            case "Rocket_2":
                OnRocketSelected(rocketNumber: 2);
                break;
            case "Rocket_3":
                OnRocketSelected(rocketNumber: 3);
                break;
            case "Rocket_4":
                OnRocketSelected(rocketNumber: 4);
                break;
            case "Rocket_5":
                OnRocketSelected(rocketNumber: 5);
                break;
            case "Rocket_6":
                OnRocketSelected(rocketNumber: 6);
                break;
            case "Rocket_7":
                OnRocketSelected(rocketNumber: 7);
                break;
            case "Rocket_8":
                OnRocketSelected(rocketNumber: 8);
                break;
            case "Rocket_9":
                OnRocketSelected(rocketNumber: 9);
                break;
            case "Rocket_10":
                OnRocketSelected(rocketNumber: 10);
                break;
            case "Rocket_11":
                OnRocketSelected(rocketNumber: 11);
                break;
            case "BUY":

                // Buying needs enough dollars for the selected rocket and no league class lock set
                // by the last OnRocketSelected.
                if (GameManager.Final_Dollars >= Rocket_Prices[currentSelectedRocketNumber - 1] && !lockedByClass)
                {
                    mAudioSource.PlayOneShot(BuySound);

                    PlayerPrefs.SetInt("Active_Rocket", currentSelectedRocketNumber - 1);
                    PlayerPrefs.SetInt("Rocket_" + (currentSelectedRocketNumber - 1) + "_Unlocked", 1);
                    // The -= lowers GameManager.Final_Dollars and passes the new total to
                    // PlayerPrefs in one step: 5000 with a price of 1200 stores 3200.
                    PlayerPrefs.SetInt("Dollars", GameManager.Final_Dollars -= Rocket_Prices[currentSelectedRocketNumber - 1]);

                    TheGameManager.OnEverythingBuyed(false, false);

                    // Initialize repaints tiles and dollar text from the prefs just written; the
                    // buy button is then hidden because the rocket is now owned.
                    Initialize();

                    BuyButtonTexts[0].transform.parent.gameObject.SetActive(false);

                    ConfettiSystem.Play();

                    GameManager.DoHaptic(HapticTypes.HeavyImpact);
                }
                break;
        }
    }

    private void OnRocketSelected(int rocketNumber, bool refresh = false)
    {
        bool archieved = (PlayerPrefs.GetInt("Rocket_" + (rocketNumber - 1) + "_Unlocked", 0) == 1);

        if (rocketNumber == currentSelectedRocketNumber && !refresh) return;

        // The first selection after OnEnable has set currentEnabled skips the light haptic and
        // clears the flag; later selections vibrate.
        if (!currentEnabled)
        {
            GameManager.DoHaptic(HapticTypes.LightImpact);
        }
        else
            currentEnabled = false;

        bool existsOrCanBuy = (archieved || GameManager.Final_Dollars >= Rocket_Prices[rocketNumber - 1]);
        lockedByClass = false;
        // Same league floors as IsRocketAvailable. A lock shows the class name in both texts,
        // coloured from ClassTextColors entries 1 to 4, and blocks buying in OnPointerUp.
        if ((rocketNumber - 1) == 5 && TheLeagueBar.finalLPScore < 0)
        {
            ClassNameTexts[0].text = "BRONZE Class";
            ClassNameTexts[1].text = "BRONZE Class";
            ClassNameTexts[1].color = TheLeagueBar.ClassTextColors[1];
            ClassNameTexts[0].transform.parent.gameObject.SetActive(true);
            lockedByClass = true;
        }
        else if ((rocketNumber - 1) == 6 && TheLeagueBar.finalLPScore < 300)
        {
            ClassNameTexts[0].text = "SILVER Class";
            ClassNameTexts[1].text = "SILVER Class";
            ClassNameTexts[1].color = TheLeagueBar.ClassTextColors[2];
            ClassNameTexts[0].transform.parent.gameObject.SetActive(true);
            lockedByClass = true;
        }
        else if ((rocketNumber - 1) == 7 && TheLeagueBar.finalLPScore < 900)
        {
            ClassNameTexts[0].text = "GOLD Class";
            ClassNameTexts[1].text = "GOLD Class";
            ClassNameTexts[1].color = TheLeagueBar.ClassTextColors[3];
            ClassNameTexts[0].transform.parent.gameObject.SetActive(true);
            lockedByClass = true;
        }
        else if ((rocketNumber - 1) == 8 && TheLeagueBar.finalLPScore < 2001)
        {
            ClassNameTexts[0].text = "DIAMOND Class";
            ClassNameTexts[1].text = "DIAMOND Class";
            ClassNameTexts[1].color = TheLeagueBar.ClassTextColors[4];
            ClassNameTexts[0].transform.parent.gameObject.SetActive(true);
            lockedByClass = true;
        }
        else
        {
            ClassNameTexts[0].transform.parent.gameObject.SetActive(false);
        }
        // Uses the old selection, so the previous frame goes off before the new one is lit;
        // currentSelectedRocketNumber changes only at the end because these lines need the old
        // value.
        TileFrames[currentSelectedRocketNumber - 1].enabled = false;

        if (archieved)
        {
            TileFrames[rocketNumber - 1].color = TileFrameColors[1];
            TileFrames[rocketNumber - 1].enabled = true;
            BuyButtonTexts[0].transform.parent.gameObject.SetActive(false);
            // Choosing an owned rocket makes it active at once; locked rockets are only previewed
            // and are not saved.
            PlayerPrefs.SetInt("Active_Rocket", rocketNumber - 1);
        }
        else
        {
            TileFrames[rocketNumber - 1].color = TileFrameColors[0];
            TileFrames[rocketNumber - 1].enabled = true;
            BuyButtonTexts[0].transform.parent.gameObject.SetActive(true);

            if (lockedByClass)
            {
                BuyButtonImage.color = BuyButtonColors[0];
                BuyButtonTexts[0].text = "";
                BuyButtonTexts[1].text = "";
            }
            else
            {
                if (existsOrCanBuy)
                    BuyButtonImage.color = BuyButtonColors[1];
                else
                    BuyButtonImage.color = BuyButtonColors[0];

                // Example: a price of 1500 reads "1,500$ Buy!"; a price of 0 formats as empty and
                // reads "$ Buy!".
                BuyButtonTexts[0].text =
                    Rocket_Prices[rocketNumber - 1].ToString("#,#", System.Globalization.CultureInfo.InvariantCulture) + "$ Buy!";

                BuyButtonTexts[1].text = BuyButtonTexts[0].text;
            }
        }

        if (!refresh)
            mAudioSource.PlayOneShot(HardClick);

        if (Rocket_Preview.GetChild(currentSelectedRocketNumber - 1).gameObject.activeSelf)
            Rocket_Preview.GetChild(currentSelectedRocketNumber - 1).gameObject.SetActive(false);

        if (!Rocket_Preview.GetChild(rocketNumber - 1).gameObject.activeSelf)
            Rocket_Preview.GetChild(rocketNumber - 1).gameObject.SetActive(true);

        TheShopRotation.Reset();

        currentSelectedRocketNumber = rocketNumber;
    }

    /// <summary>
    /// Left means the previous page. currentPageSwitching is set before the coroutine starts, so
    /// further swipes and taps are refused until SwitchPageIndex clears it.
    /// </summary>
    private void ExecuteSwitch(bool left)
    {
        if (left)
        {
            if (!currentPageSwitching)
            {
                if ((currentActivePageIndex - 1) >= 0)
                {
                    currentPageSwitching = true;
                    GameManager.DoHaptic(HapticTypes.LightImpact);
                    StartCoroutine(SwitchPageIndex(left: true));
                }
            }
        }
        else
        {
            if (!currentPageSwitching)
            {
                // With PAGE_COUNT of 1 no page index passes this test.
                if ((currentActivePageIndex + 1) <= PAGE_COUNT - 1)
                {
                    currentPageSwitching = true;
                    GameManager.DoHaptic(HapticTypes.LightImpact);
                    StartCoroutine(SwitchPageIndex(left: false));
                }
            }
        }
    }

    private IEnumerator SwitchPageIndex(bool left)
    {
        WaitForEndOfFrame wfeof = new WaitForEndOfFrame();

        float startPosX = currentActivePageIndex * -750;
        currentActivePageIndex += (left ? -1 : 1);
        float finalPosX = currentActivePageIndex * -750;

        float lerpTimer = 0;

        while (pagesParent.localPosition.x != finalPosX)
        {
            // Lerp time grows at three per second, so the slide takes about a third of a second;
            // Mathf.Lerp clamps past 1, so x lands exactly on finalPosX and the loop ends.
            lerpTimer += Time.deltaTime * 3;
            pagesParent.localPosition = new Vector2(Mathf.Lerp(startPosX, finalPosX, lerpTimer), 0);
            yield return wfeof;
        }

        // After the slide, the dot for the new page takes DotColors[1] and all others take
        // DotColors[0].
        for (int i = 0; i < DotImages.Length; i++)
        {
            if (i == currentActivePageIndex)
                DotImages[i].color = DotColors[1];
            else
                DotImages[i].color = DotColors[0];
        }
        currentPageSwitching = false;
    }   
}
