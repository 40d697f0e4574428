/*
 * Checks what happens once a match ends: the result chart, stars, experience and league points,
 * mission progress, the reward screen's collect, video and social buttons, the rate popup and
 * which map loads next. Most tests reach the end through one of two helpers. EndMatchAt plays a
 * real match from the menu and forces the final standings. RewardShown skips the match, sets
 * score, match count and rank directly, then calls OnMissionsSkipped. Seed pins UnityEngine.Random
 * so that the game's next roll lands in a chosen range, and Prefs supplies PlayerPrefs that fix
 * the mission types and push every deadline into the future.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Game over and after the match: chart, stars, rewards, missions progress, collect, next map.</summary>
public class AfterMatchTests
{
    /// <summary>
    /// The colour the chart gives the player's own name. It is compared exactly, so each component
    /// must equal what the game assigns.
    /// </summary>
    static readonly Color PlayerRow = new Color(0.498f, 1f, 0.666f, 1f);

    /// <summary>A player with `matches` matches played and the missions stars, 2nd or better, lost matches, 3rd or better.</summary>
    static (string, object)[] Prefs(int matches, params (string, object)[] more)
    {
        // Formats now plus the given days as yyyyMMddHHmm, so every mission deadline lies one day
        // to one month after the test starts.
        string Date(int days) => DateTime.Now.AddDays(days).ToString("yyyyMMddHHmm");
        // The pairs in `more` come after these fixed ones. The four mission type numbers are what
        // make DailyMission1_Value to MonthlyMission_Value count the goals the summary lists.
        return new (string, object)[] { ("First_Start", 0), ("Match_Counter", matches), ("First_Missions_Start", 0),
            ("NextDailyDate1", Date(1)), ("NextDailyDate2", Date(1)), ("NextWeeklyDate", Date(7)), ("NextMonthlyDate", Date(30)),
            ("DailyMission1Type", 3), ("DailyMission2Type", 9), ("WeeklyMissionType", 7), ("MonthlyMissionType", 10) }.Concat(more).ToArray();
    }

    /// <summary>Starts a match from the menu, puts the player first for a live update, then ends it with bots 10,000 apart and the player just above bot `rank` (below all for 20).</summary>
    static GameManager EndMatchAt(int rank, int matches = 0)
    {
        GameManager game = Play.Fresh(4f, Prefs(matches));
        // With earlier matches recorded, the missions screen is expected on the menu, so
        // ARROW_BACK closes it before StartGame is tapped.
        if (matches > 0) Play.Do("tap Missions OnPointerUp ARROW_BACK", "wait 1");
        // Six seconds covers the first match's search of about 5 s plus the 0.7 to 0.8 s until
        // gameAlive that MatchTests measures; later matches search for less.
        Play.Do("tap GameManager OnButtonClicked StartGame", "wait 6");
        Assert.True(game.gameAlive);
        game.score = 300000;
        Play.Wait(3.5f);
        // Bot i gets (20 - i) * 10,000, so bot 1 has 190,000, bot 19 has 10,000, and each is
        // 10,000 below the one before.
        for (int i = 1; i < 20; i++) game.AirplanesComponents[i].currentScore = (20 - i) * 10000;
        // Rank 2 gives 18 * 10,000 + 1 = 180,001, just above bot 2's 180,000 and below bot 1's
        // 190,000. Rank 1 gives 190,001, and rank 20 gives 1, below every bot.
        game.score = (20 - rank) * 10000 + 1;
        // A timer this small runs out within the 0.1 s wait, ending the match on these scores.
        game.timer = 0.05f;
        Play.Wait(0.1f);
        Assert.False(game.gameAlive);
        return game;
    }

    /// <summary>Seeds Random so that its next value falls in [from, to).</summary>
    static void Seed(float from, float to)
    {
        // Tries seeds from 0 upwards and returns only when a seed's first value lands in the
        // range.
        for (int seed = 0; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            float v = UnityEngine.Random.value;
            // Re-seeding with the same seed rewinds Random, so the value just tested is the next
            // one the game draws.
            UnityEngine.Random.InitState(seed);
            if (v >= from && v < to) return;
        }
    }

    /// <summary>
    /// Dollars already paid plus revenue not yet paid in. A reward therefore counts the same before
    /// and after the next map moves revenue into Dollars.
    /// </summary>
    static int Dollars => PlayerPrefs.GetInt("Dollars") + PlayerPrefs.GetInt("Dollars_Revenue");

    /// <summary>
    /// A star counts as earned when the first child of its slot under Stars is active; only slots 0
    /// to 2 are read.
    /// </summary>
    static int Stars(GameManager game) => Enumerable.Range(0, 3).Count(i => game.Stars.transform.GetChild(i).GetChild(0).gameObject.activeSelf);

    /// <summary>The state a game over leaves for the match reward, without a match: the menu, then the reward shown as ARROW_BACK shows it.</summary>
    static GameManager RewardShown(int score, int matchCounter = 1, int rank = 5, bool video = false, float roll = .5f)
    {
        GameManager game = Play.Fresh(4f, ("First_Start", 0));
        (game.score, game.matchCounter, game.realPlayerRank) = (score, matchCounter, rank);
        IronSource.Agent.SetRewardedVideoAvailable(video);
        // The roll is pinned to a 0.01-wide window starting at `roll`; a roll of .5 draws a value
        // in [.5, .51).
        Seed(roll, roll + .01f);
        // Calling OnMissionsSkipped directly brings up the reward screen from the fields set
        // above, and the 0.1 s wait lets it appear.
        game.OnMissionsSkipped();
        Play.Wait(0.1f);
        return game;
    }

    [Fact]
    public void AFullMatchEndsWithTheChartStarsExperienceCounterAndMissions()
    {
        GameManager game = Play.Fresh(4f, Prefs(0));
        // No touches are sent, so the match runs to its end on the timer alone within these 70 s.
        Play.Do("tap GameManager OnButtonClicked StartGame", "wait 70");

        Assert.Empty(Host.Errors);
        Assert.False(game.gameAlive);
        Assert.False(Play.Active("FirstRank") || Play.Active("TimerBG") || Play.Active("Crosshair") || Play.Active("Names"));
        Assert.False(Play.Active("BulletPool") || Play.Active("RocketPool") || game.Airplanes[0].GetComponent<Aim>().enabled);
        // Bots end on their final scores: sorted, the top three kept apart.
        int[] bots = game.AirplanesComponents.Skip(1).Select(a => a.currentScore).ToArray();
        Assert.Equal(bots.OrderByDescending(s => s), bots);
        Assert.True(bots[0] >= bots[1] + 150 && bots[1] >= bots[2] + 250, string.Join(" ", bots));

        // The chart has six rows, and a player ranked below sixth is shown in the last one, so
        // rank 9 reads row 5.
        int rank = game.realPlayerRank, row = Math.Min(rank, 6) - 1;
        int[] scores = Enumerable.Range(0, 6).Select(i => int.Parse(Play.Text("Score_" + i))).ToArray();
        Assert.Equal(scores.OrderByDescending(s => s), scores);
        // The top row shows whichever is higher, the best bot or the player.
        Assert.Equal(bots[0] > game.score ? bots[0] : game.score, scores[0]);
        Assert.StartsWith(rank + ".", Play.Text("Name_" + row));
        Assert.EndsWith("Player", Play.Text("Name_" + row));
        Assert.Equal(PlayerRow, Play.Find<UnityEngine.UI.Text>("Name_" + row).color);
        // Rank 1 gives 3 stars, rank 2 gives 2, rank 3 gives 1, and rank 4 and below give 0.
        Assert.Equal(rank == 1 ? 3 : Math.Max(0, 4 - rank), Stars(game));
        // A win earns 3,000 experience. Any other rank earns 2,200 less 100 per place, so rank 2
        // earns 2,000 and rank 20 earns 200.
        Assert.Equal(rank == 1 ? 3000 : 2200 - 100 * rank, PlayerPrefs.GetInt("Exp_Revenue"));
        Assert.Equal(1, PlayerPrefs.GetInt("Match_Counter"));
        Assert.Equal(rank, PlayerPrefs.GetInt("Last_Player_Rank"));
        // The weekly mission counts lost matches, so it moves only when the player did not win.
        Assert.Equal(rank > 1 ? 1 : 0, PlayerPrefs.GetInt("WeeklyMission_Value"));
        Assert.False(StartScene.AppStart);
        Assert.InRange(StartScene.INTERSTITIAL_TIMER, 59.9f, 60.1f);
    }

    [Theory]
    [InlineData(1, 3, 3000, "30", "1.\t Player")]
    [InlineData(2, 2, 2000, "25", "2. Player")]
    [InlineData(3, 1, 1900, "20", "3. Player")]
    [InlineData(6, 0, 1600, "5", "6. Player")]
    [InlineData(7, 0, 1500, null, "7. Player")]
    [InlineData(20, 0, 200, null, "20. Player")]
    public void TheRankDecidesStarsExperienceLeaguePointsAndMissions(int rank, int stars, int exp, string lp, string name)
    {
        GameManager game = EndMatchAt(rank);
        Play.Wait(2.5f);

        Assert.Equal(rank, game.realPlayerRank);
        Assert.Equal(stars, Stars(game));
        Assert.Equal(name, Play.Text("Name_" + (Math.Min(rank, 6) - 1)));
        Assert.Equal((exp, rank), (PlayerPrefs.GetInt("Exp_Revenue"), PlayerPrefs.GetInt("Last_Player_Rank")));
        // Each mission value grows by 0 or 1 per match, except the first daily one, which adds the
        // stars. Rank 2 yields 2, 1, 1, 1 and rank 7 yields 0, 0, 1, 0.
        Assert.Equal(new[] { stars, rank <= 2 ? 1 : 0, rank > 1 ? 1 : 0, rank <= 3 ? 1 : 0 },
            new[] { "DailyMission1_Value", "DailyMission2_Value", "WeeklyMission_Value", "MonthlyMission_Value" }.Select(k => PlayerPrefs.GetInt(k)));

        // CLAIM_PRIZE, then the missions screen, then ARROW_BACK: the order a player follows to
        // reach the reward screen.
        Play.Do("tap GameManager OnButtonClicked CLAIM_PRIZE", "wait 1.5", "tap Missions OnPointerUp ARROW_BACK", "wait 1");
        // Invariant culture makes the thousands separator a comma whatever the machine's locale,
        // so 180001 becomes "180,001".
        Assert.Equal(game.score.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture), game.MatchReward.rewardTexts[0].text);
        Assert.Equal(exp.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture), game.MatchReward.rewardTexts[2].text);
        // Text 4 holds the league points and is hidden for ranks that earn none.
        Assert.Equal(lp != null, game.MatchReward.rewardTexts[4].gameObject.activeInHierarchy);
        if (lp != null) Assert.Equal(lp, game.MatchReward.rewardTexts[4].text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ClaimPrizeHidesTheChartAndCountsTheMissionsUpThenArrowBackShowsTheReward()
    {
        GameManager game = EndMatchAt(1);
        Play.Wait(2.5f);
        // Tapping twice checks that the second tap does not trigger Hide again.
        Play.Do("tap GameManager OnButtonClicked CLAIM_PRIZE", "tap GameManager OnButtonClicked CLAIM_PRIZE");
        Assert.Single(game.ChartController.triggers, "Hide");

        var shown = new System.Collections.Generic.List<string>();
        // 120 frames of 1/60 s cover two seconds. Each new text of the first mission line is
        // recorded while Missions is shown, catching the count as it steps up one star at a time.
        for (int i = 0; i < 120; i++)
        {
            Play.Wait(1 / 60f);
            if (Play.Active("Missions") && shown.LastOrDefault() != Play.Text("MissionTexts_0")) shown.Add(Play.Text("MissionTexts_0"));
        }
        Assert.False(Play.Active("Chart"));
        Assert.Equal(new[] { "Stars: 0/10", "Stars: 1/10", "Stars: 2/10", "Stars: 3/10" }, shown);

        Play.Do("tap Missions OnPointerUp ARROW_BACK", "wait 1");
        Assert.False(Play.Active("Missions"));
        Assert.True(Play.Active("MatchReward"));
        // Rank 1's score from EndMatchAt, 19 * 10,000 + 1, and the winner's 3,000 experience.
        Assert.Equal("190,001", game.MatchReward.rewardTexts[0].text);
        Assert.Equal("3,000", game.MatchReward.rewardTexts[2].text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CollectAddsTheScoreAndTheNextMapPaysItIntoDollars()
    {
        GameManager game = EndMatchAt(2);
        Play.Do("wait 2.5", "tap GameManager OnButtonClicked CLAIM_PRIZE", "wait 1.5", "tap Missions OnPointerUp ARROW_BACK", "wait 1");
        Play.Do("tap MatchReward OnCollectButtonPressed COLLECT");

        // COLLECT loads scene 1 at once, which replaces the GameManager.
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotSame(game, Play.Game);
        Play.Wait(4f);
        // After 4 s on the next map, the rank-2 score of 180,001 has moved from Dollars_Revenue
        // into Dollars.
        Assert.Equal(180001, PlayerPrefs.GetInt("Dollars"));
        Assert.Equal(0, PlayerPrefs.GetInt("Dollars_Revenue"));
        Assert.True(Play.Active("MainMenu"));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(1, 0f, 1f, 1)]
    [InlineData(2, 0f, 1f, 3)]
    [InlineData(3, 0f, 1f, 2)]
    [InlineData(4, 0f, .45f, 1)]
    [InlineData(5, .45f, .6f, 2)]
    [InlineData(9, .6f, 1f, 3)]
    public void TheNextMapFollowsTheMatchCount(int matchCounter, float rollFrom, float rollTo, int scene)
    {
        GameManager game = Play.Fresh(1f, ("First_Start", 0));
        game.matchCounter = matchCounter;
        Seed(rollFrom, rollTo);
        game.StartNewLevel();
        Play.Wait(0.1f);
        Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
    }

    [Theory]
    [InlineData(false, true, 46f, true)]
    [InlineData(true, true, 46f, false)]
    [InlineData(false, false, 46f, false)]
    [InlineData(false, true, 45f, false)]
    public void CollectShowsAReadyInterstitialOnlyWithAdsAndEnoughMatchTime(bool noAds, bool ready, float matchTime, bool shown)
    {
        GameManager game = RewardShown(1234);
        TelbetorPromotionController.noAds = noAds;
        IronSource.Agent.SetInterstitialReady(ready);
        StartScene.INTERSTITIAL_TIMER = matchTime;

        Play.Do("tap MatchReward OnCollectButtonPressed COLLECT");
        Assert.NotSame(game, Play.Game);
        // Showing the ad uses it up, so it stays ready only where it was ready and not shown.
        Assert.Equal(ready && !shown, IronSource.Agent.isInterstitialReady());
        // The match-time counter restarts at 0 only when the ad is shown.
        Assert.Equal(shown ? 0f : matchTime, StartScene.INTERSTITIAL_TIMER);
        // The score is paid whether or not the ad shows.
        Assert.Equal(1234, Dollars);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(.5f, true, 2)]
    [InlineData(.1f, true, 3)]
    [InlineData(.5f, false, 0)]
    public void TheVideoButtonCollectsTheScoreTimesTheRollOrGreysWithoutAVideo(float roll, bool video, int multiplier)
    {
        GameManager game = RewardShown(101, video: video, roll: roll);
        MissionReward reward = game.MatchReward;
        if (video) Assert.Equal("x" + multiplier, reward.CollectX2Texts[0].text);
        Assert.Equal(reward.CollectX2FinalColors[video ? 1 : 0], reward.CollectX2ButtonImage.color);

        Play.Do("tap MatchReward OnCollectButtonPressed VIDEO");
        // Only with a video does the tap go on to the next map and replace the GameManager.
        Assert.Equal(video, !ReferenceEquals(game, Play.Game));
        Assert.Equal(101 * multiplier, Dollars);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheRatePopupFollowsAThirdTopTwoMatchAndOpensTheStoreForFourStars()
    {
        // Two earlier matches make this the third, and rank 2 then qualifies for the rate popup.
        GameManager game = EndMatchAt(2, matches: 2);
        Play.Do("wait 2.5", "tap GameManager OnButtonClicked CLAIM_PRIZE", "wait 1.5", "tap Missions OnPointerUp ARROW_BACK", "wait 1");
        Play.Do("tap MatchReward OnCollectButtonPressed COLLECT");
        // While the popup shows, COLLECT leaves the scene and the GameManager in place.
        Assert.Same(game, Play.Game);
        Assert.True(Play.Active("RatePopup"));
        // Game_Rated is set as soon as the popup appears, so it cannot show twice.
        Assert.Equal(1, PlayerPrefs.GetInt("Game_Rated"));

        Play.Do("tap RatePopup OnStarTouched 4");
        RatePopup popup = Play.Find<RatePopup>("RatePopup");
        // With four stars touched, the first four slots take sprite 1 and the fifth takes sprite
        // 0.
        Assert.Equal(new[] { 1, 1, 1, 1, 0 }.Select(i => popup.StarSprites[i]), popup.Stars.Take(5).Select(s => s.sprite));
        Assert.Equal("Confirm", popup.ButtonTexts[0].text);
        Play.Do("tap RatePopup OnButtonClicked");
        Assert.Contains(Application.OpenedURLs, u => u.StartsWith("market://"));
        // Confirm opens the store and goes on to scene 2, the map TheNextMapFollowsTheMatchCount
        // expects for a match count of 3.
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        // The score of 180,001 is still paid despite the popup.
        Assert.Equal(180001, Dollars);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(2, 2, true, 0, false)]
    [InlineData(3, 2, true, 0, true)]
    [InlineData(3, 3, true, 0, false)]
    [InlineData(3, 1, false, 0, false)]
    [InlineData(3, 1, true, 1, false)]
    public void TheRatePopupShowsOnceAfterThreeMatchesInTheTopTwoWhileOnline(int matchCounter, int rank, bool online, int rated, bool popup)
    {
        GameManager game = RewardShown(500, matchCounter, rank);
        PlayerPrefs.SetInt("Game_Rated", rated);
        if (!online) Application.internetReachability = NetworkReachability.NotReachable;

        Play.Do("tap MatchReward OnCollectButtonPressed COLLECT");
        Assert.Equal(popup, Play.Active("RatePopup"));
        // The GameManager stays the same only when the popup holds the scene.
        Assert.Equal(popup, ReferenceEquals(game, Play.Game));
    }

    [Theory]
    [InlineData("SHARE", "", "")]
    [InlineData("FACEBOOK", "", "fb://page/000000000000000/ https://www.facebook.com/examplestudio/")]
    [InlineData("FACEBOOK", "pause", "fb://page/000000000000000/")]
    [InlineData("INSTAGRAM", "", "https://www.instagram.com/examplestudio/")]
    [InlineData("TWITTER", "", "https://twitter.com/examplestudio?lang=us")]
    public void TheRewardScreenSharesTheScoreAndOpensTheSocialPages(string button, string then, string urls)
    {
        RewardShown(4321);
        Play.Do("tap MatchReward OnSocialButtonPressed " + button);
        if (then != "") Play.Do(then, "resume");
        Play.Wait(0.6f);

        Assert.Equal(urls, string.Join(" ", Application.OpenedURLs));
        // The share text carries the score set in RewardShown.
        if (button == "SHARE") Assert.Contains("I scored 4321 points", GameManager.TheNativeShare.Text);
    }
}
