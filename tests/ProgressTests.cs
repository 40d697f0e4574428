/*
 * Drives the game from stored preferences through the missions screen, the reward popup and the
 * main menu, and checks what lands in PlayerPrefs and on the league and level bars. Each test
 * seeds prefs through Play.Fresh, taps UI handlers by name through Play.Do, and waits between
 * steps so screens and counting bars can settle before they are read. Missions builds the seed for
 * a player whose starter missions are already running. Every test ends by requiring Host.Errors to
 * be empty, so a logged error fails a test even when all its values match.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Missions from the menu, the league bar and the level bar.</summary>
public class ProgressTests
{
    /// <summary>
    /// Formats now plus the given days, to the minute, in the same yyyyMMddHHmm pattern DaysLeft
    /// parses, so a negative argument seeds an end date already past.
    /// </summary>
    static string Date(double days) => DateTime.Now.AddDays(days).ToString("yyyyMMddHHmm");

    /// <summary>Days from now to the stored end date of a mission slot.</summary>
    static double DaysLeft(string key) => (DateTime.ParseExact(PlayerPrefs.GetString(key), "yyyyMMddHHmm", null) - DateTime.Now).TotalDays;

    /// <summary>Missions set on an earlier start: the starter types, every period running; later pairs override.</summary>
    static (string, object)[] Missions(params (string, object)[] prefs) => new (string, object)[]
    {
        ("First_Missions_Start", 0), ("DailyMission1Type", 1), ("DailyMission2Type", 0), ("WeeklyMissionType", 10), ("MonthlyMissionType", 4),
        ("NextDailyDate1", Date(1)), ("NextDailyDate2", Date(1)), ("NextWeeklyDate", Date(7)), ("NextMonthlyDate", Date(30)),
    }.Concat(prefs).ToArray();

    static void OpenMissions() => Play.Do("tap GameManager OnButtonClicked Missions", "wait 1.5");

    [Fact]
    public void AFinishedMissionIsClaimedAndItsPrizeCountsIntoTheMenu()
    {
        // Daily slot one has type 1, shown as Matches with a target of 6, so a value of 6 makes it
        // finished before the screen opens.
        GameManager game = Play.Fresh(4f, Missions(("DailyMission1_Value", 6)));
        OpenMissions();
        // A finished slot shows its collect-prize marker and hides its progress text, while slot
        // two still shows the starter kills mission.
        Assert.True(game.TheMissions.CollectPrizeTexts[0].activeInHierarchy);
        Assert.False(Play.Active("MissionTexts_0"));
        Assert.Equal("Kills: 0/70", Play.Text("MissionTexts_1"));

        Play.Do("tap Missions OnPointerUp DAILY1", "wait 1");
        Assert.False(Play.Active("Missions"));
        Assert.True(Play.Active("MissionReward"));
        // The reward texts at indices 0, 2 and 4 hold the dollars, the experience and the league
        // points.
        Assert.Equal(new[] { "6,000", "6,000", "100" }, new[] { 0, 2, 4 }.Select(i => Play.Text("rewardTexts_" + i)));

        // The 12 s wait lets the menu come back and both bars finish counting before they are
        // read.
        Play.Do("tap MissionReward OnCollectButtonPressed COLLECT", "wait 12");
        Assert.False(Play.Active("MissionReward"));
        Assert.True(game.Main_Menu_Animator.gameObject.activeInHierarchy);
        Assert.Equal("6,000", Play.Text("Dollars"));
        Assert.Equal("+100", game.TheLeagueBar.LPTexts[0].text);
        Assert.Contains("Show", game.TheLeagueBar.ClassUpAnimator.triggers);
        // With no stored score the bar starts from -1, as the claim theory's GetInt default shows:
        // -1 + 100 = 99 is the top of BRONZE 3rd, shown as 99/99, and leaving WOOD fires the
        // class-up Show trigger.
        Assert.Equal("BRONZE 3rd Class", game.TheLeagueBar.CurrentClassText.text);
        Assert.Equal("99/99", game.TheLeagueBar.CurrentLPText.text);
        // 6,000 experience from level 1 at 500 plus 300 per level: 500, 800, 1100, 1400 and 1700
        // use 5,500, leaving 500 of the 2,000 that level 6 needs.
        Assert.Equal("Lv 6", game.LevelText.text);
        Assert.Equal("500/2000", game.LevelProgressText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("Daily1Finished"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AClaimOnTheMissionsOfAColdStartCountsTheLastMatchsDollarsOnce()
    {
        // Dollars_Revenue from the last match is added at start, 1,000 + 500 = 1,500, and must not
        // be added again when the mission prize is paid: 1,500 + 6,000 = 7,500.
        Play.Fresh(4f, Missions(("DailyMission1_Value", 6), ("Match_Counter", 1), ("Dollars", 1000), ("Dollars_Revenue", 500)));
        Assert.Equal(1500, PlayerPrefs.GetInt("Dollars"));
        Play.Do("tap Missions OnPointerUp DAILY1", "wait 1", "tap MissionReward OnCollectButtonPressed COLLECT", "wait 12");
        Assert.Equal(7500, PlayerPrefs.GetInt("Dollars"));
        Assert.Equal("7,500", Play.Text("Dollars"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheFirstVisitSetsTheStarterMissionsWithTheirTimersAndBackReturnsToTheMenu()
    {
        // With no mission prefs at all, the first visit sets the starter missions: matches, kills,
        // 3rd or better and 1st place.
        GameManager game = Play.Fresh(4f);
        OpenMissions();

        Assert.Equal("Matches: 0/6", Play.Text("MissionTexts_0"));
        Assert.Equal("Kills: 0/70", Play.Text("MissionTexts_1"));
        Assert.Equal("3rd or Better: 0/30", Play.Text("MissionTexts_2"));
        Assert.Equal("1st Place: 0/50", Play.Text("MissionTexts_3"));
        // The timers count down from 1, 1, 7 and 30 days; only the prefix is compared because
        // seconds have already passed.
        Assert.StartsWith("23h 59m", Play.Text("TimerTexts_0"));
        Assert.StartsWith("23h 59m", Play.Text("TimerTexts_1"));
        Assert.StartsWith("6d 23h 59m", Play.Text("TimerTexts_2"));
        Assert.StartsWith("29d 23h 59m", Play.Text("TimerTexts_3"));
        Assert.All(game.TheMissions.CollectPrizeTexts, c => Assert.False(c.activeSelf));

        // Clearing the triggers first makes the Show check below prove that the back arrow sent
        // it, not the earlier start.
        game.Main_Menu_Animator.triggers.Clear();
        Play.Do("tap Missions OnPointerUp ARROW_BACK", "wait 1");
        Assert.False(Play.Active("Missions"));
        Assert.Contains("Show", game.Main_Menu_Animator.triggers);
        Assert.False(game.mainMenuHidden);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Each row gives the slot button, its progress key and target, its finished flag, the dollar
    /// and experience prize texts, its league points and the Match_Counter to seed.
    /// </summary>
    [Theory]
    [InlineData("DAILY1", "DailyMission1_Value", 6, "Daily1Finished", "6,000", "6,000", 100, 1)]
    [InlineData("DAILY2", "DailyMission2_Value", 70, "Daily2Finished", "10,000", "10,000", 150, 0)]
    [InlineData("WEEKLY", "WeeklyMission_Value", 30, "WeeklyFinished", "50,000", "20,000", 300, 0)]
    [InlineData("MONTHLY", "MonthlyMission_Value", 50, "MonthlyFinished", "120,000", "50,000", 500, 1)]
    public void AClaimPaysTheSlotsPrizeOnceWithLeaguePointsAtOnceOrQueuedAtStart(string slot, string valueKey, int target, string finishedKey,
        string dollars, string exp, int lps, int matches)
    {
        GameManager game = Play.Fresh(4f, Missions((valueKey, target), ("Match_Counter", matches)));
        // With Match_Counter at 1 the missions screen is already up after start, so only the rows
        // with no match open it.
        if (matches == 0) OpenMissions();
        Assert.True(Play.Active("Missions"));

        // The slot is tapped twice; the revenue keys must still equal one prize, proving the
        // second tap pays nothing.
        Play.Do("tap Missions OnPointerUp " + slot, "tap Missions OnPointerUp " + slot, "wait 1");
        Assert.True(Play.Active("MissionReward"));
        Assert.Equal(new[] { dollars, exp, lps.ToString() }, new[] { 0, 2, 4 }.Select(i => Play.Text("rewardTexts_" + i)));
        Assert.Equal(int.Parse(dollars.Replace(",", "")), PlayerPrefs.GetInt("Dollars_Revenue"));
        Assert.Equal(int.Parse(exp.Replace(",", "")), PlayerPrefs.GetInt("Exp_Revenue"));
        Assert.Equal(1, PlayerPrefs.GetInt(finishedKey));
        // With no match played the points go straight into the score, -1 + lps; after a match the
        // score stays unset, read as the -1 default, and the points wait in LP_REVENUE_AFTER_GAME
        // instead.
        Assert.Equal(matches == 0 ? lps - 1 : -1, PlayerPrefs.GetInt("Current_LP_Score", -1));
        Assert.Equal(matches == 0 ? 0 : lps, PlayerPrefs.GetInt("LP_REVENUE_AFTER_GAME"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ExpiredSlotsGetANewMissionWithProgressResetAndRunningOnesKeepTheirs()
    {
        // Daily slot two ended half a day ago and the monthly slot two days ago, both already
        // claimed, while daily slot one keeps running with progress 4.
        Play.Fresh(4f, Missions(("DailyMission1_Value", 4), ("DailyMission2_Value", 9), ("Daily2Finished", 1), ("MonthlyMission_Value", 50),
            ("MonthlyFinished", 1), ("NextDailyDate2", Date(-0.5)), ("NextMonthlyDate", Date(-2))));
        OpenMissions();

        Assert.Equal(4, PlayerPrefs.GetInt("DailyMission1_Value"));
        Assert.Equal("Matches: 4/6", Play.Text("MissionTexts_0"));
        foreach (var (value, finished, date, days) in new[] { ("DailyMission2_Value", "Daily2Finished", "NextDailyDate2", 1), ("MonthlyMission_Value", "MonthlyFinished", "NextMonthlyDate", 30) })
        {
            Assert.Equal(0, PlayerPrefs.GetInt(value));
            Assert.Equal(0, PlayerPrefs.GetInt(finished));
            // An expired slot gets a full new period from now; 0.002 days is under three minutes
            // of slack for the test's run time.
            Assert.InRange(DaysLeft(date), days - 0.002, days);
        }
        // The renewed slot's type is read back from prefs and used to index the target expected
        // for each type of daily slot two.
        Assert.EndsWith(": 0/" + new[] { 70, 10, 70, 18, 7, 25, 200, 12, 35, 9, 11, 20 }[PlayerPrefs.GetInt("DailyMission2Type")], Play.Text("MissionTexts_1"));
        Assert.StartsWith("29d 23h 59m", Play.Text("TimerTexts_3"));
        Assert.True(Play.Active("MissionTexts_3"));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SkipNeedsAVideoAndThenGivesAMissionOfAnotherType(bool video)
    {
        GameManager game = Play.Fresh(4f, Missions(("DailyMission2_Value", 3)));
        // Skipping needs a rewarded video: with none available the skip button stays hidden and
        // the tap changes nothing.
        IronSource.Agent.SetRewardedVideoAvailable(video);
        OpenMissions();
        Assert.Equal(video, game.TheMissions.SkipButtons[1].activeSelf);

        Play.Do("tap Missions OnPointerUp SKIP_MISSIONS_2", "wait 1.5");
        Assert.False(game.TheMissions.SkipButtons[1].activeSelf);
        // A skip resets slot two's progress from 3 to 0 and replaces its type 0 with another,
        // while slot one keeps type 1.
        Assert.Equal(video ? 0 : 3, PlayerPrefs.GetInt("DailyMission2_Value"));
        Assert.Equal(video, PlayerPrefs.GetInt("DailyMission2Type") != 0);
        Assert.Equal(1, PlayerPrefs.GetInt("DailyMission1Type"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RechargeByVideoRenewsAClaimedSlot()
    {
        // Slot one is finished and claimed with 0.1 days, about 2.4 hours, left, so it shows its
        // hook and the recharge shine.
        GameManager game = Play.Fresh(4f, Missions(("DailyMission1_Value", 6), ("Daily1Finished", 1), ("NextDailyDate1", Date(0.1))));
        IronSource.Agent.SetRewardedVideoAvailable(true);
        OpenMissions();
        Missions missions = game.TheMissions;
        Assert.True(missions.Hooks[0].activeSelf);
        Assert.True(missions.RechargeShinys[0].activeSelf);

        // A recharge renews the slot like an expiry: progress and the claim flag cleared, and a
        // fresh end one day away.
        Play.Do("tap Missions OnPointerUp RECHARGE_MISSIONS_1", "wait 1.5");
        Assert.Equal(0, PlayerPrefs.GetInt("DailyMission1_Value"));
        Assert.Equal(0, PlayerPrefs.GetInt("Daily1Finished"));
        Assert.InRange(DaysLeft("NextDailyDate1"), 0.998, 1);
        Assert.False(missions.Hooks[0].activeSelf);
        Assert.False(missions.RechargeButtons[0].gameObject.activeSelf);
        Assert.True(Play.Active("MissionTexts_0"));
        Assert.StartsWith("23h 59m", Play.Text("TimerTexts_0"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AfterAMatchTheRanksLeaguePointsCountIntoTheBarAcrossASubClassAndAreSavedOnce()
    {
        Play.Fresh(4f, ("Current_LP_Score", 90));
        // What the match's game over leaves: its rank stored, the match counted, no longer a cold start, the reward shown.
        PlayerPrefs.SetInt("Last_Player_Rank", 1);
        PlayerPrefs.SetInt("Match_Counter", 1);
        StartScene.AppStart = false;
        Play.Game.MatchReward.gameObject.SetActive(true);
        // Collecting the match reward scores the stored rank: rank 1 adds 30, so 90 + 30 = 120 is
        // saved at once and the rank is reset to 0, while the bar still shows the old class.
        Play.Do("tap MatchReward OnCollectButtonPressed COLLECT", "wait 3.5");
        LeagueBar league = Play.Game.TheLeagueBar;
        Assert.True(Play.Game.Main_Menu_Animator.gameObject.activeInHierarchy);
        Assert.Equal(120, PlayerPrefs.GetInt("Current_LP_Score"));
        Assert.Equal(0, PlayerPrefs.GetInt("Last_Player_Rank"));
        Assert.Equal("BRONZE 3rd Class", league.CurrentClassText.text);

        // After the wait the bar has counted the +30 across the 100 boundary: 120 sits 20 into
        // BRONZE 2nd.
        Play.Wait(2.5f);
        Assert.Equal("+30", league.LPTexts[0].text);
        Assert.Contains("Show", league.ClassUpAnimator.triggers);
        Assert.Equal("BRONZE 2nd Class", league.CurrentClassText.text);
        Assert.Equal("20/99", league.CurrentLPText.text);

        // The score is still 120, so the count-up did not add the points a second time.
        Assert.Equal(120, PlayerPrefs.GetInt("Current_LP_Score"));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// The rows fix the class bounds: below 0 is WOOD, BRONZE sub-classes span 100 points from 0,
    /// SILVER starts at 300, GOLD at 900, DIAMOND at 2001, and above 5000 is GRANDMASTER, whose bar
    /// text is not checked.
    /// </summary>
    [Theory]
    [InlineData(-1, "WOOD Class", "0")]
    [InlineData(150, "BRONZE 2nd Class", "50/99")]
    [InlineData(299, "BRONZE 1st Class", "99/99")]
    [InlineData(300, "SILVER 3rd Class", "0/199")]
    [InlineData(900, "GOLD 3rd Class", "0/366")]
    [InlineData(2001, "DIAMOND 3rd Class", "0/432")]
    [InlineData(5000, "MASTER 1st Class", "566/566")]
    [InlineData(5001, "GRANDMASTER Class", null)]
    public void TheLeagueClassAndBarComeFromTheStoredScore(int score, string classText, string lpText)
    {
        GameManager game = Play.Fresh(4f, ("Current_LP_Score", score));
        Assert.Equal(classText, game.TheLeagueBar.CurrentClassText.text);
        if (lpText != null) Assert.Equal(lpText, game.TheLeagueBar.CurrentLPText.text);
    }

    /// <summary>
    /// Rank 6 and rank 8 add nothing, rank 5 lifts -1 to 10 and out of WOOD, and with rank 0 the
    /// queued 100 takes 280 to 380, past SILVER's 300; the queue is always emptied.
    /// </summary>
    [Theory]
    [InlineData(-1, 6, 0, -1, "WOOD Class", false)]
    [InlineData(-1, 5, 0, 10, "BRONZE 3rd Class", true)]
    [InlineData(50, 8, 0, 50, "BRONZE 3rd Class", false)]
    [InlineData(280, 0, 100, 380, "SILVER 3rd Class", true)]
    public void LeaguePointsFromRankAndQueueAreAddedOnTheWayToTheMenu(int score, int rank, int queued, int final, string classText, bool classUp)
    {
        GameManager game = Play.Fresh(8f, ("Current_LP_Score", score), ("Last_Player_Rank", rank), ("LP_REVENUE_AFTER_GAME", queued));
        Assert.Equal(final, PlayerPrefs.GetInt("Current_LP_Score"));
        Assert.Equal(0, PlayerPrefs.GetInt("LP_REVENUE_AFTER_GAME"));
        Assert.Equal(classText, game.TheLeagueBar.CurrentClassText.text);
        Assert.Equal(classUp, game.TheLeagueBar.ClassUpAnimator.triggers.Contains("Show"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheDaySevenBonusIsSavedAtOnceAndCountsFiveHundredIntoTheBar()
    {
        // Day 6 stored with today as the next reward day makes the next claim the day-seven bonus.
        GameManager game = Play.Fresh(4f, ("Match_Counter", 5), ("Reward_Day", 6), ("Current_LP_Score", 100), ("Next_Reward_Day", DateTime.Today.ToShortDateString()));
        Play.Do("tap GameManager OnButtonClicked DailyReward", "wait 1.5", "tap Missions OnPointerUp ARROW_BACK", "wait 1.5");
        // The bonus is saved before the bar counts: 100 + 500 = 600 already, while the bar shows
        // +500.
        Assert.Equal(600, PlayerPrefs.GetInt("Current_LP_Score"));
        Assert.Equal("+500", game.TheLeagueBar.LPTexts[0].text);

        // 4.5 s later the bar has counted up into BRONZE 1st, and the saved score is still 600.
        Play.Wait(4.5f);
        Assert.Contains("Show", game.TheLeagueBar.ClassUpAnimator.triggers);
        Assert.Equal("BRONZE 1st Class", game.TheLeagueBar.CurrentClassText.text);
        Assert.Equal(600, PlayerPrefs.GetInt("Current_LP_Score"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ExperienceIsTakenIntoLevelsOnceWithASpinAtLevelFour()
    {
        // 3,000 experience from level 1: 500, 800 and 1100 use 2,400, leaving 600 of the 1,400
        // level 4 needs, and reaching level 4 grants one spin.
        GameManager game = Play.Fresh(8f, ("Exp_Revenue", 3000));
        Assert.Equal("Lv 4", game.LevelText.text);
        Assert.Equal("600/1400", game.LevelProgressText.text);
        Assert.Equal(600f / 1400f, game.LevelImageBar.fillAmount, 3);
        Assert.Equal("SPIN x1", game.SpinButtonText.text);
        Assert.Contains("Show", game.LevelUpAnimator.triggers);

        // The restart shows the revenue was taken once: Exp_Revenue is 0 and neither the level nor
        // the spin count grows again.
        Play.Restart(4f);
        Assert.Equal(0, PlayerPrefs.GetInt("Exp_Revenue"));
        Assert.Equal(1, PlayerPrefs.GetInt("Available_Spins"));
        Assert.Equal("Lv 4", Play.Game.LevelText.text);
        Assert.Equal("600/1400", Play.Game.LevelProgressText.text);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Level 1 with 100 + 300 stays below 500; level 2 needs 800, so 900 leaves 100 of level 3's
    /// 1,100; level 6 needs 2,000, so 2,000 lands exactly on level 7, which like level 4 adds a
    /// spin, 1 to 2.
    /// </summary>
    [Theory]
    [InlineData(1, 100, 300, 0, "Lv 1", "400/500", "SPIN")]
    [InlineData(2, 0, 900, 0, "Lv 3", "100/1100", "SPIN")]
    [InlineData(6, 1900, 100, 1, "Lv 7", "0/2300", "SPIN x2")]
    public void LevelsNeedFiveHundredPlusThreeHundredPerLevelAndEveryThirdGivesASpin(int level, int exp, int revenue, int spins,
        string levelText, string progressText, string spinText)
    {
        GameManager game = Play.Fresh(8f, ("Current_Level", level), ("Current_Level_Exp", exp), ("Exp_Revenue", revenue), ("Available_Spins", spins));
        Assert.Equal(levelText, game.LevelText.text);
        Assert.Equal(progressText, game.LevelProgressText.text);
        Assert.Equal(spinText, game.SpinButtonText.text);
        // Substring(3) drops the "Lv " prefix so the saved level must match the label.
        Assert.Equal(int.Parse(levelText.Substring(3)), PlayerPrefs.GetInt("Current_Level"));
        Assert.Empty(Host.Errors);
    }
}
