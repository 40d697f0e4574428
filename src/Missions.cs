/*
 * Tracks four timed missions (slot 0 and 1 daily, 2 weekly, 3 monthly) whose type, progress, claim
 * flag and end time persist in PlayerPrefs and are mirrored in fields. Update checks the end times
 * once per second, writes the countdowns and rerolls expired slots through SetNewMissions.
 * UpdateMissions rereads the prefs and lays out each slot as in progress, awaiting claim or
 * claimed. OnGameOver adds match stats to the stored progress, which the fields pick up on the
 * next UpdateMissions. OnPointerUp claims rewards, closes the screen or starts a rewarded video
 * whose listener callbacks apply a skip or recharge reroll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Acts as a reward-video listener: Start adds it to TheRewardVideoAdapter.rewardListeners and
/// OnDestroy removes it, and between the two the adapter can call OnVideoAdRewarded, OnVideoClosed,
/// OnAvailabilityChanged and OnVideoAdFailed.
/// </summary>
public class Missions : MonoBehaviour, MyVideoRewardListener{

    /// <summary>
    /// Seconds between two countdown and expiry checks in Update.
    /// </summary>
    const int CHECK_INTERVALL = 1;
    /// <summary>
    /// Starts just above the interval so the first Update runs the check at once; ForceUpdate sets
    /// the same value for the same effect.
    /// </summary>
    float checkIntervallTimer = CHECK_INTERVALL + 0.1f;

    /// <summary>
    /// All per-slot UI arrays below use index 0 for daily 1, 1 for daily 2, 2 for weekly and 3 for
    /// monthly, and need at least four entries since every index up to 3 is read directly.
    /// </summary>
    public Text[] TimerTexts;
    public Text[] MissionTexts;
    public GameObject[] CollectPrizeTexts;
    public Image[] ButtonImages;
    public GameObject[] Hooks;
    public SimpleHealthBar[] SimpleBars;
    public GameObject[] Shinys;

    /// <summary>
    /// Index 0 is the normal button and recharge tint, index 1 marks a finished slot whose prize is
    /// not yet collected, and index 2 tints the recharge button while a rewarded video is
    /// available.
    /// </summary>
    public Color[] ButtonColors;

    /// <summary>
    /// A skip button is shown only for a slot still in progress, and only while a video is
    /// available, as decided in OnAvailabilityChanged.
    /// </summary>
    public GameObject[] SkipButtons;
    /// <summary>
    /// Recharge buttons are activated only for claimed slots, in UpdateMissions and the claim cases
    /// of OnPointerUp; OnAvailabilityChanged only changes their colour.
    /// </summary>
    public Image[] RechargeButtons;
    public GameObject[] RechargeShinys;

    public Animator Black_Screen_Animator;
    public MissionReward MissionReward;
    /// <summary>
    /// End times compared against the local DateTime.Now; set in SetNewMissions or parsed from
    /// prefs in Initialize, where they carry whole minutes only.
    /// </summary>
    private DateTime nextDailyEnd1;
    private DateTime nextDailyEnd2;
    private DateTime nextWeeklyEnd;
    private DateTime nextMonthlyEnd;
    private Animator mAnimator;
    public GameManager TheGameManager;
    public Animator Main_Menu_Animator;
    private AudioSource mAudioSource;
    public AudioClip SoftClick, HardClick, RechargedSound;
    public Shop MainMenuShop;
    public LeagueBar TheLeagueBar;
    public RewardVideoAdapter TheRewardVideoAdapter;

    /// <summary>
    /// One-based slot number (1 to 4) of the pending skip, unlike the zero-based arrays;
    /// SetNewMissions is given one true flag by comparing it with 1 to 4.
    /// </summary>
    int skipButtonNumber = -1;
    int rechargeButtonNumber = -1;

    /// <summary>
    /// Set from outside. When true, Start skips Initialize, OnEnable skips the refresh, OnShowed
    /// animates progress, league points from claims are stored in LP_REVENUE_AFTER_GAME, a claim
    /// leaves the screen open, and going back calls OnMissionsSkipped.
    /// </summary>
    internal bool displayedAfterRank = false;
    /// <summary>
    /// When true, OnEnable skips its refresh and claimed league points go to LP_REVENUE_AFTER_GAME
    /// instead of the league bar.
    /// </summary>
    internal bool displayedAtGameStart = false;

    /// <summary>
    /// Blocks a second back press, or a skip or recharge, once the hide animation has been started;
    /// OnEnable clears it for the next opening.
    /// </summary>
    bool backArrowPressed = false;

    /// <summary>
    /// Cached copies of the stored missions; a type from 0 to 11 selects the label, the target
    /// count and the match stat, and the caches change only when UpdateMissions rereads the prefs.
    /// </summary>
    int daily1MissionType, daily2MissionType, weeklyMissionType, monthlyMissionType;
    int daily1MissionValue, daily2MissionValue, weeklyMissionValue, monthlyMissionValue;
    int daily1MaxValue, daily2MaxValue, weeklyMaxValue, monthlyMaxValue;

    /// <summary>
    /// True while a rewarded video for a skip or recharge is pending; OnPointerUp ignores every
    /// press while either is set, and the video callbacks or OnVideoAdFailed clear them.
    /// </summary>
    bool skipPressed = false;
    bool rechargePressed = false;

    /// <summary>
    /// Amounts of the most recent claim only, passed to MissionReward by OnBackArrowPressed.
    /// </summary>
    int dollars = 0;
    int exp = 0;
    int lps = 0;

    // Use this for initialization
    void Start () {
		
        // Unity runs OnEnable before Start on first activation, so the first OnEnable refresh
        // reads the prefs before Initialize has had a chance to create any missions.
        mAnimator = GetComponent<Animator>();
        mAudioSource = GetComponent<AudioSource>();
        // The listener is registered before availability is queried, so later availability changes
        // from the adapter also reach this component.
        TheRewardVideoAdapter.rewardListeners.Add(this);
        OnAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());
        // Initialize loads or creates the end times that Update compares against; it is not run
        // here when displayedAfterRank is set.
        if (!displayedAfterRank)
            Initialize();
    }

    void OnEnable()
    {
        // Runs on every activation, not only the first, so the flags below are reset each time the
        // screen opens.
        Black_Screen_Animator.SetTrigger("SwitchToShop");
        backArrowPressed = false;
        // Cleared so a claim made during an earlier opening does not make the next back press open
        // MissionReward.
        missionCompleted = false;
        if (!displayedAfterRank && !displayedAtGameStart)
        {
            // The after-match and game-start modes skip this refresh and keep whatever the fields
            // hold until their own update.
            UpdateMissions(true);
            // Snaps the four bars to the values just read, without smooth filling.
            UpdateBars();
        }
    }

    /// <summary>
    /// Starts the count-up animation only in after-match mode; the coroutine handle is kept so
    /// OnBackArrowPressed can stop it early.
    /// </summary>
    public void OnShowed()
    {
        if(displayedAfterRank)
            showProgress = StartCoroutine(ShowProgress());
    }

    /// <summary>
    /// A missing First_Missions_Start key reads as 1 and marks the first run, which creates all
    /// four missions with the fixed first types; otherwise the four saved end times are parsed.
    /// Returns what UpdateMissions(true) returns: whether any finished slot still has an unclaimed
    /// prize.
    /// </summary>
    internal bool Initialize()
    {
        if (PlayerPrefs.GetInt("First_Missions_Start", 1) == 1)
        {
            // The flag is cleared before the missions are created, so a later call takes the parse
            // branch even if this one is interrupted.
            PlayerPrefs.SetInt("First_Missions_Start", 0);
            SetNewMissions(true, true, true, true, true);
        }
        else
        {
            // Saved with the format "yyyyMMddHHmm", so the seconds are lost: an end time of
            // 14:37:50 comes back as 14:37:00.
            nextDailyEnd1 = DateTime.ParseExact(PlayerPrefs.GetString("NextDailyDate1"), "yyyyMMddHHmm", null);
            nextDailyEnd2 = DateTime.ParseExact(PlayerPrefs.GetString("NextDailyDate2"), "yyyyMMddHHmm", null);
            nextWeeklyEnd = DateTime.ParseExact(PlayerPrefs.GetString("NextWeeklyDate"), "yyyyMMddHHmm", null);
            nextMonthlyEnd = DateTime.ParseExact(PlayerPrefs.GetString("NextMonthlyDate"), "yyyyMMddHHmm", null);
        }
        return UpdateMissions(true);
    }

    /// <summary>
    /// Keeps the adapter from calling back into a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        TheRewardVideoAdapter.rewardListeners.Remove(this);
    }

    /// <summary>
    /// Pushes the timer past the interval and runs Update directly, so expiry checks and countdown
    /// texts happen now instead of up to a second later.
    /// </summary>
    internal void ForceUpdate()
    {
        checkIntervallTimer = CHECK_INTERVALL+0.1f;
        Update();
    }

    /// <summary>
    /// smoothFill is turned off around each UpdateBar call and back on after it, so these four
    /// calls run without it and later calls, such as those in ShowProgress, run with it on.
    /// </summary>
    internal void UpdateBars()
    {
        SimpleBars[0].smoothFill = false;
        SimpleBars[0].UpdateBar(daily1MissionValue, daily1MaxValue);
        SimpleBars[0].smoothFill = true;

        SimpleBars[1].smoothFill = false;
        SimpleBars[1].UpdateBar(daily2MissionValue, daily2MaxValue);
        SimpleBars[1].smoothFill = true;

        SimpleBars[2].smoothFill = false;
        SimpleBars[2].UpdateBar(weeklyMissionValue, weeklyMaxValue);
        SimpleBars[2].smoothFill = true;

        SimpleBars[3].smoothFill = false;
        SimpleBars[3].UpdateBar(monthlyMissionValue, monthlyMaxValue);
        SimpleBars[3].smoothFill = true;
    }

    /// <summary>
    /// Snapshots the cached progress, rereads the prefs that OnGameOver wrote, then for each slot
    /// that gained sets its bar to the new value and counts the text up by one every 0.05 s, with
    /// 0.15 s pauses between slots. For example, old 3, new 7 and target 6 show 4/6, 5/6 and 6/6.
    /// </summary>
    IEnumerator ShowProgress()
    {
        int oldValue1 = daily1MissionValue;
        int oldValue2 = daily2MissionValue;
        int oldValue3 = weeklyMissionValue;
        int oldValue4 = monthlyMissionValue;
        // finalUpdate false only refreshes the fields, leaving the old texts in place so the
        // count-up starts from them.
        UpdateMissions(false);
        // One wait object is reused for every count step.
        WaitForSeconds wfs = new WaitForSeconds(0.05f);
        if(oldValue1 < daily1MissionValue) {
            SimpleBars[0].UpdateBar(daily1MissionValue, daily1MaxValue);
            // The target caps the count, so the text never shows more than the maximum even when
            // stored progress is above it.
            while(oldValue1 < daily1MissionValue && oldValue1 < daily1MaxValue)
            {
                oldValue1++;
                MissionTexts[0].text = (daily1MissionType == 0 ? "Kills: " : (daily1MissionType == 1 ? "Matches: " : (daily1MissionType == 2 ? "Rings: " : (daily1MissionType == 3 ? "Stars: " : (daily1MissionType == 4 ? "1st Place: " : (daily1MissionType == 5 ? "Rocket Dodges: " : (daily1MissionType == 6 ? "Rocket Hits: " : (daily1MissionType == 7 ? "Lost Matches: " : (daily1MissionType == 8 ? "Hit by Rocket: " : (daily1MissionType == 9 ? "2nd or Better: " : (daily1MissionType == 10 ? "3rd or Better: " : (daily1MissionType == 11 ? "Got Killed: " : "")))))))))))) + oldValue1 + "/" + daily1MaxValue;
                yield return wfs;
            }
        }
        yield return new WaitForSeconds(0.15f);
        if (oldValue2 < daily2MissionValue)
        {
            SimpleBars[1].UpdateBar(daily2MissionValue, daily2MaxValue);
            while (oldValue2 < daily2MissionValue && oldValue2 < daily2MaxValue)
            {
                oldValue2++;
                MissionTexts[1].text = (daily2MissionType == 0 ? "Kills: " : (daily2MissionType == 1 ? "Matches: " : (daily2MissionType == 2 ? "Rings: " : (daily2MissionType == 3 ? "Stars: " : (daily2MissionType == 4 ? "1st Place: " : (daily2MissionType == 5 ? "Rocket Dodges: " : (daily2MissionType == 6 ? "Rocket Hits: " : (daily2MissionType == 7 ? "Lost Matches: " : (daily2MissionType == 8 ? "Hit by Rocket: " : (daily2MissionType == 9 ? "2nd or Better: " : (daily2MissionType == 10 ? "3rd or Better: " : (daily2MissionType == 11 ? "Got Killed: " : "")))))))))))) + oldValue2 + "/" + daily2MaxValue;
                yield return wfs;
            }
        }
        yield return new WaitForSeconds(0.15f);
        if (oldValue3 < weeklyMissionValue)
        {
            SimpleBars[2].UpdateBar(weeklyMissionValue, weeklyMaxValue);
            while (oldValue3 < weeklyMissionValue && oldValue3 < weeklyMaxValue)
            {
                oldValue3++;
                MissionTexts[2].text = (weeklyMissionType == 0 ? "Kills: " : (weeklyMissionType == 1 ? "Matches: " : (weeklyMissionType == 2 ? "Rings: " : (weeklyMissionType == 3 ? "Stars: " : (weeklyMissionType == 4 ? "1st Place: " : (weeklyMissionType == 5 ? "Rocket Dodges: " : (weeklyMissionType == 6 ? "Rocket Hits: " : (weeklyMissionType == 7 ? "Lost Matches: " : (weeklyMissionType == 8 ? "Hit by Rocket: " : (weeklyMissionType == 9 ? "2nd or Better: " : (weeklyMissionType == 10 ? "3rd or Better: " : (weeklyMissionType == 11 ? "Got Killed: " : "")))))))))))) + oldValue3 + "/" + weeklyMaxValue;
                yield return wfs;
            }
        }
        yield return new WaitForSeconds(0.15f);
        // The monthly bar is updated without the increase check used above; with no gain the while
        // condition stops the loop before any text change.
        SimpleBars[3].UpdateBar(monthlyMissionValue, monthlyMaxValue);
        while (oldValue4 < monthlyMissionValue && oldValue4 < monthlyMaxValue)
        {
            oldValue4++;
            MissionTexts[3].text = (monthlyMissionType == 0 ? "Kills: " : (monthlyMissionType == 1 ? "Matches: " : (monthlyMissionType == 2 ? "Rings: " : (monthlyMissionType == 3 ? "Stars: " : (monthlyMissionType == 4 ? "1st Place: " : (monthlyMissionType == 5 ? "Rocket Dodges: " : (monthlyMissionType == 6 ? "Rocket Hits: " : (monthlyMissionType == 7 ? "Lost Matches: " : (monthlyMissionType == 8 ? "Hit by Rocket: " : (monthlyMissionType == 9 ? "2nd or Better: " : (monthlyMissionType == 10 ? "3rd or Better: " : (monthlyMissionType == 11 ? "Got Killed: " : "")))))))))))) + oldValue4 + "/" + monthlyMaxValue;
            yield return wfs;
        }
        yield return new WaitForSeconds(0.15f);
        // Lays out finished slots as claimable only once the counting is done.
        UpdateMissions(true);
    }
    // Update is called once per frame
    void Update () {

        // Accumulates frame time so the check below runs about once per CHECK_INTERVALL seconds.
        checkIntervallTimer += Time.deltaTime;
        if (checkIntervallTimer > CHECK_INTERVALL)
        {
            bool daily1Update = false;
            bool daily2Update = false;
            bool weeklyUpdate = false;
            bool monthlyUpdate = false;

            // A minute is added to the remaining time because stored end dates are cut to whole
            // minutes and the periods are one minute short (1439, 10079, 43199 minutes); for
            // example 1438 min 59 s left shows as 23h 59m 59s.
            TimeSpan sub = nextDailyEnd1.Subtract(DateTime.Now);
            // An expired slot is only marked here; its countdown text is still written before the
            // reroll below.
            if (nextDailyEnd1 < DateTime.Now)
            {
                daily1Update = true;
            }
            sub = sub.Add(TimeSpan.FromMinutes(1));
            // %h, %m and %s are the hour, minute and second components, not totals, so a daily
            // countdown relies on staying under a day.
            TimerTexts[0].text = sub.ToString(@"%h") + "h " + sub.ToString(@"%m") + "m " + sub.ToString(@"%s") + "s";

            sub = nextDailyEnd2.Subtract(DateTime.Now);
            if (nextDailyEnd2 < DateTime.Now)
            {
                daily2Update = true;
            }
            sub = sub.Add(TimeSpan.FromMinutes(1));
            TimerTexts[1].text = sub.ToString(@"%h") + "h " + sub.ToString(@"%m") + "m " + sub.ToString(@"%s") + "s";

            sub = nextWeeklyEnd.Subtract(DateTime.Now);
            if (nextWeeklyEnd < DateTime.Now)
            {
                weeklyUpdate = true;
            }
            sub = sub.Add(TimeSpan.FromMinutes(1));
            // The week period is 10079 minutes, so right after a weekly reroll in this session,
            // with seconds kept, the shown time is 10079 + 1 minutes, that is 7d 0h 0m 0s.
            TimerTexts[2].text = sub.ToString(@"%d") + "d " + sub.ToString(@"%h") + "h " + sub.ToString(@"%m") + "m " + sub.ToString(@"%s") + "s";

            sub = nextMonthlyEnd.Subtract(DateTime.Now);
            if (nextMonthlyEnd < DateTime.Now)
            {
                monthlyUpdate = true;
            }
            sub = sub.Add(TimeSpan.FromMinutes(1));
            TimerTexts[3].text = sub.ToString(@"%d") + "d " + sub.ToString(@"%h") + "h " + sub.ToString(@"%m") + "m " + sub.ToString(@"%s") + "s";
            
            // Only the expired slots are rerolled, with random types; SetNewMissions stores new
            // end times, so the next check does not fire again for them.
            if (daily1Update || daily2Update || weeklyUpdate || monthlyUpdate)
                SetNewMissions(daily1Update, daily2Update, weeklyUpdate, monthlyUpdate, false);

            // Restarting from zero gives a full interval before the next check.
            checkIntervallTimer = 0;
        }
    }

    /// <summary>
    /// Rereads the type, progress and finished flags from the prefs, derives each target, and with
    /// finalUpdate lays out all four slots. Returns true only if finalUpdate is set and a finished
    /// slot still waits for its prize, so a call with false always returns false.
    /// </summary>
    private bool UpdateMissions(bool finalUpdate)
    {
        daily1MissionType = PlayerPrefs.GetInt("DailyMission1Type", 0);
        daily2MissionType = PlayerPrefs.GetInt("DailyMission2Type", 0);
        weeklyMissionType = PlayerPrefs.GetInt("WeeklyMissionType", 0);
        monthlyMissionType = PlayerPrefs.GetInt("MonthlyMissionType", 0);

        daily1MissionValue = PlayerPrefs.GetInt("DailyMission1_Value", 0);
        daily2MissionValue = PlayerPrefs.GetInt("DailyMission2_Value", 0);
        weeklyMissionValue = PlayerPrefs.GetInt("WeeklyMission_Value", 0);
        monthlyMissionValue = PlayerPrefs.GetInt("MonthlyMission_Value", 0);
        // Targets per type, one table per slot; for type 0 they grow 40, 70, 300 and 700. A type
        // outside 0 to 11 gets 0, and since progress is never below 0 such a slot is laid out as
        // finished.
        daily1MaxValue = (daily1MissionType == 0 ? 40 : (daily1MissionType == 1 ? 6 : (daily1MissionType == 2 ? 40 : (daily1MissionType == 3 ? 10 : (daily1MissionType == 4 ? 3 : (daily1MissionType == 5 ? 15 : (daily1MissionType == 6 ? 120 : (daily1MissionType == 7 ? 6 : (daily1MissionType == 8 ? 20 : (daily1MissionType == 9 ? 4 : (daily1MissionType == 10 ? 5 : (daily1MissionType == 11 ? 12 : 0))))))))))));
        daily2MaxValue = (daily2MissionType == 0 ? 70 : (daily2MissionType == 1 ? 10 : (daily2MissionType == 2 ? 70 : (daily2MissionType == 3 ? 18 : (daily2MissionType == 4 ? 7 : (daily2MissionType == 5 ? 25 : (daily2MissionType == 6 ? 200 : (daily2MissionType == 7 ? 12 : (daily2MissionType == 8 ? 35 : (daily2MissionType == 9 ? 9 : (daily2MissionType == 10 ? 11 : (daily2MissionType == 11 ? 20 : 0))))))))))));
        weeklyMaxValue = (weeklyMissionType == 0 ? 300 : (weeklyMissionType == 1 ? 50 : (weeklyMissionType == 2 ? 300 : (weeklyMissionType == 3 ? 70 : (weeklyMissionType == 4 ? 20 : (weeklyMissionType == 5 ? 100 : (weeklyMissionType == 6 ? 850 : (weeklyMissionType == 7 ? 50 : (weeklyMissionType == 8 ? 120 : (weeklyMissionType == 9 ? 25 : (weeklyMissionType == 10 ? 30 : (weeklyMissionType == 11 ? 75 : 0))))))))))));
        monthlyMaxValue = (monthlyMissionType == 0 ? 700 : (monthlyMissionType == 1 ? 120 : (monthlyMissionType == 2 ? 700 : (monthlyMissionType == 3 ? 150 : (monthlyMissionType == 4 ? 50 : (monthlyMissionType == 5 ? 220 : (monthlyMissionType == 6 ? 2000 : (monthlyMissionType == 7 ? 120 : (monthlyMissionType == 8 ? 260 : (monthlyMissionType == 9 ? 60 : (monthlyMissionType == 10 ? 70 : (monthlyMissionType == 11 ? 200 : 0))))))))))));

        bool prizeUnclaimed = false;
        // Without finalUpdate no UI is touched, which ShowProgress depends on.
        if (finalUpdate) {
            //update daily 1
            if (daily1MissionValue < daily1MaxValue)
            {
                // In-progress slots get label plus progress over target, such as "Kills: 12/40".
                // The text and bar are not re-activated here; SetNewMissions does that when a slot
                // is rerolled.
                MissionTexts[0].text = (daily1MissionType == 0 ? "Kills: " : (daily1MissionType == 1 ? "Matches: " : (daily1MissionType == 2 ? "Rings: " : (daily1MissionType == 3 ? "Stars: " : (daily1MissionType == 4 ? "1st Place: " : (daily1MissionType == 5 ? "Rocket Dodges: " : (daily1MissionType == 6 ? "Rocket Hits: " : (daily1MissionType == 7 ? "Lost Matches: " : (daily1MissionType == 8 ? "Hit by Rocket: " : (daily1MissionType == 9 ? "2nd or Better: " : (daily1MissionType == 10 ? "3rd or Better: " : (daily1MissionType == 11 ? "Got Killed: " : "")))))))))))) + daily1MissionValue + "/" + daily1MaxValue;
                SimpleBars[0].UpdateBar(daily1MissionValue, daily1MaxValue);
            } else
            {
                // A reached target hides text, bar and skip button for the slot, which then stays
                // finished until SetNewMissions resets it.
                MissionTexts[0].gameObject.SetActive(false);
                SimpleBars[0].gameObject.SetActive(false);
                SkipButtons[0].SetActive(false);
                // A finished flag of 0 means the prize waits: prize colour, collect text and
                // shine. 1 means it was claimed: hook and recharge button.
                if (PlayerPrefs.GetInt("Daily1Finished", 0) == 0) {
                    ButtonImages[0].color = ButtonColors[1];
                    CollectPrizeTexts[0].SetActive(true);
                    prizeUnclaimed = true;
                    Shinys[0].SetActive(true);
                }
                else
                {
                    ButtonImages[0].color = ButtonColors[0];
                    Hooks[0].SetActive(true);
                    RechargeButtons[0].gameObject.SetActive(true);
                }
            }

            //update daily 2
            if (daily2MissionValue < daily2MaxValue) {
                MissionTexts[1].text = (daily2MissionType == 0 ? "Kills: " : (daily2MissionType == 1 ? "Matches: " : (daily2MissionType == 2 ? "Rings: " : (daily2MissionType == 3 ? "Stars: " : (daily2MissionType == 4 ? "1st Place: " : (daily2MissionType == 5 ? "Rocket Dodges: " : (daily2MissionType == 6 ? "Rocket Hits: " : (daily2MissionType == 7 ? "Lost Matches: " : (daily2MissionType == 8 ? "Hit by Rocket: " : (daily2MissionType == 9 ? "2nd or Better: " : (daily2MissionType == 10 ? "3rd or Better: " : (daily2MissionType == 11 ? "Got Killed: " : "")))))))))))) + daily2MissionValue + "/" + daily2MaxValue;
                SimpleBars[1].UpdateBar(daily2MissionValue, daily2MaxValue);
            } else
            {
                MissionTexts[1].gameObject.SetActive(false);
                SimpleBars[1].gameObject.SetActive(false);
                SkipButtons[1].SetActive(false);
                if (PlayerPrefs.GetInt("Daily2Finished", 0) == 0)
                {
                    ButtonImages[1].color = ButtonColors[1];
                    CollectPrizeTexts[1].SetActive(true);
                    prizeUnclaimed = true;
                    Shinys[1].SetActive(true);
                }
                else
                {
                    ButtonImages[1].color = ButtonColors[0];
                    Hooks[1].SetActive(true);
                    RechargeButtons[1].gameObject.SetActive(true);
                }
            }

            //update weekly        
            if (weeklyMissionValue < weeklyMaxValue) {
                MissionTexts[2].text = (weeklyMissionType == 0 ? "Kills: " : (weeklyMissionType == 1 ? "Matches: " : (weeklyMissionType == 2 ? "Rings: " : (weeklyMissionType == 3 ? "Stars: " : (weeklyMissionType == 4 ? "1st Place: " : (weeklyMissionType == 5 ? "Rocket Dodges: " : (weeklyMissionType == 6 ? "Rocket Hits: " : (weeklyMissionType == 7 ? "Lost Matches: " : (weeklyMissionType == 8 ? "Hit by Rocket: " : (weeklyMissionType == 9 ? "2nd or Better: " : (weeklyMissionType == 10 ? "3rd or Better: " : (weeklyMissionType == 11 ? "Got Killed: " : "")))))))))))) + weeklyMissionValue + "/" + weeklyMaxValue;
                SimpleBars[2].UpdateBar(weeklyMissionValue, weeklyMaxValue);
            } else
            {
                MissionTexts[2].gameObject.SetActive(false);
                SimpleBars[2].gameObject.SetActive(false);
                SkipButtons[2].SetActive(false);
                if (PlayerPrefs.GetInt("WeeklyFinished", 0) == 0)
                {
                    ButtonImages[2].color = ButtonColors[1];
                    CollectPrizeTexts[2].SetActive(true);
                    prizeUnclaimed = true;
                    Shinys[2].SetActive(true);
                }
                else
                {
                    ButtonImages[2].color = ButtonColors[0];
                    Hooks[2].SetActive(true);
                    RechargeButtons[2].gameObject.SetActive(true);
                }
            }

            //update monthly
            if (monthlyMissionValue < monthlyMaxValue) {
                MissionTexts[3].text = (monthlyMissionType == 0 ? "Kills: " : (monthlyMissionType == 1 ? "Matches: " : (monthlyMissionType == 2 ? "Rings: " : (monthlyMissionType == 3 ? "Stars: " : (monthlyMissionType == 4 ? "1st Place: " : (monthlyMissionType == 5 ? "Rocket Dodges: " : (monthlyMissionType == 6 ? "Rocket Hits: " : (monthlyMissionType == 7 ? "Lost Matches: " : (monthlyMissionType == 8 ? "Hit by Rocket: " : (monthlyMissionType == 9 ? "2nd or Better: " : (monthlyMissionType == 10 ? "3rd or Better: " : (monthlyMissionType == 11 ? "Got Killed: " : "")))))))))))) + monthlyMissionValue + "/" + monthlyMaxValue;
                SimpleBars[3].UpdateBar(monthlyMissionValue, monthlyMaxValue);
            } else
            {
                MissionTexts[3].gameObject.SetActive(false);
                SimpleBars[3].gameObject.SetActive(false);
                SkipButtons[3].SetActive(false);
                if (PlayerPrefs.GetInt("MonthlyFinished", 0) == 0)
                {
                    ButtonImages[3].color = ButtonColors[1];
                    CollectPrizeTexts[3].SetActive(true);
                    prizeUnclaimed = true;
                    Shinys[3].SetActive(true);
                }
                else
                {
                    ButtonImages[3].color = ButtonColors[0];
                    Hooks[3].SetActive(true);
                    RechargeButtons[3].gameObject.SetActive(true);
                }
            }

            // Runs after the layout so the skip and recharge state per slot is derived from the
            // values just reread.
            OnAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());
        }
        return prizeUnclaimed;
    }

    /// <summary>
    /// For each flagged slot: with forceChangeMission a random type differing from the stored one,
    /// on the first set fixed types 1, 0, 10 and 4, otherwise any random type including the old
    /// one. Progress and finished flag return to 0, a new end time is saved, and the slot UI is
    /// reset to in progress. The cached fields and mission texts are left as they were;
    /// UpdateMissions rereads the new prefs.
    /// </summary>
    private void SetNewMissions(bool daily1, bool daily2, bool weekly, bool monthly, bool firstMissionSet, bool forceChangeMission=false)
    {
        DateTime currentDate = DateTime.Now;
        int newMissionType;

        if (daily1)
        {
            if (forceChangeMission)
            {
                int oldMissionType = PlayerPrefs.GetInt("DailyMission1Type", 0);
                while (true)
                {
                    // The integer Random.Range excludes its upper bound, giving 0 to 11; each try
                    // differs from the old type with chance 11 in 12.
                    newMissionType = UnityEngine.Random.Range(0, 12);
                    if (oldMissionType != newMissionType)
                        break;
                }
            }

            else if (firstMissionSet)
                newMissionType = 1;
            else
                newMissionType = UnityEngine.Random.Range(0, 12);
            PlayerPrefs.SetInt("DailyMission1Type", newMissionType);
            PlayerPrefs.SetInt("DailyMission1_Value", 0);
            PlayerPrefs.SetInt("Daily1Finished", 0);
            // One minute short of a day; the countdown in Update adds that minute back.
            nextDailyEnd1 = currentDate.AddMinutes(1439);
            // Only whole minutes are stored, so a reload moves the end up to 59 seconds earlier.
            PlayerPrefs.SetString("NextDailyDate1", nextDailyEnd1.ToString("yyyyMMddHHmm"));
            Hooks[0].SetActive(false);
            CollectPrizeTexts[0].SetActive(false);
            ButtonImages[0].color = ButtonColors[0];
            MissionTexts[0].gameObject.SetActive(true);
            SimpleBars[0].gameObject.SetActive(true);
            Shinys[0].SetActive(false);
            RechargeButtons[0].gameObject.SetActive(false);
        }
        if (daily2)
        {
            if (forceChangeMission)
            {
                int oldMissionType = PlayerPrefs.GetInt("DailyMission2Type", 0);
                while (true)
                {
                    newMissionType = UnityEngine.Random.Range(0, 12);
                    if (oldMissionType != newMissionType)
                        break;
                }
            }

            else if (firstMissionSet)
                newMissionType = 0;
            else
                newMissionType = UnityEngine.Random.Range(0, 12);
            PlayerPrefs.SetInt("DailyMission2Type", newMissionType);
            PlayerPrefs.SetInt("DailyMission2_Value", 0);
            PlayerPrefs.SetInt("Daily2Finished", 0);
            nextDailyEnd2 = currentDate.AddMinutes(1439);
            PlayerPrefs.SetString("NextDailyDate2", nextDailyEnd2.ToString("yyyyMMddHHmm"));
            Hooks[1].SetActive(false);
            CollectPrizeTexts[1].SetActive(false);
            ButtonImages[1].color = ButtonColors[0];
            MissionTexts[1].gameObject.SetActive(true);
            SimpleBars[1].gameObject.SetActive(true);
            Shinys[1].SetActive(false);
            RechargeButtons[1].gameObject.SetActive(false);
        }
        if (weekly)
        {
            if (forceChangeMission)
            {
                int oldMissionType = PlayerPrefs.GetInt("WeeklyMissionType", 0);
                while (true)
                {
                    newMissionType = UnityEngine.Random.Range(0, 12);
                    if (oldMissionType != newMissionType)
                        break;
                }
            }

            else if (firstMissionSet)
                newMissionType = 10;
            else
                newMissionType = UnityEngine.Random.Range(0, 12);
            PlayerPrefs.SetInt("WeeklyMissionType", newMissionType);
            PlayerPrefs.SetInt("WeeklyMission_Value", 0);
            PlayerPrefs.SetInt("WeeklyFinished", 0);
            // 10079 minutes is one minute short of seven days.
            nextWeeklyEnd = currentDate.AddMinutes(10079);
            PlayerPrefs.SetString("NextWeeklyDate", nextWeeklyEnd.ToString("yyyyMMddHHmm"));
            Hooks[2].SetActive(false);
            CollectPrizeTexts[2].SetActive(false);
            ButtonImages[2].color = ButtonColors[0];
            MissionTexts[2].gameObject.SetActive(true);
            SimpleBars[2].gameObject.SetActive(true);
            Shinys[2].SetActive(false);
            RechargeButtons[2].gameObject.SetActive(false);
        }
        if (monthly)
        {
            if (forceChangeMission)
            {
                int oldMissionType = PlayerPrefs.GetInt("MonthlyMissionType", 0);
                while (true)
                {
                    newMissionType = UnityEngine.Random.Range(0, 12);
                    if (oldMissionType != newMissionType)
                        break;
                }
            }

            else if (firstMissionSet)
                newMissionType = 4;
            else
                newMissionType = UnityEngine.Random.Range(0, 12);
            PlayerPrefs.SetInt("MonthlyMissionType", newMissionType);
            PlayerPrefs.SetInt("MonthlyMission_Value", 0);
            PlayerPrefs.SetInt("MonthlyFinished", 0);
            // 43199 minutes is one minute short of thirty days.
            nextMonthlyEnd = currentDate.AddMinutes(43199);
            PlayerPrefs.SetString("NextMonthlyDate", nextMonthlyEnd.ToString("yyyyMMddHHmm"));
            Hooks[3].SetActive(false);
            CollectPrizeTexts[3].SetActive(false);
            ButtonImages[3].color = ButtonColors[0];
            MissionTexts[3].gameObject.SetActive(true);
            SimpleBars[3].gameObject.SetActive(true);
            Shinys[3].SetActive(false);
            RechargeButtons[3].gameObject.SetActive(false);
        }

        TheGameManager.OnNewMissionsSet();
        // Run once for the whole call, after all flagged slots are reset.
        OnAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());
    }
    /// <summary>
    /// Set when a prize is claimed outside after-match mode, so the delayed OnBackArrowPressed
    /// shows MissionReward instead of returning to the menu.
    /// </summary>
    bool missionCompleted = false;
    /// <summary>
    /// Handle of the running ShowProgress, kept so the after-match back path can stop it.
    /// </summary>
    Coroutine showProgress;

    /// <summary>
    /// Called by name through Invoke after the hide animation has started, so renaming it breaks
    /// both the back arrow and the claim path in OnPointerUp. Either shows the reward panel,
    /// returns to the main menu, or ends the after-match screen.
    /// </summary>
    void OnBackArrowPressed()
    {
        if (missionCompleted)
        {
            // Uses the amounts recorded by the claim that set missionCompleted.
            MissionReward.UpdateTexts(dollars, exp, lps);
            MissionReward.gameObject.SetActive(true);
        }
        else if (!displayedAfterRank)
        {
            // An inactive main menu is activated and GameManager is told through
            // OnEverythingBuyed; an active one is shown with its trigger and mainMenuHidden is
            // cleared.
            if (!Main_Menu_Animator.gameObject.activeInHierarchy)
            {
                Main_Menu_Animator.gameObject.SetActive(true);
                TheGameManager.OnEverythingBuyed(true, true);
            }
            else
            {
                Main_Menu_Animator.SetTrigger("Show");
                TheGameManager.mainMenuHidden = false;
            }
            TheLeagueBar.UpdateBar();
            Black_Screen_Animator.SetTrigger("SwitchToMainMenu");
        }
        else
        {
            // The count-up may still be running when going back, so it is stopped first.
            if(showProgress != null)
                StopCoroutine(showProgress);
            TheGameManager.OnMissionsSkipped();
        }
    }

    /// <summary>
    /// Receives the UI element name. Every press is ignored while a rewarded video is pending. A
    /// claim either closes the screen or, after a match, leaves it open for more claims.
    /// </summary>
    public void OnPointerUp(string name)
    {
        if (rechargePressed || skipPressed)
            return;

        bool closeAfterClaim = false;

        switch (name)
        {
            case "ARROW_BACK":
                if (!backArrowPressed)
                {
                    mAudioSource.PlayOneShot(SoftClick);
                    mAnimator.SetTrigger("Hide");
                    // The 0.5 s delay lets the hide animation start before the screen is switched.
                    Invoke("OnBackArrowPressed", 0.5f);
                    backArrowPressed = true;
                    GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                }
                break;

            case "DAILY1":
                // Claiming works only while the collect text is active, which UpdateMissions sets
                // for a finished, unclaimed slot; hiding it below makes repeated taps do nothing.
                if (CollectPrizeTexts[0].gameObject.activeInHierarchy)
                {
                    mAudioSource.PlayOneShot(HardClick);
                    Hooks[0].SetActive(true);
                    Shinys[0].SetActive(false);
                    CollectPrizeTexts[0].SetActive(false);
                    RechargeButtons[0].gameObject.SetActive(true);
                    ButtonImages[0].color = ButtonColors[0];
                    // League points go straight to the league bar in the normal menu; after a
                    // match or at game start they are added to LP_REVENUE_AFTER_GAME instead.
                    if (!displayedAfterRank && !displayedAtGameStart)
                        TheLeagueBar.UpdateCurrentStats(true, 0, false, 100);
                    else
                        PlayerPrefs.SetInt("LP_REVENUE_AFTER_GAME", 100 + PlayerPrefs.GetInt("LP_REVENUE_AFTER_GAME", 0));
                    // Revenues are added to, not overwritten, so claims stack: after a match,
                    // daily 1 and weekly add 6000 + 50000 = 56000 dollars.
                    PlayerPrefs.SetInt("Dollars_Revenue", PlayerPrefs.GetInt("Dollars_Revenue", 0) + 6000);
                    PlayerPrefs.SetInt("Exp_Revenue", 6000 + PlayerPrefs.GetInt("Exp_Revenue"));
                    // The stored flag makes later layouts show this slot as claimed, with hook and
                    // recharge button.
                    PlayerPrefs.SetInt("Daily1Finished", 1);
                    OnAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());
                    GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                    // Overwrites the amounts of any earlier claim; only the last one reaches
                    // MissionReward.
                    dollars = 6000;
                    exp = 6000;
                    lps = 100;
                    // In after-match mode the screen stays open so further prizes can be claimed.
                    if (!displayedAfterRank)
                        closeAfterClaim = true;
                }
                break;

            // Daily 2 pays 10000 dollars, 10000 experience and 150 league points.
            case "DAILY2":
                if (CollectPrizeTexts[1].gameObject.activeInHierarchy)
                {
                    mAudioSource.PlayOneShot(HardClick);
                    Hooks[1].SetActive(true);
                    Shinys[1].SetActive(false);
                    CollectPrizeTexts[1].SetActive(false);
                    RechargeButtons[1].gameObject.SetActive(true);
                    ButtonImages[1].color = ButtonColors[0];
                    if (!displayedAfterRank && !displayedAtGameStart)
                        TheLeagueBar.UpdateCurrentStats(true, 0, false, 150);
                    else
                        PlayerPrefs.SetInt("LP_REVENUE_AFTER_GAME", 150 + PlayerPrefs.GetInt("LP_REVENUE_AFTER_GAME", 0));
                    PlayerPrefs.SetInt("Dollars_Revenue", PlayerPrefs.GetInt("Dollars_Revenue", 0) + 10000);
                    PlayerPrefs.SetInt("Exp_Revenue", PlayerPrefs.GetInt("Exp_Revenue") + 10000);
                    PlayerPrefs.SetInt("Daily2Finished", 1);
                    OnAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());
                    GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                    dollars = 10000;
                    exp = 10000;
                    lps = 150;
                    if (!displayedAfterRank)
                        closeAfterClaim = true;
                }
                break;

            // Weekly pays 50000 dollars, 20000 experience and 300 league points.
            case "WEEKLY":
                if (CollectPrizeTexts[2].gameObject.activeInHierarchy)
                {
                    mAudioSource.PlayOneShot(HardClick);
                    Hooks[2].SetActive(true);
                    Shinys[2].SetActive(false);
                    CollectPrizeTexts[2].SetActive(false);
                    RechargeButtons[2].gameObject.SetActive(true);
                    ButtonImages[2].color = ButtonColors[0];
                    if (!displayedAfterRank && !displayedAtGameStart)
                        TheLeagueBar.UpdateCurrentStats(true, 0, false, 300);
                    else
                        PlayerPrefs.SetInt("LP_REVENUE_AFTER_GAME", 300 + PlayerPrefs.GetInt("LP_REVENUE_AFTER_GAME", 0));
                    PlayerPrefs.SetInt("Dollars_Revenue", PlayerPrefs.GetInt("Dollars_Revenue", 0) + 50000);
                    PlayerPrefs.SetInt("Exp_Revenue", PlayerPrefs.GetInt("Exp_Revenue") + 20000);
                    PlayerPrefs.SetInt("WeeklyFinished", 1);
                    OnAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());
                    GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                    dollars = 50000;
                    exp = 20000;
                    lps = 300;
                    if (!displayedAfterRank)
                        closeAfterClaim = true;
                }
                break;

            // Monthly pays 120000 dollars, 50000 experience and 500 league points.
            case "MONTHLY":
                if (CollectPrizeTexts[3].gameObject.activeInHierarchy)
                {
                    mAudioSource.PlayOneShot(HardClick);
                    Hooks[3].SetActive(true);
                    Shinys[3].SetActive(false);
                    CollectPrizeTexts[3].SetActive(false);
                    RechargeButtons[3].gameObject.SetActive(true);
                    ButtonImages[3].color = ButtonColors[0];
                    if (!displayedAfterRank && !displayedAtGameStart)
                        TheLeagueBar.UpdateCurrentStats(true, 0, false, 500);
                    else
                        PlayerPrefs.SetInt("LP_REVENUE_AFTER_GAME", 500 + PlayerPrefs.GetInt("LP_REVENUE_AFTER_GAME", 0));
                    PlayerPrefs.SetInt("Dollars_Revenue", PlayerPrefs.GetInt("Dollars_Revenue", 0) + 120000);
                    PlayerPrefs.SetInt("Exp_Revenue", PlayerPrefs.GetInt("Exp_Revenue") + 50000);
                    PlayerPrefs.SetInt("MonthlyFinished", 1);
                    OnAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());
                    GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                    dollars = 120000;
                    exp = 50000;
                    lps = 500;
                    if (!displayedAfterRank)
                        closeAfterClaim = true;
                }
                break;

            case "SKIP_MISSIONS_1":
                // closeAfterClaim is always false here because a switch case runs alone, so only the
                // back-arrow guard has effect.
                if (!backArrowPressed && !closeAfterClaim)
                {
                    // Marks a skip of slot 1; the video shown below decides whether the reroll
                    // happens.
                    skipPressed = true;
                    skipButtonNumber = 1;
                }
                break;

            case "SKIP_MISSIONS_2":
                if (!backArrowPressed && !closeAfterClaim)
                {
                    skipPressed = true;
                    skipButtonNumber = 2;
                }
                break;

            case "SKIP_MISSIONS_3":
                if (!backArrowPressed && !closeAfterClaim)
                {
                    skipPressed = true;
                    skipButtonNumber = 3;
                }
                break;

            case "SKIP_MISSIONS_4":
                if (!backArrowPressed && !closeAfterClaim)
                {
                    skipPressed = true;
                    skipButtonNumber = 4;
                }
                break;

            // Recharge rerolls a claimed slot before its timer runs out; unlike skip, its new type
            // may repeat the old one.
            case "RECHARGE_MISSIONS_1":
                if (!backArrowPressed && !closeAfterClaim)
                {
                    rechargePressed = true;
                    rechargeButtonNumber = 1;
                }
                break;

            case "RECHARGE_MISSIONS_2":
                if (!backArrowPressed && !closeAfterClaim)
                {
                    rechargePressed = true;
                    rechargeButtonNumber = 2;
                }
                break;

            case "RECHARGE_MISSIONS_3":
                if (!backArrowPressed && !closeAfterClaim)
                {
                    rechargePressed = true;
                    rechargeButtonNumber = 3;
                }
                break;

            case "RECHARGE_MISSIONS_4":
                if (!backArrowPressed && !closeAfterClaim)
                {
                    rechargePressed = true;
                    rechargeButtonNumber =4;
                }
                break;

            default:
                break;
        }
        // The claim closes the screen like the back arrow, with a 0.55 s delay; backArrowPressed
        // stops the arrow from queueing a second call.
        if (closeAfterClaim)
        {
            missionCompleted = true;
            mAnimator.SetTrigger("Hide");
            Invoke("OnBackArrowPressed", 0.55f);
            backArrowPressed = true;
            return;
        }
        // Runs after the switch, for skip and recharge presses alike.
        if (skipPressed || rechargePressed)
        {
            // The adapter state is reset before each video request.
            TheRewardVideoAdapter.ResetState();
            if (IronSource.Agent.isRewardedVideoAvailable())
            {
                GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                IronSource.Agent.showRewardedVideo();
            }
            else {
                // With no video, the buttons are hidden and both flags cleared at once so input is
                // unblocked.
                OnAvailabilityChanged(false);
                skipPressed = false;
                rechargePressed = false;
            }
        }
    }
    /// <summary>
    /// Adds the stat matching each slot's cached type to that slot's stored progress. For example
    /// rank 2 adds 1 to types 7, 9 and 10, and type 4 adds 1 only when stars is exactly 3. The
    /// caches change only on the next UpdateMissions, such as the one in ShowProgress.
    /// </summary>
    internal void OnGameOver(int kills, int rings, int stars,int rocketDodges,int rocketHits,int rank,int hitsByRockets,int dies)
    {
        int value = 0;
        switch (daily1MissionType)
        {
            case 0:
                value = kills;
                break;
            case 1:
                value = 1;
                break;

            case 2:
                value = rings;
                break;

            case 3:
                value = stars;
                break;

            case 4:
                value = (stars == 3) ? 1 : 0;
                break;

            case 5:
                value = rocketDodges;
                break;

            case 6:
                value = rocketHits;
                break;


            case 7:
                value = (rank > 1) ? 1 : 0;
                break;

            case 8:
                value = hitsByRockets;
                break;

            case 9:
                value = (rank > 2) ? 0 : 1;
                break;

            case 10:
                value = (rank > 3) ? 0 : 1;
                break;

            case 11:
                value = dies;
                break;
            default:
                break;
        }
        // Progress is summed without a cap at the target; UpdateMissions treats any value at or
        // above it as finished.
        PlayerPrefs.SetInt("DailyMission1_Value", value + PlayerPrefs.GetInt("DailyMission1_Value", 0));
        switch (daily2MissionType)
        {
            case 0:
                value = kills;
                break;

            case 1:
                value = 1;
                break;

            case 2:
                value = rings;
                break;

            case 3:
                value = stars;
                break;

            case 4:
                value = (stars == 3) ? 1 : 0;
                break;

            case 5:
                value = rocketDodges;
                break;

            case 6:
                value = rocketHits;
                break;


            case 7:
                value = (rank > 1) ? 1 : 0;
                break;

            case 8:
                value = hitsByRockets;
                break;

            case 9:
                value = (rank > 2) ? 0 : 1;
                break;

            case 10:
                value = (rank > 3) ? 0 : 1;
                break;

            case 11:
                value = dies;
                break;

            default:
                break;
        }
        PlayerPrefs.SetInt("DailyMission2_Value", value + PlayerPrefs.GetInt("DailyMission2_Value", 0));
        switch (weeklyMissionType)
        {
            case 0:
                value = kills;
                break;

            case 1:
                value = 1;
                break;

            case 2:
                value = rings;
                break;

            case 3:
                value = stars;
                break;

            case 4:
                value = (stars == 3) ? 1 : 0;
                break;

            case 5:
                value = rocketDodges;
                break;

            case 6:
                value = rocketHits;
                break;


            case 7:
                value = (rank > 1) ? 1 : 0;
                break;

            case 8:
                value = hitsByRockets;
                break;

            case 9:
                value = (rank > 2) ? 0 : 1;
                break;

            case 10:
                value = (rank > 3) ? 0 : 1;
                break;

            case 11:
                value = dies;
                break;

            default:
                break;
        }
        PlayerPrefs.SetInt("WeeklyMission_Value", value + PlayerPrefs.GetInt("WeeklyMission_Value", 0));
        switch (monthlyMissionType)
        {
            case 0:
                value = kills;
                break;

            case 1:
                value = 1;
                break;

            case 2:
                value = rings;
                break;

            case 3:
                value = stars;
                break;

            case 4:
                value = (stars == 3) ? 1 : 0;
                break;

            case 5:
                value = rocketDodges;
                break;

            case 6:
                value = rocketHits;
                break;


            case 7:
                value = (rank > 1) ? 1 : 0;
                break;

            case 8:
                value = hitsByRockets;
                break;

            case 9:
                value = (rank > 2) ? 0 : 1;
                break;

            case 10:
                value = (rank > 3) ? 0 : 1;
                break;

            case 11:
                value = dies;
                break;

            default:
                break;
        }
        PlayerPrefs.SetInt("MonthlyMission_Value", value + PlayerPrefs.GetInt("MonthlyMission_Value", 0));
    }

    /// <summary>
    /// Applies the pending skip (forced new type) or recharge (random type, with sound) once the ad
    /// reports closed. Whichever of this and OnVideoClosed runs first with a true argument clears
    /// the flags, so the other finds nothing to apply. While the screen is inactive nothing
    /// changes, including the flags.
    /// </summary>
    public void OnVideoAdRewarded(bool adClosed)
    {
        if (gameObject.activeInHierarchy)
        {
            if (adClosed)
            {
                if (skipPressed)
                {
                    SetNewMissions(skipButtonNumber == 1, skipButtonNumber == 2, skipButtonNumber == 3, skipButtonNumber == 4, false, true);
                }
                else if (rechargePressed)
                {
                    SetNewMissions(rechargeButtonNumber == 1, rechargeButtonNumber == 2, rechargeButtonNumber == 3, rechargeButtonNumber == 4, false);
                    mAudioSource.PlayOneShot(RechargedSound);
                }
                skipPressed = false;
                rechargePressed = false;
                // The interstitial timer is reset only when a reward is applied.
                StartScene.INTERSTITIAL_TIMER = 0;
            }
        }
    }

    /// <summary>
    /// A rewarded close applies the pending skip or recharge; any close clears both flags, so
    /// closing without a reward also unblocks input.
    /// </summary>
    public void OnVideoClosed(bool rewarded)
    {
        if (gameObject.activeInHierarchy)
        {
            if (rewarded)
            {
                if (skipPressed)
                {
                    SetNewMissions(skipButtonNumber == 1, skipButtonNumber == 2, skipButtonNumber == 3, skipButtonNumber == 4, false, true);
                }
                else if (rechargePressed)
                {
                    SetNewMissions(rechargeButtonNumber == 1, rechargeButtonNumber == 2, rechargeButtonNumber == 3, rechargeButtonNumber == 4, false);
                    mAudioSource.PlayOneShot(RechargedSound);
                }
                StartScene.INTERSTITIAL_TIMER = 0;
            }
            skipPressed = false;
            rechargePressed = false;
        }
    }

    /// <summary>
    /// Uses the cached progress. For slots in progress the skip button follows availability; for
    /// finished slots the recharge button gets ButtonColors[2] and its shine when a video is
    /// available, or ButtonColors[0] without shine. It never activates the recharge button itself.
    /// </summary>
    public void OnAvailabilityChanged(bool available)
    {
        if (available)
        {
            if (daily1MissionValue < daily1MaxValue)
                SkipButtons[0].SetActive(true);
            else
            {
                RechargeButtons[0].color = ButtonColors[2];
                RechargeShinys[0].SetActive(true);
            }
            if (daily2MissionValue < daily2MaxValue)
                SkipButtons[1].SetActive(true);
            else
            {
                RechargeButtons[1].color = ButtonColors[2];
                RechargeShinys[1].SetActive(true);
            }
            if (weeklyMissionValue < weeklyMaxValue)
                SkipButtons[2].SetActive(true);
            else
            {
                RechargeButtons[2].color = ButtonColors[2];
                RechargeShinys[2].SetActive(true);
            }
            if (monthlyMissionValue < monthlyMaxValue)
                SkipButtons[3].SetActive(true);
            else 
            {
                RechargeButtons[3].color = ButtonColors[2];
                RechargeShinys[3].SetActive(true);
            }
          }
        else
        {
            if (daily1MissionValue < daily1MaxValue)
                SkipButtons[0].SetActive(false);
            else
            {
                RechargeButtons[0].color = ButtonColors[0];
                RechargeShinys[0].SetActive(false);
            }
            if (daily2MissionValue < daily2MaxValue)
                SkipButtons[1].SetActive(false);
            else
            {
                RechargeButtons[1].color = ButtonColors[0];
                RechargeShinys[1].SetActive(false);
            }
            if (weeklyMissionValue < weeklyMaxValue)
                SkipButtons[2].SetActive(false);
            else
            {
                RechargeButtons[2].color = ButtonColors[0];
                RechargeShinys[2].SetActive(false);
            }
            if (monthlyMissionValue < monthlyMaxValue)
                SkipButtons[3].SetActive(false);
            else
            {
                RechargeButtons[3].color = ButtonColors[0];
                RechargeShinys[3].SetActive(false);
            }
        }
    }

    /// <summary>
    /// A failed ad hides the skip buttons and clears both pending flags without rerolling anything.
    /// </summary>
    public void OnVideoAdFailed()
    {
        OnAvailabilityChanged(false);
        skipPressed = false;
        rechargePressed = false;
    }
}
