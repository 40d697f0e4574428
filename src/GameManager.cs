/*
 * Runs one scene of the game from the menu through a match to its results. Awake and Start read
 * saved progress from PlayerPrefs and lay out the screen. The loading timer or
 * OnTelbetorPromoFinished then opens the daily reward, the missions screen or the main menu, and
 * OnButtonClicked routes menu taps. The StartGame tap runs ShowTutorial's matchmaking wait, which
 * ends in StartGame; Update then counts the match down, moves the scripted bot scores and live top
 * three, and fires timed rockets at the player. OnGameOver builds the result chart and stores
 * experience, while ShowLevelProgress later turns that experience into levels and wheel spins.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameAnalyticsSDK;
using MoreMountains.NiceVibrations;
using Facebook.Unity;

/// <summary>
/// Keeps the scene references assigned in the inspector and the state of the current match. Across
/// the airplane arrays the player sits at index 0 and the bots at 1 and up.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives scene reloads; Start creates it only while it is still null.
    /// </summary>
    internal static NativeShare TheNativeShare;
    /// <summary>
    /// Only CITY makes Start switch on some of the CarRings.
    /// </summary>
    public MapType CurrentMapType = MapType.CITY;
    public enum MapType { CITY, KIDSROOM, FOREST, CASTLE};

    /// <summary>
    /// DateTime.MinValue marks the date as not yet read; OnNetTimeSuccessfullyReaded skips the
    /// daily reward logic while it holds that value.
    /// </summary>
    public DateTime CurrentDateTime = DateTime.MinValue;

    /// <summary>
    /// Index 0 is the player and 1 to 19 are bots; Start shuffles their positions and rotations but
    /// never their order in the array.
    /// </summary>
    public Transform[] Airplanes = new Transform[20];
    /// <summary>
    /// Filled by Start in the same order as Airplanes, so AirplanesComponents[i] always belongs to
    /// Airplanes[i].
    /// </summary>
    internal Airplane[] AirplanesComponents = new Airplane[20];
    public Vector3[] SpawnPositions = new Vector3[20];
    public Quaternion[] SpawnRotations = new Quaternion[20];

    public GameObject[] CarRings = new GameObject[5];

    const float UPDATE_BOT_SCORES_INTERVALL = 1f;
    /// <summary>
    /// The timer starts at -2.5 and has to pass 1, so the first bot score update comes 3.5 seconds
    /// into the match and later ones about once a second.
    /// </summary>
    float updateBotScoresTimer = -(UPDATE_BOT_SCORES_INTERVALL*2.5f); //To wait for results from bots

    /// <summary>
    /// Counts down from gameDuration to 0 during a match. It is also the clock that
    /// nextAutoRocketTime is compared against, so rocket times are expressed as remaining seconds.
    /// </summary>
    internal float timer = 60f;
    /// <summary>
    /// 60 seconds normally; Awake raises both this and timer to 90 on the very first launch.
    /// </summary>
    float gameDuration = 60f;
    float respawnInTimer = 4f;

    internal static bool HapticEngine = true;

    /// <summary>
    /// Dollars_Reward is the amount the coin-collect display adds, Current_Dollars the balance
    /// before it, and Final_Dollars their sum, which is what gets saved under "Dollars".
    /// </summary>
    internal static int Dollars_Reward = 0;
    internal static int Current_Dollars = 0;
    internal static int Final_Dollars = 0;

    internal int matchCounter = 0;

    public Material[] Skyboxes;

    Aim playerAim;

    public Transform[] Ring_Spawnpositions;
    public Transform[] Rings = new Transform[17];
    public BulletPool TheRocketPool;
    public BulletPool TheBulletPool;
    public Transform AutoRocketTransform;
    public Rigidbody PlayerRigidbody;

    public Animator Main_Menu_Animator;
    public GameObject[] Attentions;
    public GameObject[] Shinys;
    public RectTransform ArrowUpgradePopup;
    public PlanesShop Planes_Shop;
    public GameObject Planes_Content;
    public RocketsShop Rockets_Shop;
    public GameObject Rockets_Content;
    public GameObject MenuSettings;
    public Shop UpgradesShop;
    public GameObject Missions;
    public MissionReward MatchReward;
    public RectTransform BarsParent;
    public RectTransform SettingsButton;
    public RectTransform TelbeTorsSquarePromo;
    public RectTransform iPhoneXHelperMainMenuButtons;
    public RectTransform MenuRectTransform;
    public CanvasScaler OverlayCanvas;
    public CanvasScaler ShopCanvas;

    public Animator BlackController;
    public Animator WhiteSplashController;

    public GameObject Crosshair;
    public GameObject CrosshairCrone;

    public Text[] BotLevelTexts;
    public Text ScoreText;
    public Text[] FirstRankTexts;
    public Text[] SecondRankTexts;
    public Text[] ThirdRankTexts;
    public GameObject[] ScoreTimerBG;
    public RectTransform ScorePoints;
    public Animator[] ScorePointAnimators;
    public Text[] ScorePointTexts;
    public Text TimerText;
    /// <summary>
    /// botNames[i] belongs to AirplanesComponents[i + 1], so the 19 entries cover every bot.
    /// </summary>
    string[] botNames = new string[19];
    /// <summary>
    /// Sorted from highest to lowest by GenerateBotFinalScores; entry i is the end-of-match target
    /// of bot i + 1, so bot 1 always aims highest.
    /// </summary>
    int[] botFinalScores = new int[19]; //interval zwischen 1000 und 6K

    public Animator Last5SecondAnimator;
    public Text Last5SecondText;
    public RectTransform StartGameButton;
    public RectTransform UpgradesMenu;
    public Text KilledByText;
    public Text RespawnInText;

    public GameObject Stars;

    public Text[] RankTexts;
    public Text RankText;
    public GameObject Chart;
    public Animator ChartController;
    public Text[] RowTexts;
    public Text[] RowScores;
    public Text[] RowLevels;

    /// <summary>
    /// Green tint used for the player's own row in the result chart and for their slot in the live
    /// top three.
    /// </summary>
    Color chartPlayerColor = new Color(0.498f, 1f, 0.666f, 1f);

    public GameObject Names;

    public InputField NameField;

    public Text SearchText;
    public Text PointsText;

    public GameObject Tutorial;

    public GameObject DailyReward;
    public Animator DailyRewardBlackAnimator;

    public Image TargetWarningImageLeft;
    public Image TargetWarningImageRight;
    public Text WarningTextLeft;
    public Text WarningTextRight;
    public Animator DodgedAnimator;

    public Animator RankController;

    public GameObject ConfettiSystem;

    public CoinsCollectParent TheCoinsCollectParent;

    public RectTransform ShopDollarsBackgroundDummy;
    public RectTransform MainMenuDollarsBackgroundDummy;

    internal bool coinsCollectInsideMainMenu = true;

    public Sound TheSound;
    public Haptic TheHaptic;

    public Transform iPhoneXShopHelper;
    public Transform Preview_Noise;
    public Transform Rainbow_Confetti;
    public RectTransform Plane_Preview;
    public RectTransform Rocket_Preview;
    public RectTransform ShopBackground;
    public RectTransform BuyButton;

    public Animator WheelOfFortuneAnimator;
    public Animator GUIWheelFortuneAnimator;
    public RectTransform SpinButtonInside;
    public Text SpinButtonText;

    public LeagueBar TheLeagueBar;

    public Missions TheMissions;

    public Animator LevelBarAnimator;
    public Animator LevelTextAnimator;
    public Image LevelImageBar;
    public Text LevelText;
    public Text LevelProgressText;
    public Animator LevelUpAnimator;
    public Animator ExpAnimator;
    public Text[] ExpTexts;

    public Mesh[] RocketMeshes;
    public Material[] RocketMaterials;
    public GameObject Walls;

    public Color rocketChaseStart;
    public Color rocketChaseFinal;
    /// <summary>
    /// Counts rockets currently chasing the player. chasingRocket keeps only the latest one, and
    /// Update and OnBarrelRoll read its lerpTimer.
    /// </summary>
    int rocketsChasePlayer = 0;
    Bullet chasingRocket;

    /// <summary>
    /// Handle of the running ShowLevelProgress coroutine; StartLevelProgress stops it before
    /// starting a new one, and the coroutine sets it back to null when it ends.
    /// </summary>
    Coroutine LevelProgress;

    public GameObject Loading_Bar;
    public GameObject Loading_Content;

    /// <summary>
    /// When this is true at the 2.2 second mark, LoadingScreenTimer does not call
    /// OnTelbetorPromoFinished itself.
    /// </summary>
    internal bool promoSuccessfullyLoaded = false;

    /// <summary>
    /// Static, so Awake resets it for every scene load; StartGame sets it, and
    /// OnNetTimeSuccessfullyReaded skips the daily reward date check while it is true.
    /// </summary>
    internal static bool GameRunning = false;

    /// <summary>
    /// Gates the GameAnalytics progression events and the Facebook activation in
    /// OnApplicationPause.
    /// </summary>
    internal static bool gdprAccepted = false;
    internal static bool gdprSetted = false;

    /// <summary>
    /// 0 means the planes tab is open and 1 the rockets tab; the tab cases in OnButtonClicked do
    /// nothing when the tab is already open.
    /// </summary>
    int currentShopIndex = 0;
    public GameObject Shop_Planes_Frame;
    public GameObject Shop_Rocket_Frame;

    #region Awake
    void Awake()
    {
        // Width divided by height, so portrait screens give values below 1. For example a 3:4
        // tablet gives 0.75 and both canvases match height; a 9:19.5 phone gives about 0.46 and
        // gets the tall-screen menu offset and coin target positions; a 9:16 phone at 0.5625 keeps
        // the defaults.
        float aspectRatio = (float)Screen.width / Screen.height;

        if(aspectRatio > 0.57f)
        {
            OverlayCanvas.matchWidthOrHeight = 1f;
            ShopCanvas.matchWidthOrHeight = 1f;
        }
        else if(aspectRatio < 0.5f)
        {
            MenuRectTransform.offsetMax = new Vector2(MenuRectTransform.offsetMax.x, -595f); //IPHONE_X -595 + 115 pixels distance

            TheCoinsCollectParent.MainMenuFinalPosition.anchoredPosition = new Vector2(410.4f, 428.5f);
            TheCoinsCollectParent.ShopFinalPosition.anchoredPosition = new Vector2(407.9f, 472.4f);
        }

        // A missing "First_Start" key reads as 1, so this runs only on the first launch. It
        // unlocks and equips plane 0 and rocket 0 and makes the first match last 90 seconds.
        if (PlayerPrefs.GetInt("First_Start", 1) == 1)
        {
            firstAppStart = true;
            
            PlayerPrefs.SetInt("Active_Plane", 0);
            PlayerPrefs.SetInt("Plane_0_Unlocked", 1);
            PlayerPrefs.SetInt("Active_Plane_Model", 0);
            PlayerPrefs.SetInt("Active_Rocket", 0);
            PlayerPrefs.SetInt("Rocket_0_Unlocked", 1);
            PlayerPrefs.SetInt("First_Start", 0);

            timer = 90f;
            gameDuration = timer;
        }

        // Pending earnings in "Dollars_Revenue" are moved into "Dollars" and the pending key is
        // cleared, so they are counted once. Dollars_Reward keeps the amount for the coin-collect
        // display; for example 1000 saved plus 250 pending saves 1250, with Current 1000 and
        // Reward 250.
        Current_Dollars = PlayerPrefs.GetInt("Dollars", 0);

        Dollars_Reward = PlayerPrefs.GetInt("Dollars_Revenue", 0);
        PlayerPrefs.SetInt("Dollars_Revenue", 0);

        Final_Dollars = Current_Dollars + Dollars_Reward;
        PlayerPrefs.SetInt("Dollars", Final_Dollars);

        // Static fields keep their value across scene loads, so the flag is cleared for the new
        // scene.
        GameRunning = false;
    }
    #endregion Awake

    AudioSource mAudioSource;

    public AudioClip SoftClick;
    public AudioClip HardClick;
    public AudioClip CollectSound;
    public AudioClip MenuSound;
    public AudioClip LevelUpSound;
    public AudioClip TargetWarningSound;
    ParticleSystem perfectParticles;

    internal string playerName;
    SmoothFollow smoothFollow;

    #region Start
    void Start()
    {
        matchCounter = PlayerPrefs.GetInt("Match_Counter", 0);

        // A level needs 500 + (level - 1) * 300 experience, so level 1 needs 500, level 3 needs
        // 1100, and 400 experience at level 3 shows a bar at about 0.36 with "400/1100".
        currentLevel = PlayerPrefs.GetInt("Current_Level", 1);
        LevelText.text = "Lv "+currentLevel;
        int currentExp = PlayerPrefs.GetInt("Current_Level_Exp", 0);
        float neededExp = 500 + (currentLevel-1) * 300;
        LevelImageBar.fillAmount = currentExp / neededExp;
        LevelProgressText.text = currentExp + "/" + (int)neededExp;

        perfectParticles = transform.GetChild(1).GetComponent<ParticleSystem>();
        mAudioSource = GetComponent<AudioSource>();
        smoothFollow = GetComponent<SmoothFollow>();
        // Shuffles spawn points (Fisher-Yates) by swapping positions and rotations between
        // transforms, not array slots: Random.Range(i, Length) picks from the not yet placed
        // planes. Each plane gets a random start while the player stays at index 0.
        for (int i = 0; i < Airplanes.Length; i++)
        {
            int randomIndex = UnityEngine.Random.Range(i, Airplanes.Length);

            Vector3 tempPosition = Airplanes[randomIndex].position;
            Quaternion tempRotation = Airplanes[randomIndex].rotation;

            Airplanes[randomIndex].position = Airplanes[i].position;
            Airplanes[randomIndex].rotation = Airplanes[i].rotation;

            Airplanes[i].position = tempPosition;
            Airplanes[i].rotation = tempRotation;

            AirplanesComponents[i] = Airplanes[i].GetComponent<Airplane>();
        }
        // The player's Aim component; OnGameOver and OnEnemyHit use it.
        playerAim = Airplanes[0].GetComponent<Aim>();

        //Set car rings
        if (CurrentMapType == MapType.CITY)
        {
            // Each car ring is switched on with a 50 percent chance and stays in its scene state
            // otherwise.
            foreach (GameObject carRing in CarRings)
            {
                if (UnityEngine.Random.value > 0.5f)
                {
                    carRing.SetActive(true);
                }
            }
        }

        playerName = PlayerPrefs.GetString("PlayerName", "Player");
        // The field is filled only for a custom name, so the default "Player" is never written
        // into it.
        if (playerName != "Player")
        {
            NameField.text = playerName;
        }

        int currentPlaneIndex = PlayerPrefs.GetInt("Active_Plane", 0);
        Planes_Shop.UpdateAirplane(currentPlaneIndex, false);

        // The first match always uses Skyboxes[4], so the array needs at least five entries; later
        // matches pick any of them at random.
        RenderSettings.skybox = matchCounter == 0 ? Skyboxes[4] : Skyboxes[UnityEngine.Random.Range(0, Skyboxes.Length)];

        // The loading screen shows on a cold start after the first match, or on the first match
        // once GDPR has been answered. Otherwise nothing here calls OnTelbetorPromoFinished.
        if ((StartScene.AppStart && matchCounter != 0) || (matchCounter == 0 && PlayerPrefs.GetInt("GDPR_SET", 0) == 1))
        {
            Loading_Bar.SetActive(true);
            Loading_Content.SetActive(true);
            StartCoroutine(LoadingScreenTimer());
        }

        TheCoinsCollectParent.Init();

        if(TheNativeShare == null)
        {
            TheNativeShare = new NativeShare();
        }
    }
    #endregion Start

    /// <summary>
    /// Ends the loading screen after 2.2 seconds unless promoSuccessfullyLoaded was set in the
    /// meantime.
    /// </summary>
    IEnumerator LoadingScreenTimer()
    {
        yield return new WaitForSeconds(2.2f);

        if (!promoSuccessfullyLoaded)
        {
            OnTelbetorPromoFinished();
        }
    }

    /// <summary>
    /// Set by the first OnTelbetorPromoFinished call, so later calls do nothing.
    /// </summary>
    bool telbetorPromoFinished = false;

    /// <summary>
    /// Set only by Awake on the very first launch.
    /// </summary>
    internal bool firstAppStart = false;

    #region CheckCoinsCollect
    /// <summary>
    /// Points the coin-collect animation at the main menu or the shop, depending on
    /// coinsCollectInsideMainMenu, and plays it only when there is a positive Dollars_Reward.
    /// </summary>
    internal void CheckCoinsCollect() //Called after Coins Have Been added
    {
        TheCoinsCollectParent.SetScreen(coinsCollectInsideMainMenu);
        if (Dollars_Reward > 0)
        {
            TheCoinsCollectParent.gameObject.SetActive(true);

            DoHaptic(HapticTypes.MediumImpact);
        }
    }
    #endregion CheckCoinsCollect

    #region DoHaptic
    /// <summary>
    /// Vibrates only when both the static HapticEngine switch and Haptic.hapticEnabled are on.
    /// </summary>
    internal static void DoHaptic(HapticTypes hapticType)
    {
        if(HapticEngine && Haptic.hapticEnabled)
        {
            MMVibrationManager.Haptic(hapticType, false);
        }
    }
    #endregion DoHaptic

    #region OnTelbetorPromoFinished
    /// <summary>
    /// Closes the loading screen once and decides what the player sees first. Unless noAds is set
    /// it loads a bottom banner and an interstitial if none is ready. After more than three matches
    /// it checks the daily login bonus. After exactly three it shows the first daily reward once.
    /// Otherwise it opens missions or the main menu. Spins, sound and haptics are then set up, and
    /// the SDKs are started if they are not yet running.
    /// </summary>
    internal void OnTelbetorPromoFinished()
    {
        if (!telbetorPromoFinished)
        {
            telbetorPromoFinished = true;

            Destroy(Loading_Bar);
            Destroy(Loading_Content);

            if (!TelbetorPromotionController.noAds)
            {
                IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);

                if(!IronSource.Agent.isInterstitialReady())
                {
                    IronSource.Agent.loadInterstitial();
                }
            }

            if (matchCounter > 3)
            {
                CheckDailyLoginBonus();
            }
            else if (matchCounter == 3 && PlayerPrefs.GetInt("First_Reward", 1) == 1)
            {
                ShowDailyReward();
                // Schedules the next reward for tomorrow, which CheckDailyLoginBonus later
                // compares against today.
                PlayerPrefs.SetString("Next_Reward_Day", DateTime.Today.AddDays(1).ToShortDateString());
                PlayerPrefs.SetInt("First_Reward", 0);
            }
            else
            {
                // A cold start after at least one match opens the missions screen, flagged as
                // shown at game start. Any other case opens the main menu and refreshes the league
                // bar and the mission badge.
                if (StartScene.AppStart && matchCounter != 0)
                {
                    TheMissions.displayedAtGameStart = true;
                    Missions.SetActive(true);
                }
                else
                {
                    Main_Menu_Animator.gameObject.SetActive(true);
                    TheLeagueBar.UpdateBar();

                    // Attentions[1] shows whatever TheMissions.Initialize returns, and the
                    // matching shine follows the badge.
                    Attentions[1].SetActive(TheMissions.Initialize());
                    TheMissions.ForceUpdate();
                    Shinys[1].SetActive(Attentions[1].activeSelf);
                }

                OnEverythingBuyed(true, true);
            }

            UpdateAvailableSpins(true);

            TheSound.Initialize();
            TheHaptic.Initialize();

            if(!StartScene.SDKS_INITIALIZED)
            {
                OnGDPRChanged();
            }
        }
    }
    #endregion OnTelbetorPromoFinished

    /// <summary>
    /// Starts the SDKs with consent taken from the "GDPR" key, where only the value 1 counts as
    /// accepted.
    /// </summary>
    internal void OnGDPRChanged()
    {
        StartScene.InitSDKs((PlayerPrefs.GetInt("GDPR", 0) == 1));
    }

    #region OnApplicationPause
    /// <summary>
    /// Forwards pause and resume to IronSource. On resume, and only with GDPR accepted, it reports
    /// an app activation to Facebook, initialising the SDK first when needed.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        IronSource.Agent.onApplicationPause(pauseStatus);

        if (!pauseStatus)
        {
            if (gdprAccepted)
            {
                if (!FB.IsInitialized)
                {
                    FB.Init(() => {
                        FB.Mobile.SetAutoLogAppEventsEnabled(true);
                        FB.ActivateApp();
                    });
                }
                else
                {
                    FB.ActivateApp();
                }
            }
        }
    }
    #endregion OnApplicationPause

    #region Update
    /// <summary>
    /// Does work only while gameAlive is set, so everything here runs between StartGame and the end
    /// of the match.
    /// </summary>
    void Update () {
        if (gameAlive)
        {
            // Only match time adds to this static counter, since it sits inside the gameAlive
            // check.
            StartScene.INTERSTITIAL_TIMER += Time.deltaTime;

            timer -= Time.deltaTime;

            updateBotScoresTimer += Time.deltaTime;
            if(updateBotScoresTimer > UPDATE_BOT_SCORES_INTERVALL)
            {
                UpdateBotLiveScores();
                updateBotScoresTimer = 0;
            }

            // Fires a rocket at the player once the countdown drops below nextAutoRocketTime. It
            // is credited to bot 1, skipped while the player is respawning, and its speed value is
            // 1.5 times the current distance. The warning UI is raised as for any chasing rocket.
            if (timer < nextAutoRocketTime)
            {
                if (!currentRespawn)
                {
                    Bullet currentBullet = TheRocketPool.GetNext();
                    currentBullet.OnShoot(AutoRocketTransform, PlayerRigidbody, Vector3.Distance(AutoRocketTransform.position, PlayerRigidbody.position) * 1.5f, AirplanesComponents[1].airplaneName, true, true);

                    OnTargetWarning();

                    OnRocketShotToPlayer(currentBullet);
                }

                // The next rocket is 15 to 24 seconds later on the countdown. For example a rocket
                // at 50 seconds left moves the next one to between 35 and 26; the first match uses
                // -1000, which the countdown never reaches.
                nextAutoRocketTime -= UnityEngine.Random.Range(15, 25);
            }

            // In the last 11 seconds the timer text flips colour once per whole second: red in odd
            // bands, white in even ones. timerCurrentRedColored makes each band act only on its
            // first frame. The big countdown digits 5 to 1 appear at each colour change
            // from 6 s down.
            if (timer < 11f)
            {
                // Clamping to 0 makes the text show 00:00. Clearing gameAlive stops this whole
                // block, so OnGameOver runs only once.
                if (timer < 0)
                {
                    timer = 0;

                    gameAlive = false;

                    OnGameOver();
                }
                else if (timer < 1)
                {
                    if (!timerCurrentRedColored)
                    {
                        TimerText.color = Color.red;
                        timerCurrentRedColored = true;
                    }
                }
                else if (timer < 2)
                {
                    if (timerCurrentRedColored)
                    {
                        TimerText.color = Color.white;
                        timerCurrentRedColored = false;

                        Last5SecondText.text = "1";
                        Last5SecondAnimator.SetTrigger("Show");
                    }
                }
                else if (timer < 3)
                {
                    if (!timerCurrentRedColored)
                    {
                        TimerText.color = Color.red;
                        timerCurrentRedColored = true;

                        Last5SecondText.text = "2";
                        Last5SecondAnimator.SetTrigger("Show");
                    }
                }
                else if (timer < 4)
                {
                    if (timerCurrentRedColored)
                    {
                        TimerText.color = Color.white;
                        timerCurrentRedColored = false;

                        Last5SecondText.text = "3";
                        Last5SecondAnimator.SetTrigger("Show");
                    }
                }
                else if (timer < 5)
                {
                    if (!timerCurrentRedColored)
                    {
                        TimerText.color = Color.red;
                        timerCurrentRedColored = true;

                        Last5SecondText.text = "4";
                        Last5SecondAnimator.SetTrigger("Show");
                    }
                }
                else if (timer < 6)
                {
                    if (timerCurrentRedColored)
                    {
                        TimerText.color = Color.white;
                        timerCurrentRedColored = false;

                        Last5SecondText.gameObject.SetActive(true);
                        Last5SecondText.text = "5";
                        Last5SecondAnimator.SetTrigger("Show");
                    }
                }
                else if (timer < 7)
                {
                    if (!timerCurrentRedColored)
                    {
                        TimerText.color = Color.red;
                        timerCurrentRedColored = true;
                    }
                }
                else if (timer < 8)
                {
                    if (timerCurrentRedColored)
                    {
                        TimerText.color = Color.white;
                        timerCurrentRedColored = false;
                    }
                }
                else if (timer < 9)
                {
                    if (!timerCurrentRedColored)
                    {
                        TimerText.color = Color.red;
                        timerCurrentRedColored = true;
                    }
                }
                else if (timer < 10)
                {
                    if (timerCurrentRedColored)
                    {
                        TimerText.color = Color.white;
                        timerCurrentRedColored = false;
                    }
                }
                else if (timer < 11)
                {
                    if (!timerCurrentRedColored)
                    {
                        TimerText.color = Color.red;
                        timerCurrentRedColored = true;
                    }
                }
            }
            // Assumes less than ten minutes on the clock. For example 75.4 seconds gives min 1 and
            // sec 15, shown as "01:15", and 9.8 seconds gives "00:09".
            int min = (int)(timer / 60);
            int sec = (int)(timer % 60);
            TimerText.text = "0" + min + ":" + ((sec < 10) ? "0" + sec : sec.ToString());

            // The countdown of the respawn text is local only; OnPlayerRespawned ends the respawn
            // state.
            if (currentRespawn)
            {
                respawnInTimer -= UnityEngine.Time.deltaTime;

                float timerRounded = (float)Math.Round(respawnInTimer, 1);
                // Rounded to tenths. A float such as 2 prints as "2", so the whole values 3 to 0
                // are spelled out with ".0" to keep one decimal place.
                RespawnInText.text = timerRounded == 3f ? "3.0" : timerRounded == 2f ? "2.0" : timerRounded == 1f ? "1.0" : timerRounded == 0f ? "0.0" : timerRounded.ToString();
            }

            // Tints and grows both warning arrows as the latest chasing rocket's lerpTimer rises
            // from 0 to 1: the colour blends from rocketChaseStart to rocketChaseFinal and the
            // scale from 0.5 to 1.05.
            if( rocketsChasePlayer > 0 )
            {
                TargetWarningImageLeft.color = Color.Lerp(rocketChaseStart, rocketChaseFinal, chasingRocket.lerpTimer);
                TargetWarningImageRight.color = Color.Lerp(rocketChaseStart, rocketChaseFinal, chasingRocket.lerpTimer);
                WarningTextLeft.color = TargetWarningImageLeft.color;
                WarningTextRight.color = TargetWarningImageLeft.color;

                float scaleFloat = Mathf.Lerp(0.5f, 1.05f, chasingRocket.lerpTimer);
                TargetWarningImageLeft.rectTransform.localScale = new Vector2(scaleFloat, scaleFloat);
                TargetWarningImageRight.rectTransform.localScale = new Vector2(scaleFloat, scaleFloat);
            }
        }
    }
    #endregion Update

    /// <summary>
    /// True while a sub-screen is open over the main menu. OnButtonClicked then accepts only the
    /// shop tabs and the name field, and ShowLevelProgress skips its animation.
    /// </summary>
    public bool mainMenuHidden = false;
    internal bool startGameButtonPressed = false;
    /// <summary>
    /// True only when the matchmaking wait is the fixed 5 seconds, and cleared once the wait passes
    /// 5.25 seconds.
    /// </summary>
    bool tutorialBreakable = false;
    /// <summary>
    /// The countdown value at which Update fires the next automatic rocket; set by StartGame and
    /// OnPlayerDied and moved back after each rocket.
    /// </summary>
    float nextAutoRocketTime;
    Coroutine TutorialCoroutine;
    /// <summary>
    /// Makes CLAIM_PRIZE work only once, so repeated taps cannot restart the chart hide and the
    /// missions screen.
    /// </summary>
    bool claimPrizePressed = false;

    #region OnButtonClicked
    /// <summary>
    /// Routes UI taps by the button name string, so a name that matches no case does nothing. The
    /// main menu screens hide the menu animator and open their target after 0.5 seconds through
    /// ActivateGameObject. They also stop the league bar animation and start the level progress.
    /// </summary>
    public void OnButtonClicked(string name) {
        if (mainMenuHidden)
        {
            if(!(name == "Planes" || name == "Rockets" || name == "Playername"))
            {
                return;
            }
        }

        switch (name) {
            case "Playername":
                mAudioSource.PlayOneShot(SoftClick);
                DoHaptic(HapticTypes.LightImpact);
                break;
            // Begins a match: the tutorial coroutine waits for the fake matchmaking and then calls
            // StartGame. Bot names and final scores are fixed here, before the match starts.
            case "StartGame":
                mAudioSource.PlayOneShot(HardClick);

                TutorialCoroutine = StartCoroutine(ShowTutorial());
                DoHaptic(HapticTypes.LightImpact);
                TheLeagueBar.BreakAnimation();
                TheLeagueBar.UpdateCurrentStats(true, 0, false, 0);

                GenerateBotNames();
                GenerateBotFinalScores();

                int currentPlaneIndex = PlayerPrefs.GetInt("Active_Plane", 0);
                Planes_Shop.UpdateAirplane(currentPlaneIndex, true);

                // The shop, settings and wheel objects are destroyed, so they are gone for the
                // rest of this scene.
                Destroy(Planes_Shop.gameObject);
                Destroy(MenuSettings.gameObject);
                Destroy(WheelOfFortuneAnimator.gameObject);

                startGameButtonPressed = true;

                break;
            case "CLAIM_PRIZE":
                if (!claimPrizePressed)
                {
                    mAudioSource.PlayOneShot(HardClick);
                    DoHaptic(HapticTypes.LightImpact);

                    // Plays the chart's hide animation at 1.25 times speed and shows missions half
                    // a second later, flagged as shown after the ranking.
                    ChartController.speed = 1.25f;
                    ChartController.SetTrigger("Hide");

                    TheMissions.displayedAfterRank = true;
                    StartCoroutine(ActivateGameObject(0.5f, Missions, false));

                    claimPrizePressed = true;
                }
                break;
            case "DailyReward":
                DailyReward.SetActive(false);
                DailyRewardBlackAnimator.gameObject.SetActive(false);
                mAudioSource.PlayOneShot(CollectSound);

                // The pending Dollars_Revenue is moved into Dollars and reset to 0, so it is
                // counted only once. Dollars_Reward accumulates for the coin-collect display, and
                // the saved Dollars already hold what it held before.
                Current_Dollars = PlayerPrefs.GetInt("Dollars", 0) - Dollars_Reward;
                Dollars_Reward += PlayerPrefs.GetInt("Dollars_Revenue", 0);
                PlayerPrefs.SetInt("Dollars_Revenue", 0);

                Final_Dollars = Current_Dollars + Dollars_Reward;
                PlayerPrefs.SetInt("Dollars", Final_Dollars);

                // At any match count other than 3 the daily reward is followed by missions. At
                // exactly 3 it follows the same missions-or-menu choice as
                // OnTelbetorPromoFinished.
                if (matchCounter != 3)
                {
                    Missions.SetActive(true);
                }
                else
                {
                    if (StartScene.AppStart)
                    {
                        TheMissions.displayedAtGameStart = true;
                        Missions.SetActive(true);
                    }
                    else
                    {
                        Main_Menu_Animator.gameObject.SetActive(true);
                        TheLeagueBar.UpdateBar();

                        Attentions[1].SetActive(TheMissions.Initialize());
                        TheMissions.ForceUpdate();
                        Shinys[1].SetActive(Attentions[1].activeSelf);
                    }
                }

                OnEverythingBuyed(true, true);

                DoHaptic(HapticTypes.MediumImpact);
                break;
            // mainMenuHidden is set before StartLevelProgress, so the level bar is set to its
            // final values without the step-by-step animation.
            case "Missions":
                mAudioSource.PlayOneShot(SoftClick);

                Main_Menu_Animator.SetTrigger("Hide");
                mainMenuHidden = true;

                StartCoroutine(ActivateGameObject(0.5f, Missions, false));

                TheLeagueBar.BreakAnimation();
                TheLeagueBar.UpdateCurrentStats(true, 0, false, 0);
                StartLevelProgress();
                UpdateAvailableSpins(true);
                LevelBarAnimator.Rebind();
                // Loads the spin count saved by ShowLevelProgress; a missing key keeps the current
                // value.
                availableSpins = PlayerPrefs.GetInt("Available_Spins", availableSpins);

                DoHaptic(HapticTypes.LightImpact);

                break;
            case "Shop":
                mAudioSource.PlayOneShot(SoftClick);

                Main_Menu_Animator.SetTrigger("Hide");
                mainMenuHidden = true;

                // Coin collection now flies to the shop's dollar position instead of the main
                // menu's.
                coinsCollectInsideMainMenu = false;
                Planes_Shop.currentSwitchedToShop = true;
                Rockets_Shop.currentSwitchedToShop = true;
                Planes_Shop.blackScreenTriggered = false;
                StartCoroutine(ActivateGameObject(0.5f, Planes_Shop.gameObject, false));

                TheLeagueBar.BreakAnimation();
                TheLeagueBar.UpdateCurrentStats(true, 0, false, 0);
                StartLevelProgress();
                UpdateAvailableSpins(true);
                LevelBarAnimator.Rebind();
                availableSpins = PlayerPrefs.GetInt("Available_Spins", availableSpins);

                DoHaptic(HapticTypes.LightImpact);

                break;
            case "Planes":
                // Skipped while the rockets shop is running a random unlock, which keeps the
                // player on the rockets tab.
                if (currentShopIndex != 0 && !Rockets_Shop.randomUnlockActive) //"Planes" tab
                {
                    //call switch event
                    Planes_Shop.currentSwitchedToShop = true;
                    coinsCollectInsideMainMenu = false;
                    
                    Planes_Content.SetActive(true);
                    Rockets_Content.SetActive(false);

                    Planes_Shop.enabled = true;
                    Rockets_Shop.enabled = false;

                    mAudioSource.PlayOneShot(SoftClick);

                    DoHaptic(HapticTypes.LightImpact);

                    Shop_Rocket_Frame.SetActive(false); //To Plane Frame
                    Shop_Planes_Frame.SetActive(true);
                    currentShopIndex = 0;
                }
                break;
            case "Rockets":
                // Skipped while the planes shop is running a random unlock or was opened from the
                // wheel of fortune.
                if (currentShopIndex != 1 && !Planes_Shop.randomUnlockActive && !Planes_Shop.comeFromWheelOfFortune) {
                    //call switch event
                    Rockets_Shop.currentSwitchedToShop = true;
                    coinsCollectInsideMainMenu = false;

                    Rockets_Content.SetActive(true);
                    Planes_Content.SetActive(false);

                    Rockets_Shop.enabled = true;
                    Planes_Shop.enabled = false;

                    mAudioSource.PlayOneShot(SoftClick);

                    DoHaptic(HapticTypes.LightImpact);

                    Shop_Planes_Frame.SetActive(false); //To Rocket Frame
                    Shop_Rocket_Frame.SetActive(true);
                    currentShopIndex = 1;
                }
                break;
            // Unlike Missions and Shop, this case neither rebinds the level bar animator nor
            // re-reads the spin count afterwards.
            case "Settings":
                mAudioSource.PlayOneShot(SoftClick);
                DoHaptic(HapticTypes.LightImpact);

                Main_Menu_Animator.SetTrigger("Hide");
                mainMenuHidden = true;

                StartCoroutine(ActivateGameObject(0.5f, MenuSettings, false));

                TheLeagueBar.BreakAnimation();
                TheLeagueBar.UpdateCurrentStats(true, 0, false, 0);
                StartLevelProgress();
                UpdateAvailableSpins(true);
                break;
            case "WheelOfFortune":
                mAudioSource.PlayOneShot(SoftClick);

                DoHaptic(HapticTypes.LightImpact);

                Main_Menu_Animator.SetTrigger("Hide");
                mainMenuHidden = true;

                TheLeagueBar.BreakAnimation();
                TheLeagueBar.UpdateCurrentStats(true, 0, false, 0);
                StartLevelProgress();
                UpdateAvailableSpins(true);
                LevelBarAnimator.Rebind();

                // Opens the wheel and its GUI at 0.5 and 0.6 seconds, after the menu hide trigger
                // has been set.
                ShowWheelOfFortune();

                break;
        }
    }
    #endregion OnButtonClicked

    #region OnPlaneRevenue
    /// <summary>
    /// Opens the shop straight on the planes tab after 0.5 seconds, marked as coming from the wheel
    /// of fortune, which also blocks switching to rockets.
    /// </summary>
    internal void OnPlaneRevenue()
    {
        Planes_Shop.comeFromWheelOfFortune = true;
        Planes_Shop.planeRevenued = false; //GAAAANZ WICHTIG! Ansonsten "Free" obwohl nicht
        Planes_Shop.currentSwitchedToShop = true;
        Rockets_Shop.currentSwitchedToShop = true;
        StartCoroutine(ActivateGameObject(0.5f, Planes_Shop.gameObject, false));

        Planes_Content.SetActive(true);
        Rockets_Content.SetActive(false);

        Planes_Shop.enabled = true;
        Rockets_Shop.enabled = false;

        Shop_Rocket_Frame.SetActive(false); //To Plane Frame
        Shop_Planes_Frame.SetActive(true);
    }
    #endregion OnPlaneRevenue

    #region OnWheelOfFortuneLeaved
    /// <summary>
    /// Calls OnMissionCompleted after 0.5 seconds through Invoke by method name, so renaming that
    /// method silently stops the call.
    /// </summary>
    internal void OnWheelOfFortuneLeaved(bool wheelOfFortune = false)
    {
        if (wheelOfFortune)
        {
            TheLeagueBar.UpdateCurrentStats(true, 0, false, 0);
            UpdateAvailableSpins(true);
        }

        Invoke("OnMissionCompleted", 0.5f);
    }
    #endregion OnWheelOfFortuneLeaved

    int availableSpins = 0;
    #region UpdateAvailableSpins
    /// <summary>
    /// With finalUpdate true the count is reloaded from "Available_Spins"; with false the in-memory
    /// count is shown, which ShowLevelProgress uses while it animates level-ups. Any count above 0
    /// reads as "SPIN x3" and lights the wheel badge and shine.
    /// </summary>
    void UpdateAvailableSpins(bool finalUpdate)
    {
        if (finalUpdate)
        {
            availableSpins = PlayerPrefs.GetInt("Available_Spins", 0);
        }

        if (availableSpins > 0)
        {
            SpinButtonText.text = "SPIN x" + availableSpins;
        }
        else
        {
            SpinButtonText.text = "SPIN";
        }

        Shinys[2].SetActive(availableSpins > 0);
        Attentions[2].SetActive(availableSpins > 0);
    }
    #endregion UpdateAvailableSpins

    #region OnMissionCompleted
    /// <summary>
    /// Brings back the main menu after a sub-screen and moves any new "Dollars_Revenue" into the
    /// saved balance.
    /// </summary>
    void OnMissionCompleted()
    {
        if (!Main_Menu_Animator.gameObject.activeInHierarchy)
        {
            Main_Menu_Animator.gameObject.SetActive(true);
        }

        TheLeagueBar.UpdateBar();

        Attentions[1].SetActive(TheMissions.Initialize());
        TheMissions.ForceUpdate();
        Shinys[1].SetActive(Attentions[1].activeSelf);

        TheMissions.displayedAtGameStart = false;
        
        // Current is the saved balance minus the reward already shown. For example saved 1000 that
        // already include a reward of 200, plus 300 newly pending, gives Current 800, Reward 500
        // and a saved 1300.
        Current_Dollars = PlayerPrefs.GetInt("Dollars", 0) - Dollars_Reward;
        Dollars_Reward += PlayerPrefs.GetInt("Dollars_Revenue", 0);
        PlayerPrefs.SetInt("Dollars_Revenue", 0);

        Final_Dollars = Current_Dollars + Dollars_Reward;
        PlayerPrefs.SetInt("Dollars", Final_Dollars);

        OnEverythingBuyed(true, true);
    }
    #endregion OnMissionCompleted

    #region ShowWheelOfFortune
    internal void ShowWheelOfFortune()
    {
        StartCoroutine(ActivateGameObject(0.5f, WheelOfFortuneAnimator.gameObject, false));
        StartCoroutine(ActivateGameObject(0.6f, GUIWheelFortuneAnimator.gameObject, false));
    }
    #endregion ShowWheelOfFortune

    #region OnNewMissionsSet
    /// <summary>
    /// Refreshes the missions badge and its shine without reloading the league bar.
    /// </summary>
    internal void OnNewMissionsSet()
    {
        Attentions[1].SetActive(TheMissions.Initialize());
        Shinys[1].SetActive(Attentions[1].activeSelf);
    }
    #endregion OnNewMissionsSet

    #region OnEverythingIsBuyed
    /// <summary>
    /// Refreshes the upgrade shop's dollars and tab and lights the shop badge when any plane or
    /// rocket can be unlocked. maybeLPsChanged is passed on to the plane check.
    /// </summary>
    internal void OnEverythingBuyed(bool startUpdate, bool maybeLPsChanged) //If LP changed, then check for new plane unlockables
    {
        UpgradesShop.UpdateDollars(!startUpdate);
        UpgradesShop.UpdateUpgradesTab();

        Planes_Shop.anyPlaneUnlockable = Planes_Shop.IsPlaneAvailable(false, false, maybeLPsChanged, false) > 0;
        Rockets_Shop.anyRocketUnlockable = Rockets_Shop.IsRocketAvailable(false, false) > 0;

        Attentions[0].SetActive(Planes_Shop.anyPlaneUnlockable || Rockets_Shop.anyRocketUnlockable);
        Shinys[0].SetActive(Attentions[0].activeSelf);
    }
    #endregion OnEverythingBuyed

    #region StartNewLevel
    /// <summary>
    /// Picks the next scene by match count: matches 0 and 1 load scene 1, match 2 loads scene 3,
    /// match 3 loads scene 2. After that the odds are 45 percent scene 1, 15 percent scene 2 and 40
    /// percent scene 3.
    /// </summary>
    internal void StartNewLevel()
    {
        float randomChance = UnityEngine.Random.value;

        SceneManager.LoadScene( /*index*/ matchCounter < 2 ? 1 
                                    : (matchCounter == 2 ? 3
                                    : (matchCounter == 3 ? 2
                                    : (randomChance < 0.45f ? 1 : (randomChance <= 0.6f ? 2 : 3)))));
    }
    #endregion StartNewLevel

    #region StartLevelProgress
    /// <summary>
    /// Stops any running ShowLevelProgress before starting a new one. ShowLevelProgress clears
    /// "Exp_Revenue" before its first yield, so a second start finds no new experience and only
    /// redraws the bar.
    /// </summary>
    internal void StartLevelProgress()
    {
        if (LevelProgress != null)
        {
            StopCoroutine(LevelProgress);
            LevelProgress = null;
        }

        LevelProgress = StartCoroutine(ShowLevelProgress());
    }
    #endregion StartLevelProgress

    /// <summary>
    /// Rocket model read from "Active_Rocket" when the match starts.
    /// </summary>
    internal int RocketModel;

    #region StartGame()
    /// <summary>
    /// Called at the end of ShowTutorial. It shows the match HUD, enables Control on every airplane
    /// and the player's Aim, turns on the walls and starts the clock. gameAlive and GameRunning are
    /// set last.
    /// </summary>
    void StartGame()
    {
        if (gdprAccepted)
        {
            //GA PROGRESS START GAME
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "game");
        }

        BlackController.Rebind();
        BlackController.SetTrigger("Hide");

        foreach (GameObject bg in ScoreTimerBG)
            bg.SetActive(true);

        FirstRankTexts[0].gameObject.SetActive(true);
        SecondRankTexts[0].gameObject.SetActive(true);
        ThirdRankTexts[0].gameObject.SetActive(true);
        RankTexts[0].gameObject.SetActive(true);

        Names.SetActive(true);
        foreach (Transform Plane in Airplanes)
        {
            Plane.GetComponent<Control>().enabled = true;
        }

        // The object is taken out of its parent before SmoothFollow is switched on.
        transform.parent = null;

        smoothFollow.enabled = true;
        // Remembers the inspector damp time so ResetSmoothFollowTime can restore it after the
        // slower follow on rings and respawns.
        smoothFollowDefaultTime = smoothFollow.smoothDampTime;

        Crosshair.SetActive(true);
        Airplanes[0].GetComponent<Aim>().enabled = true;

        RocketModel = PlayerPrefs.GetInt("Active_Rocket", 0);

        Walls.SetActive(true);

        // The first rocket comes 5 to 24 seconds into the match; for a 60 second match that is
        // between 55 and 36 left on the countdown. The first match uses -1000 and never gets one.
        nextAutoRocketTime = matchCounter != 0 ? gameDuration - UnityEngine.Random.Range(5, 25) : -1000; //ERSTE RUNDE KEINE AUTOROCKET

        gameAlive = true;
        GameRunning = true;
    }
    #endregion StartGame()

    #region SetRingPositions
    /// <summary>
    /// Places each ring on a different random spawn point, retrying a slot (i--) whenever the drawn
    /// point is taken. This only finishes when Ring_Spawnpositions has at least as many entries as
    /// Rings.
    /// </summary>
    void SetRingPositions()
    {
        // Holds the spawn point used by each ring so far, with -1 meaning not used yet; it has 17
        // slots, one per ring in the default Rings array.
        int[] previousPositionIndices = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

        for (int i = 0; i < Rings.Length; i++)
        {
            int randomSpawnPosition = UnityEngine.Random.Range(0, Ring_Spawnpositions.Length);

            bool positionsAreEqual = false;
            // The scan stops at the first unused slot, so only the rings already placed are
            // compared.
            for (int j = 0; j < previousPositionIndices.Length; j++)
            {
                if (randomSpawnPosition == previousPositionIndices[j])
                {
                    positionsAreEqual = true;
                    break;
                }
                else
                {
                    if(previousPositionIndices[j] == -1)
                    {
                        break;
                    }
                }
            }

            if (positionsAreEqual)
            {
                i--;
            }
            else
            {
                Rings[i].localPosition = Ring_Spawnpositions[randomSpawnPosition].position;
                Rings[i].rotation = Ring_Spawnpositions[randomSpawnPosition].rotation;

                previousPositionIndices[i] = randomSpawnPosition;
            }
        }
    }
    #endregion SetRingPositions

    #region GenerateBotNames
    /// <summary>
    /// Draws a name for each bot from BotNames.Names, redrawing until it matches none already
    /// picked. The list needs at least 19 different names for the loop to end.
    /// </summary>
    void GenerateBotNames()
    {
        for (int i = 0; i < botNames.Length; i++)
        {
            bool unique = true;
            string newName = "";
            do
            {
                unique = true;
                newName = BotNames.Names[UnityEngine.Random.Range(0, BotNames.Names.Length)];
                foreach (string currentName in botNames)
                {
                    if(currentName == newName)
                    {
                        unique = false;
                        break;
                    }
                    else
                    {
                        if(currentName == "")
                        {
                            break;
                        }
                    }
                }
            } while (!unique);

            botNames[i] = newName;
            AirplanesComponents[i+1].SetName(botNames[i]);
        }
    }
    #endregion GenerateBotNames

    #region GenerateBotFinalScores
    /// <summary>
    /// Sets each bot's end-of-match score in steps of 50. Range's upper bound is exclusive, so WOOD
    /// and the first match give 1000 to 2400, BRONZE up to 4350, SILVER 5450, GOLD 6350, DIAMOND
    /// 6950 and anything higher 7450.
    /// </summary>
    void GenerateBotFinalScores()
    {
        int maxBoundary = 49; //Min.Score am Start 1000, also 20x50 ansonsten
        if(TheLeagueBar.currentClassName == "WOOD" || matchCounter == 0)
        {
            
        }
        else if (TheLeagueBar.currentClassName == "BRONZE")
        {
            maxBoundary = 88;
        }
        else if (TheLeagueBar.currentClassName == "SILVER")
        {
            maxBoundary = 110;
        }
        else if (TheLeagueBar.currentClassName == "GOLD")
        {
            maxBoundary = 128;
        }
        else if (TheLeagueBar.currentClassName == "DIAMOND")
        {
            maxBoundary = 140;
        }
        else
        {
            maxBoundary = 150;
        }

        for (int i = 0; i < botFinalScores.Length; i++)
        {
            botFinalScores[i] = UnityEngine.Random.Range(20, maxBoundary) * 50;
        }
        // Sorting then reversing leaves the scores highest first, which matches bot 1 aiming
        // highest.
        Array.Sort<int>(botFinalScores); //Ist vom kleinsten bis größten, so das man im GCHart genau die Platzierungen findet (Über Score)
        Array.Reverse(botFinalScores);

        // The top three are kept apart. For example, 3000 and 2900 are within 250, so second
        // becomes 3500. First is then checked against the new second.
        if (botFinalScores[1] < botFinalScores[2] + 250)
        {
            botFinalScores[1] += 500;
        }

        if (botFinalScores[0] < botFinalScores[1] + 250)
        {
            botFinalScores[0] += 500;
        }

        // First place gets an extra 150.
        botFinalScores[0] += 150; //Damit 1xgetötter Spieler vor besiegtem 1st Plazierter ist, später von der Platzierung abhängig nach oben "+70" bzw "+40"
    }
    #endregion GenerateBotFinalScores

    #region UpdateBotScores
    /// <summary>
    /// Moves each bot's live score toward a straight-line share of its final score by elapsed time.
    /// A step is kept only if it fits under that share. With final set, every bot below its share
    /// ends at its exact final score.
    /// </summary>
    void UpdateBotLiveScores(bool final = false)
    {
        AirplanesComponents[1].intendendFirst = true;

        for (int i = 1; i < AirplanesComponents.Length; i++)
        {
            // For example a bot targeting 3000, 30 seconds into a 60 second match, aims for 1500.
            int intendedScore = (int)Mathf.Lerp(0, botFinalScores[i-1], (gameDuration - timer) / gameDuration);

            if (AirplanesComponents[i].currentScore < intendedScore)
            {
                float randomChance = UnityEngine.Random.value;
                int previous = AirplanesComponents[i].currentScore;

                // A step is 150 with a 60 percent chance, 500 with 26 percent and 200 with 14
                // percent.
                AirplanesComponents[i].currentScore += randomChance < 0.6f ? 150 : (randomChance < 0.86f ? 500 : 200); //Costs(+150$-Ring,+200$-Powerup,+500$-Kill)
                
                // The step is undone when it would pass the target, so a bot near its target waits
                // for the target to grow rather than overshoot.
                if (!final && AirplanesComponents[i].currentScore > intendedScore) //Wenn intended überboten wird, wird nicht ausgeführt
                {
                    AirplanesComponents[i].currentScore = previous;
                }
                else if (final)
                {
                    AirplanesComponents[i].currentScore = botFinalScores[i - 1];
                }
            }
        }

        UpdateLiveRanking();
    }
    #endregion UpdateBotScores

    internal int score;

    #region UpdateLiveRanking
    /// <summary>
    /// Works out the player's live rank and fills the top three board. The rank is the index of the
    /// first bot whose score the player's score reaches, so bots are assumed to be roughly in order
    /// of score. With no score the rank text is left as it was.
    /// </summary>
    void UpdateLiveRanking()
    {
        // 20 stands for last place among 20 planes; it stays when no bot is reached.
        int rank = 20;

        // Bots 1 to 3 are taken as the shown top three, matching their highest final scores.
        int[] shownBotsScores = new int[] { AirplanesComponents[1].currentScore, AirplanesComponents[2].currentScore, AirplanesComponents[3].currentScore};

        if (score > 0)
        {
            for (int i = 1; i < AirplanesComponents.Length; i++)
            {
                if (score >= AirplanesComponents[i].currentScore)
                {
                    rank = i;
                    if(rank < 4)
                    {
                        int temp = 0;
                        // Pushes the shown bot scores down one slot to make room for the player.
                        // For example [3000, 2500, 2000] with the player at rank 2 and 2600
                        // becomes [3000, 2600, 2500].
                        for (int j = rank; j < shownBotsScores.Length; j++)
                        {
                            if(temp == 0)
                            {
                                temp = shownBotsScores[j];
                                shownBotsScores[j] = shownBotsScores[j - 1];
                            }
                            else
                            {
                                shownBotsScores[j] = temp;
                            }
                        }

                        shownBotsScores[i-1] = score;
                    }

                    // A smaller number than the stored rank means the player moved up, which plays
                    // the Plop animation.
                    if(rank < AirplanesComponents[0].currentRank)
                    {
                        RankController.SetTrigger("Plop");
                    }

                    break;
                }
            }
            AirplanesComponents[0].currentRank = rank;

            // 1 gives "1st", 2 "2nd", 3 "3rd" and 4 to 20 "th".
            RankTexts[0].text = rank + (rank > 3 ? "th" : (rank == 3 ? "rd" : (rank == 2 ? "nd" : "st")));
            RankTexts[1].text = RankTexts[0].text;
        }

        // The crown on the crosshair shows only while the player is first.
        if (rank == 1)
        {
            if (!CrosshairCrone.activeInHierarchy)
            {
                CrosshairCrone.SetActive(true);
            }
        }
        else
        {
            if (CrosshairCrone.activeInHierarchy)
            {
                CrosshairCrone.SetActive(false);
            }
        }

        // "#,#" with InvariantCulture groups thousands with commas, so 12500 reads "12,500$";
        // scores of 0 or less print as "0$".
        FirstRankTexts[0].text = "1st: " + (shownBotsScores[0] > 0 ? (shownBotsScores[0].ToString("#,#", CultureInfo.InvariantCulture) + "$") : "0$");
        FirstRankTexts[1].text = FirstRankTexts[0].text;
        FirstRankTexts[1].color = rank == 1 ? chartPlayerColor : Color.white;

        SecondRankTexts[0].text = "2nd: " + (shownBotsScores[1] > 0 ? (shownBotsScores[1].ToString("#,#", CultureInfo.InvariantCulture) + "$") : "0$");
        SecondRankTexts[1].text = SecondRankTexts[0].text;
        SecondRankTexts[1].color = rank == 2 ? chartPlayerColor : Color.white;

        ThirdRankTexts[0].text = "3rd: " + (shownBotsScores[2] > 0 ? (shownBotsScores[2].ToString("#,#", CultureInfo.InvariantCulture) + "$") : "0$");
        ThirdRankTexts[1].text = ThirdRankTexts[0].text;
        ThirdRankTexts[1].color = rank == 3 ? chartPlayerColor : Color.white;
    }
    #endregion UpdateLiveRanking

    #region Closest Enemy Stuff
    /// <summary>
    /// Compares squared distances, which keeps the same order as real distances without a square
    /// root. Index 0, the player, is skipped; with only the player in the array it returns null.
    /// </summary>
    internal Transform GetClosestEnemy() //Outside Aim that I not need search every frame for everyone
    {
        Transform bestTarget = null;
        float closestDistanceSqr = Mathf.Infinity;

        Vector3 currentPosition = Airplanes[0].position; //Player
        for (int i = 1; i < Airplanes.Length; i++)
        {
            Transform potentialTarget = Airplanes[i];
            Vector3 directionToTarget = potentialTarget.position - currentPosition;
            float dSqrToTarget = directionToTarget.sqrMagnitude;
            if (dSqrToTarget < closestDistanceSqr)
            {
                closestDistanceSqr = dSqrToTarget;
                bestTarget = potentialTarget;
            }
        }

        return bestTarget;
    }

    /// <summary>
    /// Renderer.isVisible is true while any camera renders the bot's visible part, including the
    /// editor scene view.
    /// </summary>
    internal bool IsAnyBotVisible()
    {
        for (int i = 1; i < AirplanesComponents.Length; i++)
        {
            if (AirplanesComponents[i].VisiblePartRenderer.isVisible)
                return true;
        }

        return false;
    }
    #endregion Closest Enemy Stuff

    /// <summary>
    /// Match statistics collected during play and passed to TheMissions.OnGameOver at the end.
    /// </summary>
    int rocketDodges = 0;
    int rocketHits = 0;
    int exp = 0;
    int lp = 0;
    int hitsByRockets = 0;
    int dies = 0;
    internal int currentLevel;
    internal int realPlayerRank;
    #region OnGameOver
    /// <summary>
    /// Ends the match: bot scores jump to their final values, the HUD is hidden, the pools and
    /// every airplane's Control are told the game is over. It then fills the six-row result chart
    /// with the player and bots 1 to 5, saves experience revenue and the match count, and hands the
    /// stats to the missions.
    /// </summary>
    void OnGameOver()
    {
        // With final set, every bot below its target ends on its generated final score before the
        // ranking is read.
        UpdateBotLiveScores(true);

        gameAlive = false;

        foreach(Text text in FirstRankTexts)
        {
            text.gameObject.SetActive(false);
        }

        foreach (Text text in SecondRankTexts)
        {
            text.gameObject.SetActive(false);
        }

        foreach (Text text in ThirdRankTexts)
        {
            text.gameObject.SetActive(false);
        }

        foreach (Text text in RankTexts)
        {
            text.gameObject.SetActive(false);
        }

        foreach (GameObject bg in ScoreTimerBG)
        {
            bg.SetActive(false);
        }

        foreach (Animator animator in ScorePointAnimators)
        {
            animator.gameObject.SetActive(false);
        }

        DodgedAnimator.gameObject.SetActive(false);

        //Destroy Stuff
        if(AirplanesComponents[0].currentRank == 1)
        {
            if (gdprAccepted)
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "game", TheLeagueBar.finalLPScore);
            }
        }
        else
        {
            if (gdprAccepted)
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, "game", TheLeagueBar.finalLPScore);
            }
        }

        foreach (Transform ring in Rings)
        {
            ring.gameObject.SetActive(false);
        }
        TheRocketPool.OnGameOver();
        TheBulletPool.OnGameOver();
        foreach (Transform Aircraft in Airplanes)
        {
            Aircraft.GetComponent<Control>().OnGameOver();
        }

        Crosshair.SetActive(false);
        RespawnInText.gameObject.SetActive(false);

        Walls.SetActive(false);

        playerAim.nearestPlaneArrow.gameObject.SetActive(false);

        RespawnInText.transform.parent.gameObject.SetActive(false);
        KilledByText.gameObject.SetActive(false);

        smoothFollow.enabled = false;
        //Destroy Stuff end

        BlackController.SetTrigger("Show");
        Names.SetActive(false);
        Stars.SetActive(true);

        #region Create Ranking List
        // Six parallel arrays, one per chart row: the player in row 0 and bots 1 to 5 after it,
        // before sorting.
        string[] rankingNames = new string[6];
        int[] rankingScores = new int[6];
        string[] rankingLevels = new string[6];

        rankingNames[0] = playerName;
        rankingScores[0] = score;
        rankingLevels[0] = "Lv" + currentLevel;

        for (int i = 1; i < 6; i++)
        {
            rankingNames[i] = AirplanesComponents[i].airplaneName;
            rankingScores[i] = AirplanesComponents[i].currentScore;
            // Bot levels are display only. In WOOD they are Lv1 or Lv2; otherwise they fall within
            // six levels of the player's, at least 1, so at level 10 they range from 4 to 15.
            if(TheLeagueBar.currentClassName == "WOOD")
            {
                rankingLevels[i] = "Lv" + UnityEngine.Random.Range(1, 3);
            }
            else
            {
                rankingLevels[i] = "Lv" + UnityEngine.Random.Range(currentLevel > 6 ? currentLevel - 6 : 1, currentLevel + 6);
            }
        }

        int playerRank = 0;
        realPlayerRank = 0;
        // Sorted by score, descending. Names and levels are swapped together so each row stays
        // intact.
        for (int i = 0; i < rankingScores.Length; i++)
        {
            for (int j = i; j < rankingScores.Length; j++)
            {
                if (rankingScores[i] < rankingScores[j])
                {
                    int tempInt = rankingScores[i];
                    string tempString = rankingNames[i];
                    string tempLevel = rankingLevels[i];
                    rankingScores[i] = rankingScores[j];
                    rankingNames[i] = rankingNames[j];
                    rankingLevels[i] = rankingLevels[j];
                    rankingScores[j] = tempInt;
                    rankingNames[j] = tempString;
                    rankingLevels[j] = tempLevel;
                }

                if (rankingNames[i] == playerName)
                {
                    playerRank = i + 1;
                    realPlayerRank = playerRank;
                }
            }
            // Whatever the sort finds, each row ends by setting both rank fields from the live
            // rank, so they leave the loop equal to AirplanesComponents[0].currentRank. When the
            // player's row ends up sixth it is labelled with that live rank, for example "14.
            // Name".
            if(i == 5 && rankingNames[i] == playerName)
            {
                rankingNames[i] = AirplanesComponents[0].currentRank + ". " + rankingNames[i];
                playerRank = AirplanesComponents[0].currentRank;
                realPlayerRank = playerRank;
            }
            else
            {
                // Rows are labelled "1.\t Name" for the first and "2. Name" onward.
                rankingNames[i] = (i + 1) + "." + (i == 0 ? "\t " : " ") + rankingNames[i];
                playerRank = AirplanesComponents[0].currentRank;
                realPlayerRank = playerRank;
            }
        }
        #endregion Create Ranking List

        //Calculate Data
        ShowStars(realPlayerRank);
        // Unlike the live rank text, this suffix is chosen by equality, with "th" for every rank
        // above 3.
        RankText.text = realPlayerRank + (realPlayerRank == 1 ? "st" : (realPlayerRank == 2 ? "nd" : (realPlayerRank == 3 ? "rd" : "th")));

        float baseWaitTime = 0.3f;
        bool firstRow = true;
        int lineNumber = 0;
        Chart.SetActive(true);

        foreach (string rankingName in rankingNames)
        {
            // Rows start at 0.7, 0.9, 1.1 seconds and so on, each 0.2 seconds after the last. The
            // highlighted row is the one numbered by the rank, capped at 6.
            StartCoroutine(AddChartLine(firstRow ? baseWaitTime + 0.4f : (baseWaitTime += 0.2f) + 0.4f, lineNumber, rankingName, rankingScores[lineNumber], rankingLevels[lineNumber], lineNumber + 1 == (realPlayerRank <= 6 ? realPlayerRank : 6)));
            if (firstRow)
            {
                firstRow = false;
            }

            lineNumber++;
        }

        PlayerPrefs.SetInt("Current_Level_Finished", 1);

        // Rank 1 earns 3000 experience and other ranks 2200 - rank * 100: rank 2 gets 2000, rank 6
        // gets 1600 and rank 20 gets 200. ShowLevelProgress turns the saved "Exp_Revenue" into
        // levels.
        exp = realPlayerRank == 1 ? 3000 : 2000 - (realPlayerRank * 100) + (200);
        PlayerPrefs.SetInt("Exp_Revenue", exp);
        // League points fall from 30 for first to 5 for sixth and are 0 below; they are kept only
        // in lp for OnMissionsSkipped.
        lp = realPlayerRank == 1 ? 30 : (realPlayerRank == 2 ? 25 : (realPlayerRank == 3 ? 20 : (realPlayerRank == 4 ? 15 : (realPlayerRank == 5 ? 10 : (realPlayerRank == 6 ? 5 : 0)))));
        // Incremented before saving, so the stored count already includes this match.
        PlayerPrefs.SetInt("Match_Counter", ++matchCounter);
        PlayerPrefs.SetInt("Last_Player_Rank", realPlayerRank);

        TheMissions.ForceUpdate();
        TheMissions.UpdateBars();
        // The third argument is the star count: 3 for first, 2 for second, 1 for third and 0
        // otherwise, as in ShowStars.
        TheMissions.OnGameOver(kills, ringsCounter, playerRank == 3 ? 1 : playerRank == 2 ? 2 : playerRank == 1 ? 3 : 0, rocketDodges, rocketHits, playerRank, hitsByRockets, dies);

        //Change Status of Startscene, so in a next start, game will broken at another point.
        StartScene.AppStart = false;
    }
    #endregion OnGameOver

    #region AddChartLine
    /// <summary>
    /// Types a row one character every 0.01 seconds: name, then level, then score. Text is
    /// appended, so the row texts must start empty.
    /// </summary>
    IEnumerator AddChartLine(float waitTime, int lineNumber, string name, int score, string level, bool isPlayer) //WRITE ONE CHAR
    {
        yield return new WaitForSeconds(waitTime);

        Text nameText = RowTexts[lineNumber];
        Text levelText = RowLevels[lineNumber];
        Text scoreText = RowScores[lineNumber];

        if (isPlayer)
        {
            nameText.color = chartPlayerColor;
            scoreText.color = nameText.color;
        }

        foreach (char c in name)
        {
            nameText.text += c;
            yield return new WaitForSeconds(.01f);
        }

        foreach (char c in level)
        {
            levelText.text += c;
            yield return new WaitForSeconds(.01f);
        }

        foreach (char c in score.ToString())
        {
            scoreText.text += c;
            yield return new WaitForSeconds(.01f);
        }

        if(lineNumber == 5)
        {
            yield return new WaitForSeconds(0.2f);
        }
    }
    #endregion AddChartLine

    int ringsCounter = 0;
    int kills = 0;
    #region OnEnemyHit
    /// <summary>
    /// Ignored once the match is over. A kill is worth 500 and a plain hit 150, and each one counts
    /// toward the hits handed to the missions.
    /// </summary>
    internal void OnEnemyHit(bool kill)
    {
        if (!gameAlive) return;

        score += kill ? 500 : 150;
        UpdateBotLiveScores(false);

        rocketHits++;

        float textScale = kill ? 1f : 0.7f;

        if (kill)
        {
            perfectParticles.Play();
            WhiteSplashController.SetTrigger("Show");
            DoHaptic(HapticTypes.HeavyImpact);

            kills++;

            // Clearing the aim's target after a kill makes the player's Aim drop the destroyed
            // plane.
            playerAim.nearestPlane = null;
        }
        else
        {
            DoHaptic(HapticTypes.MediumImpact);
            WhiteSplashController.SetTrigger("ShowLow");
        }

        // Score popups come in pairs: index and index + 1 show the same text, and only the first
        // is scaled.
        ScorePointTexts[scorePointIndex].text = kill ? "Kill!\n+500$ \n" : "+150$";
        ScorePointTexts[scorePointIndex + 1].text = kill ? "Kill!\n+500$ \n" : "+150$";
        ScorePointTexts[scorePointIndex].rectTransform.localScale = new Vector2(textScale, textScale);
        // Text slots 0, 2 and 4 map to animators 0, 1 and 2, so six popup texts and three
        // animators are expected.
        ScorePointAnimators[scorePointIndex == 0 ? 0 : scorePointIndex == 2 ? 1 : 2].SetTrigger("Show");
        
        // With six texts the index runs 0, 2, 4, and after 4 it exceeds 5 and wraps to 0.
        scorePointIndex += 2; //Only because 0 & 1 are 'nearly' at the same place
        if (scorePointIndex > ScorePointTexts.Length - 1)
        {
            scorePointIndex = 0;
        }
    }
    #endregion OnEnemyHit

    internal void OnPlayerHitByRocket()
    {
        hitsByRockets++;
    }

    int targetWarnings = 0;
    #region OnTargetWarning
    /// <summary>
    /// Counts rockets locked on the player. The sound, colour and starting scale of 0.35 are
    /// applied only when the left warning is not yet showing, so overlapping warnings do not
    /// restart it.
    /// </summary>
    internal void OnTargetWarning()
    {
        targetWarnings++;

        if (!TargetWarningImageLeft.gameObject.activeInHierarchy)
        {
            mAudioSource.PlayOneShot(TargetWarningSound);

            TargetWarningImageLeft.gameObject.SetActive(true);
            TargetWarningImageLeft.color = rocketChaseStart;
            TargetWarningImageLeft.rectTransform.localScale = new Vector2(0.35f, 0.35f);

            TargetWarningImageRight.gameObject.SetActive(true);
            TargetWarningImageRight.color = rocketChaseStart;
            TargetWarningImageRight.rectTransform.localScale = new Vector2(0.35f, 0.35f);

            WarningTextLeft.color = rocketChaseStart;
            WarningTextRight.color = rocketChaseStart;
        }
    }
    #endregion

    #region OnTargetWarningLost
    /// <summary>
    /// The counter is clamped at 0 only while no rocket is chasing, and the arrows are hidden only
    /// in that case.
    /// </summary>
    internal void OnTargetWarningLost()
    {
        targetWarnings--;

        if (rocketsChasePlayer < 1)
        {
            TargetWarningImageLeft.gameObject.SetActive(false);
            TargetWarningImageRight.gameObject.SetActive(false);

            if (targetWarnings < 0)
                targetWarnings = 0;
        }
    }
    #endregion

    #region OnRocketShotToPlayer
    /// <summary>
    /// Replaces chasingRocket with the new rocket, so the warning and any dodge always follow the
    /// latest one.
    /// </summary>
    internal void OnRocketShotToPlayer(Bullet rocket)
    {
        rocketsChasePlayer++;
        chasingRocket = rocket;

        if (!TargetWarningImageLeft.gameObject.activeInHierarchy)
        {
            TargetWarningImageLeft.gameObject.SetActive(true);
            TargetWarningImageLeft.color = rocketChaseStart;
            TargetWarningImageLeft.rectTransform.localScale = new Vector2(0.35f, 0.35f);

            TargetWarningImageRight.gameObject.SetActive(true);
            TargetWarningImageRight.color = rocketChaseStart;
            TargetWarningImageRight.rectTransform.localScale = new Vector2(0.35f, 0.35f);

            WarningTextLeft.color = rocketChaseStart;
            WarningTextRight.color = rocketChaseStart;
        }
    }
    #endregion OnRocketShotToPlayer

    #region OnRocketReachedPlayer
    /// <summary>
    /// The arrows are hidden only when no chasing rocket is left.
    /// </summary>
    internal void OnRocketReachedPlayer()
    {
        rocketsChasePlayer--;

        if (rocketsChasePlayer < 0)
            rocketsChasePlayer = 0;

        if (rocketsChasePlayer == 0)
        {
            TargetWarningImageLeft.gameObject.SetActive(false);
            TargetWarningImageRight.gameObject.SetActive(false);
        }
    }
    #endregion OnRocketReachedPlayer

    #region OnBarrelRoll
    /// <summary>
    /// A barrel roll dodges only the latest chasing rocket and only once its lerpTimer has reached
    /// 0.25. It pays 500, counts a dodge and hides the warning even if other rockets are still
    /// chasing.
    /// </summary>
    internal void OnBarrelRoll()
    {
        if (rocketsChasePlayer > 0 && chasingRocket.lerpTimer >= 0.25f)
        {
            chasingRocket.OnDodge();
            rocketDodges++;

            DodgedAnimator.SetTrigger("Show");
            score += 500;
            UpdateBotLiveScores();

            WhiteSplashController.SetTrigger("ShowLow");

            rocketsChasePlayer--;
            if (rocketsChasePlayer < 0)
                rocketsChasePlayer = 0;

            TargetWarningImageLeft.gameObject.SetActive(false);
            TargetWarningImageRight.gameObject.SetActive(false);

            DoHaptic(HapticTypes.HeavyImpact);
        }
    }
    #endregion OnBarrelRoll

    #region OnRingScored
    /// <summary>
    /// A ring pays 300 and shows a popup through the same paired slots as OnEnemyHit.
    /// </summary>
    internal void OnRingScored()
    {
        score += 300;
        ringsCounter++;
        UpdateBotLiveScores();

        ScorePointTexts[scorePointIndex].text = "+300$";
        ScorePointTexts[scorePointIndex+1].text = "+300$";
        ScorePointTexts[scorePointIndex].rectTransform.localScale = new Vector2(0.85f, 0.85f);
        ScorePointAnimators[scorePointIndex == 0 ? 0 : scorePointIndex == 2 ? 1 : 2].SetTrigger("Show");

        scorePointIndex+=2; //Only because 0 & 1 are 'nearly' at the same place
        WhiteSplashController.SetTrigger("Show");

        if (scorePointIndex > ScorePointTexts.Length - 1)
            scorePointIndex = 0;

        // A slower camera follow of 1.1 runs for 1.25 seconds, then ResetSmoothFollowTime restores
        // the default.
        smoothFollow.smoothDampTime = 1.1f;
        Invoke("ResetSmoothFollowTime", 1.25f);
    }
    #endregion OnRingScored

    int scorePointIndex = 0;
    bool timerCurrentRedColored = false;
    internal bool gameAlive = false;
    bool currentRespawn = false;
    #region OnPlayerDied
    /// <summary>
    /// Stops the camera, shows the killer's name and starts the respawn countdown. dies counts
    /// deaths for the missions.
    /// </summary>
    internal void OnPlayerDied(string attackerName)
    {
        smoothFollow.enabled = false;

        Crosshair.SetActive(false);
        BlackController.SetTrigger("Show");
        KilledByText.enabled = true;
        KilledByText.text = "Killed by:\n" + attackerName;

        RespawnInText.transform.parent.gameObject.SetActive(true);
        // Each RespawnSpeedLvl above 1 takes 0.1 seconds off the 4 second wait; for example level
        // 5 waits 4 - 0.1 * 4 = 3.6 seconds.
        respawnInTimer = 4f - ((PlayerPrefs.GetInt("RespawnSpeedLvl", 1) * 0.025f) - 0.025f) * 4f;
        currentRespawn = true;

        // The next auto rocket is rescheduled 15 to 24 s after the death, except in the very
        // first match, which has none.
        nextAutoRocketTime = matchCounter != 0 ? timer - (UnityEngine.Random.Range(15, 25)) : -1000;

        dies++;
    }
    #endregion OnPlayerDied

    #region OnPlayerRespawned
    /// <summary>
    /// Only during a match does it restore the camera with a quicker 0.75 damp for 1.5 seconds and
    /// bring back the crosshair and control after 3.5 seconds. The respawn text is hidden in every
    /// case.
    /// </summary>
    internal void OnPlayerRespawned()
    {
        if (gameAlive)
        {
            smoothFollow.smoothDampTime = 0.75f;
            smoothFollow.enabled = true;
            KilledByText.enabled = false;
            currentRespawn = false;

            BlackController.SetTrigger("Hide");

            Invoke("ResetSmoothFollowTime", 1.5f);
            // Invoke calls by method name, so renaming ActivateCrosshair or ResetSmoothFollowTime
            // silently breaks these delayed calls.
            Invoke("ActivateCrosshair", 3.5f);
        }

        RespawnInText.transform.parent.gameObject.SetActive(false);
    }
    #endregion OnPlayerRespawned

    #region ActivateCrosshair
    /// <summary>
    /// Gives control back to the player, but only if the match has not ended during the 3.5 second
    /// delay.
    /// </summary>
    void ActivateCrosshair()
    {
        //Also unsets OnHitCrosshair via Aim >> Crosshair Needed to Set False!
        if (gameAlive)
        {
            Crosshair.SetActive(true);
            Airplanes[0].GetComponent<Control>().currentControllable = true;
        }
    }
    #endregion ActivateCrosshair

    float smoothFollowDefaultTime;
    #region ResetSmoothFollowTime
    void ResetSmoothFollowTime()
    {
        smoothFollow.smoothDampTime = smoothFollowDefaultTime;
    }
    #endregion ResetSmoothFollowTime

    #region Missions Skips
    /// <summary>
    /// Shows the match reward with the score, experience and league points from the last
    /// OnGameOver.
    /// </summary>
    internal void OnMissionsSkipped() //Called by "Missions.cs" after sending "OnGameCompleted(skipped)", bei Migration ohne SKIP so lassen. "Alles Claimed". Dann kommt MatchReward.
    {
        MatchReward.UpdateTexts(score, exp, lp);

        MatchReward.gameObject.SetActive(true);
    }
    #endregion Missions Skips

    #region ShowStars
    /// <summary>
    /// Lights one star per place above fourth, at 0.2, 0.6 and 1.0 seconds, each with a haptic
    /// pulse. First place adds confetti at 1.3 seconds; other ranks show only the empty stars.
    /// </summary>
    void ShowStars(int rank)
    {
        Stars.SetActive(true);
        switch (rank)
        {
            default:
                break;
            case 1:
                StartCoroutine(ActivateGameObject(0.2f, Stars.transform.GetChild(0).GetChild(0).gameObject, true));
                StartCoroutine(ActivateGameObject(0.6f, Stars.transform.GetChild(1).GetChild(0).gameObject, true));
                StartCoroutine(ActivateGameObject(1f, Stars.transform.GetChild(2).GetChild(0).gameObject, true));
                StartCoroutine(ActivateGameObject(1.3f, ConfettiSystem, false));

                if (HapticEngine)
                {
                    StartCoroutine(ConfettiHaptic());
                }
                break;
            case 2:
                StartCoroutine(ActivateGameObject(0.2f, Stars.transform.GetChild(0).GetChild(0).gameObject, true));
                StartCoroutine(ActivateGameObject(0.6f, Stars.transform.GetChild(1).GetChild(0).gameObject, true));
                break;
            case 3:
                StartCoroutine(ActivateGameObject(0.2f, Stars.transform.GetChild(0).GetChild(0).gameObject, true));
                break;
        }
    }

    /// <summary>
    /// Three medium pulses at 1.3, 1.55 and 1.8 seconds, in step with the confetti.
    /// </summary>
    IEnumerator ConfettiHaptic()
    {
        yield return new WaitForSeconds(1.3f);

        for (int i = 0; i < 3; i++)
        {
            DoHaptic(HapticTypes.MediumImpact);
            yield return new WaitForSeconds(0.25f);
        }
    }
    #endregion ShowStars

    #region ActivateGameObject + DeactivateGameObject
    /// <summary>
    /// Waits, optionally vibrates, then activates the object; nothing cancels it, so it fires even
    /// if the screen changed meanwhile.
    /// </summary>
    IEnumerator ActivateGameObject(float seconds, GameObject go, bool haptic)
    {
        yield return new WaitForSeconds(seconds);
        if (haptic)
            DoHaptic(HapticTypes.MediumImpact);

        go.SetActive(true);
    }

    IEnumerator DeactivateGameObject(float seconds, GameObject go)
    {
        yield return new WaitForSeconds(seconds);
        go.SetActive(false);
    }
    #endregion ActivateGameObject + DeactivateGameObject

    #region OnPlayerNameChanged
    /// <summary>
    /// Cuts names to 13 characters and stores them; an empty field resets the stored name to
    /// "Player".
    /// </summary>
    public void OnPlayerNameChanged()
    {
        if (NameField.text != "")
        {
            if (NameField.text.Length > 13)
            {
                NameField.text = NameField.text.Substring(0, 13);
            }

            PlayerPrefs.SetString("PlayerName", NameField.text);
            playerName = NameField.text;
        }
        else
        {
            PlayerPrefs.SetString("PlayerName", "Player");
            playerName = "Player";
        }
    }
    #endregion OnPlayerNameChanged

    #region CheckDailyLoginBonus
    /// <summary>
    /// Uses the device's current date, so the MinValue guard in OnNetTimeSuccessfullyReaded always
    /// passes.
    /// </summary>
    void CheckDailyLoginBonus()
    {
        CurrentDateTime = DateTime.Today;
        OnNetTimeSuccessfullyReaded();
    }

    /// <summary>
    /// Handles the daily login streak by comparing "Next_Reward_Day" with today's short date
    /// string, which follows the device culture. It only acts while the main menu is not shown, and
    /// the date check is skipped during a match or without a date.
    /// </summary>
    void OnNetTimeSuccessfullyReaded()
    {
        if (!Main_Menu_Animator.gameObject.activeInHierarchy)
        {
            if (GameRunning == false && CurrentDateTime != DateTime.MinValue)
            {
                string nextRewardDay = PlayerPrefs.GetString("Next_Reward_Day", "");
                // Saved day equal to today extends the streak and moves it to tomorrow. Saved day
                // equal to tomorrow means today was already claimed and nothing is shown. Any
                // other value, such as a missed day or no key, resets the streak to 1.
                if (nextRewardDay == CurrentDateTime.ToShortDateString())
                {
                    PlayerPrefs.SetInt("Reward_Day", PlayerPrefs.GetInt("Reward_Day", 1) + 1);
                    PlayerPrefs.SetString("Next_Reward_Day", CurrentDateTime.AddDays(1).ToShortDateString()); //Today is Tomorrow
                    ShowDailyReward();
                }
                else if (nextRewardDay != CurrentDateTime.AddDays(1).ToShortDateString()) //Tomorrow is not today + 1, today is not next!
                {
                    PlayerPrefs.SetInt("Reward_Day", 1);
                    PlayerPrefs.SetString("Next_Reward_Day", CurrentDateTime.AddDays(1).ToShortDateString());
                    ShowDailyReward();
                }
                else
                {
                    if (StartScene.AppStart && matchCounter != 0)
                    {
                        TheMissions.displayedAtGameStart = true;
                        Missions.SetActive(true);
                    }
                    else
                    {
                        Main_Menu_Animator.gameObject.SetActive(true);
                        TheLeagueBar.UpdateBar();

                        Attentions[1].SetActive(TheMissions.Initialize());
                        TheMissions.ForceUpdate();
                        Shinys[1].SetActive(Attentions[1].activeSelf);
                    }

                    OnEverythingBuyed(true, true);
                }
            }
            else
            {
                if (StartScene.AppStart && matchCounter != 0)
                {
                    TheMissions.displayedAtGameStart = true;
                    Missions.SetActive(true);
                }
                else
                {
                    Main_Menu_Animator.gameObject.SetActive(true);
                    TheLeagueBar.UpdateBar();

                    Attentions[1].SetActive(TheMissions.Initialize());
                    TheMissions.ForceUpdate();
                    Shinys[1].SetActive(Attentions[1].activeSelf);
                }

                OnEverythingBuyed(true, true);
            }
        }
    }
    #endregion CheckDailyLoginBonus

    #region ShowDailyReward
    /// <summary>
    /// Shows the reward panel and its dark background; tapping DailyReward in OnButtonClicked
    /// closes both.
    /// </summary>
    void ShowDailyReward()
    {
        DailyRewardBlackAnimator.gameObject.SetActive(true);
        DailyReward.gameObject.SetActive(true);
    }
    #endregion ShowDailyReward

    #region ShowTutorial
    /// <summary>
    /// Runs the fake matchmaking before a match: it places the rings, shows "searching" with
    /// animated dots, then "Match found!" for 0.75 seconds, and calls StartGame.
    /// </summary>
    IEnumerator ShowTutorial()
    {
        Main_Menu_Animator.gameObject.SetActive(false);
        Tutorial.SetActive(true);

        SetRingPositions();

        SearchText.gameObject.SetActive(true);

        // Matches 0, 2 and 3 wait exactly 5 seconds and the others 3 to 4.5 seconds. The loop
        // steps in 0.5 seconds, so a draw of 3.2 really waits 3.5.
        float searchDuration = matchCounter == 0 || matchCounter == 2 || matchCounter == 3 ? 5f : UnityEngine.Random.Range(3f, 4.5f);

        // Chooses the tutorial picture: child 0 for the first two matches, 1 for the third and 2
        // after that. The fixed 5 second waits always show it, match 1 shows child 0, and later
        // matches show a random one only on a cold start.
        int tutorialMap = matchCounter <= 1 ? 0 : (matchCounter == 2 ? 1 : 2); //if first "0", if second "1", rest "2"
        tutorialBreakable = searchDuration == 5f;
        if (tutorialBreakable)
        {
            Tutorial.transform.GetChild(0).gameObject.SetActive(true);
            Tutorial.transform.GetChild(0).GetChild(tutorialMap).gameObject.SetActive(true);
        }
        else
        {
            if(matchCounter == 1)
            {
                Tutorial.transform.GetChild(0).gameObject.SetActive(true);
                Tutorial.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                if (matchCounter > 3 && StartScene.AppStart)
                {
                    Tutorial.transform.GetChild(0).gameObject.SetActive(true);
                    Tutorial.transform.GetChild(0).GetChild(UnityEngine.Random.Range(0, 3)).gameObject.SetActive(true);
                }
            }
        }

        float elapsed = 0f;
        int points = 1;

        while (elapsed < searchDuration)
        {
            // The dots cycle "..", "...", "....", ".....", "." every half second; case 5 sets
            // points to 0 so the increment below brings it back to 1.
            switch (points)
            {
                case 1:
                    PointsText.text = "..";
                    break;
                case 2:
                    PointsText.text = "...";
                    break;
                case 3:
                    PointsText.text = "....";
                    break;
                case 4:
                    PointsText.text = ".....";
                    break;
                case 5:
                    PointsText.text = ".";
                    points = 0;
                    break;
                default:
                    break;
            }

            points++;
            elapsed += 0.5f;
            yield return new WaitForSeconds(0.5f);

            if (elapsed >= 5.25f)
            {
                tutorialBreakable = false;
            }
        }

        SearchText.text = "Match found!";
        PointsText.text = "";
        yield return new WaitForSeconds(0.75f);

        SearchText.gameObject.SetActive(false);
        Tutorial.SetActive(false);

        StartGame();
    }
    #endregion ShowTutorial

    #region ShowLevelProgress
    /// <summary>
    /// Turns the saved "Exp_Revenue" into levels, leftover experience and wheel spins and saves
    /// them at once. When the main menu is visible it then animates the bar level by level;
    /// otherwise it sets the final values directly. Without new experience it only redraws the bar.
    /// </summary>
    IEnumerator ShowLevelProgress()
    {
        currentLevel = PlayerPrefs.GetInt("Current_Level", 1);
        int reachedLevel = currentLevel;
        int earnedSpins = 0;
        float currentLevelExp = PlayerPrefs.GetInt("Current_Level_Exp", 0);
        int finaltotalExp = PlayerPrefs.GetInt("Current_Total_Exp", 0); //newtotalexp
        float neededExpToFinishCurrentLevel;

        float revenueExp = PlayerPrefs.GetInt("Exp_Revenue", 0);

        finaltotalExp += (int)revenueExp;
        // Starts the animation's total at half the final total. The step of finaltotalExp /
        // currentTotalExp * 15 begins at 30 and shrinks as currentTotalExp grows, so the bar slows
        // toward the end.
        float currentTotalExp = finaltotalExp / 2;

        float speedMofifier = 15;

        // The revenue is cleared and the total saved before the first yield, so a stopped or
        // restarted coroutine cannot award the same experience twice.
        PlayerPrefs.SetInt("Current_Level_Finished", 0);
        PlayerPrefs.SetInt("Exp_Revenue", 0);
        PlayerPrefs.SetInt("Current_Total_Exp", finaltotalExp);

        // Experience still missing for the current level; for example 200 of 800 at level 2 leaves
        // 600.
        neededExpToFinishCurrentLevel = 500 + (currentLevel - 1) * 300 - currentLevelExp;
        int finalLvl = currentLevel;
        float finalExp = 0;
        int levelJumps = 0;
        ExpTexts[0].text = "+" + revenueExp;
        ExpTexts[1].text = ExpTexts[0].text;
        bool expEarned = revenueExp > 0;
        if (!expEarned)
        {
            currentLevel = PlayerPrefs.GetInt("Current_Level", 1);
            LevelText.text = "Lv " + currentLevel;
            LevelImageBar.fillAmount = currentLevelExp / (500 + (currentLevel - 1) * 300);
            LevelProgressText.text = (int)currentLevelExp + "/" + (500 + (currentLevel - 1) * 300);
            LevelProgress = null;
            yield break;
        }
        // Leftover experience is carried across levels. At level 1 with 0 experience, earning 3000
        // passes levels 1 (500), 2 (800) and 3 (1100), leaving 600 towards level 4.
        if (revenueExp >= neededExpToFinishCurrentLevel)
        {
            finalLvl++;
            levelJumps++;
            reachedLevel++;

            // A spin is earned on reaching levels 4, 7, 10 and so on, where reachedLevel - 1 is a
            // multiple of 3.
            if ((reachedLevel - 1) % 3 == 0)
                earnedSpins++;

            revenueExp -= neededExpToFinishCurrentLevel;

            while(revenueExp > 0)
            {
                neededExpToFinishCurrentLevel = 500 + (reachedLevel - 1) * 300;
                if (revenueExp >= neededExpToFinishCurrentLevel)
                {
                    finalLvl++;
                    levelJumps++;
                    reachedLevel++;

                    if ((reachedLevel - 1) % 3 == 0)
                        earnedSpins++;

                    // An exact match leaves revenueExp at 0, which ends the loop with finalExp
                    // still 0, a fresh level with no leftover.
                    revenueExp -= neededExpToFinishCurrentLevel;
                }
                else
                {
                    finalExp = revenueExp;
                    revenueExp = 0;
                }
            }
        }
        else
        {
            finalLvl = currentLevel;
            finalExp = currentLevelExp + revenueExp;
        }

        // Saved before any animation, so the saved progress does not depend on the animation
        // finishing.
        PlayerPrefs.SetInt("Current_Level", finalLvl);
        PlayerPrefs.SetInt("Current_Level_Exp", (int)finalExp);
        PlayerPrefs.SetInt("Available_Spins", availableSpins + earnedSpins);

        if (!mainMenuHidden)
        {
            LevelBarAnimator.SetTrigger("ScaleUp");
            if (expEarned)
            {
                ExpAnimator.speed = 0.7f;
                ExpAnimator.SetTrigger("Show");
            }

            yield return new WaitForSeconds(0.25f);

            WaitForSeconds waitForSeconds = new WaitForSeconds(0.01f);
            neededExpToFinishCurrentLevel = 500 + (currentLevel - 1) * 300;
            for (int i = 0; i < levelJumps; i++)
            {
                // Fills the old level up to its requirement one step per 0.01 seconds, then
                // increments the shown level, plays the level-up effects and restarts the bar from
                // 0.
                for (float j = currentLevelExp; j <= neededExpToFinishCurrentLevel; j += (finaltotalExp / currentTotalExp) * speedMofifier)
                {
                    float expStep = (finaltotalExp / currentTotalExp) * speedMofifier;
                    currentLevelExp += expStep;
                    currentTotalExp += expStep;
                    LevelImageBar.fillAmount = currentLevelExp / neededExpToFinishCurrentLevel;
                    LevelProgressText.text = (int)currentLevelExp + "/" + (500 + (currentLevel - 1) * 300);
                    yield return waitForSeconds;
                }

                currentLevel++;
                LevelText.text = "Lv " + currentLevel;
                LevelProgressText.text = (int)currentLevelExp + "/" + (int)neededExpToFinishCurrentLevel;
                LevelTextAnimator.SetTrigger("Scale");
                LevelUpAnimator.SetTrigger("Show");
                mAudioSource.PlayOneShot(LevelUpSound);

                currentLevelExp = 0;

                neededExpToFinishCurrentLevel = 500 + (currentLevel - 1) * 300;

                // Mirrors the spin rule above while the menu is shown, updating the spin text from
                // the in-memory count.
                if ((currentLevel - 1 != 0) && (currentLevel - 1) % 3 == 0)
                {
                    availableSpins++;
                    UpdateAvailableSpins(false);
                }

                if (!mainMenuHidden)
                {
                    DoHaptic(HapticTypes.HeavyImpact);
                }
            }

            // Fills the last level up to the leftover experience, then the exact final values are
            // written to hide rounding in the steps.
            for (float i = currentLevelExp; i <= finalExp; i += (finaltotalExp / currentTotalExp) * speedMofifier)
            {
                float expStep = (finaltotalExp / currentTotalExp) * speedMofifier;
                currentLevelExp += expStep;
                currentTotalExp += expStep;
                LevelImageBar.fillAmount = currentLevelExp / neededExpToFinishCurrentLevel;
                LevelProgressText.text = (int)currentLevelExp + "/" + (500 + (currentLevel - 1) * 300);
                yield return waitForSeconds;
            }
            LevelImageBar.fillAmount = finalExp / neededExpToFinishCurrentLevel;
            LevelText.text = "Lv " + currentLevel;
            LevelProgressText.text = (int)finalExp + "/" + (500 + (currentLevel - 1) * 300);

            LevelBarAnimator.SetTrigger("ScaleDown");
            LevelBarAnimator.SetTrigger("LevelShowCase");
            LevelProgress = null;

            if (!mainMenuHidden && !Tutorial.activeInHierarchy)
            {
                mAudioSource.PlayOneShot(MenuSound);
            }
        }
        else
        {
            // With a sub-screen open, the bar jumps straight to the saved level and experience.
            currentLevel = PlayerPrefs.GetInt("Current_Level", 1);
            LevelText.text = "Lv " + currentLevel;
            LevelImageBar.fillAmount = PlayerPrefs.GetInt("Current_Level_Exp", 0) / (500f + (currentLevel - 1) * 300);
            LevelProgressText.text = (int)finalExp + "/" + (500 + (currentLevel - 1) * 300);
        }

        // Reloads the spin count that was saved above so the button matches the stored value.
        UpdateAvailableSpins(true);
    }
    #endregion ShowLevelProgress
}
