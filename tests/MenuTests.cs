/*
 * Drives the menu scene through scripted taps, text edits and timed waits, then checks what it
 * leaves behind: active objects, stored PlayerPrefs values, the audio listener, sound and
 * vibration counters, and lines printed to the console. Each test seeds stored values with
 * Play.Fresh, acts with Play.Do and Play.Wait, and often calls Play.Restart to show that a stored
 * choice carries into the next start. Output captures the console text around an action, and Count
 * tallies the matching lines, which is how the IronSource and Tenjin calls are checked. Today and
 * Tomorrow give the date strings that the daily reward compares and stores. Most tests end by
 * asserting that Host.Errors is empty.
 */
using System;
using System.IO;
using System.Linq;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu jobs through the example's scenes and commands: the start's other branches, the daily
/// login reward, the player name, the settings and the no-ads purchase. (The plain cold start is
/// StartTests'.)
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Built with ToShortDateString so that both strings have the same form as the value stored
    /// under Next_Reward_Day, which the asserts compare as plain strings.
    /// </summary>
    static string Today => DateTime.Today.ToShortDateString();
    static string Tomorrow => DateTime.Today.AddDays(1).ToShortDateString();

    /// <summary>What the scripts and stand-ins print while the action runs.</summary>
    static string Output(Action action)
    {
        // Console.Out points at the StringWriter only while the action runs. The finally puts the
        // previous writer back even when the action throws, so later tests print normally. In that
        // case the exception propagates and no text is returned.
        var writer = new StringWriter();
        TextWriter before = Console.Out;
        Console.SetOut(writer);
        try { action(); }
        finally { Console.SetOut(before); }
        return writer.ToString();
    }

    /// <summary>
    /// Counts lines, not occurrences. A line that holds the part twice counts once, and a part that
    /// spans a newline is never found. Example: "a x\nb\nx x" with "x" gives 2.
    /// </summary>
    static int Count(string text, string part) => text.Split('\n').Count(l => l.Contains(part));

    /// <summary>Closes the missions screen that a cold start after a match opens, as its back arrow does.</summary>
    static void CloseMissions()
    {
        // Only meaningful after a start seeded with a positive Match_Counter, because that is when
        // Missions opens instead of the menu. The wait lets the closing finish before the caller
        // asserts on the menu.
        Play.Do("tap Missions OnPointerUp ARROW_BACK");
        Play.Wait(0.6f);
    }

    static void OpenSettings()
    {
        // The settings panel is still inactive 0.4 s after the tap and active by 0.6 s, so this
        // wait is what lets callers find FlagChoice and the Settings object.
        Play.Do("tap GameManager OnButtonClicked Settings");
        Play.Wait(0.6f);
    }

    #region 1. Start: the first menu's state and the branches after matches

    [Fact]
    public void FirstMainMenuShowsDollarsSpinSoundAndHapticsAndAsksForAdsFromTheStandIn()
    {
        // A start with nothing seeded. It runs inside Output so the banner and interstitial load
        // requests can be counted, and each must appear exactly once.
        string log = Output(() => Play.Fresh(4f));
        GameManager game = Play.Game;

        Assert.Equal("0", Play.Text("Dollars"));
        Assert.Equal("SPIN", game.SpinButtonText.text);
        Assert.Equal(1f, AudioListener.volume);
        Assert.Same(game.TheSound.SoundsSprites[1], game.TheSound.GetComponent<Image>().sprite);
        Assert.True(Haptic.hapticEnabled);
        Assert.True(game.TheHaptic.VibrationImages[0].activeSelf && game.TheHaptic.VibrationImages[1].activeSelf);
        Assert.True(IronSource.Agent.BannerShown);
        Assert.Equal(1, Count(log, "[IronSource] loadBanner BANNER BOTTOM"));
        Assert.Equal(1, Count(log, "[IronSource] loadInterstitial"));
        Assert.False(Play.Active("DailyReward"));
        Assert.False(Play.Active("Missions"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ColdStartAfterTheFirstMatchOpensTheMissionsInsteadOfTheMenu()
    {
        // Match_Counter 1 stands for one finished match. The loading content is gone, and Missions
        // is shown while the main menu stays inactive until CloseMissions.
        GameManager game = Play.Fresh(4f, ("Match_Counter", 1));

        Assert.True(game.Loading_Content == null);
        Assert.True(Play.Active("Missions"));
        Assert.True(game.TheMissions.displayedAtGameStart);
        Assert.False(game.Main_Menu_Animator.gameObject.activeSelf);
        Assert.False(Play.Active("DailyReward"));
        Assert.True(IronSource.Agent.BannerShown);

        CloseMissions();
        Assert.True(game.Main_Menu_Animator.gameObject.activeInHierarchy);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ColdStartAfterTheThirdMatchShowsTheFirstDailyRewardOnce()
    {
        // Match_Counter 3 with no reward state yields the first reward. First_Reward drops to 0,
        // tomorrow becomes the next due day, and 500 waits in Dollars_Revenue until the tap moves
        // it into Dollars.
        GameManager game = Play.Fresh(4f, ("Match_Counter", 3));

        Assert.True(Play.Active("DailyReward"));
        Assert.True(Play.Active("DailyRewardBlack"));
        Assert.False(Play.Active("Missions"));
        Assert.Equal(0, PlayerPrefs.GetInt("First_Reward", 1));
        Assert.Equal(Tomorrow, PlayerPrefs.GetString("Next_Reward_Day"));
        Assert.Equal(500, PlayerPrefs.GetInt("Dollars_Revenue"));

        Play.Do("tap GameManager OnButtonClicked DailyReward");
        Assert.False(Play.Active("DailyReward"));
        Assert.True(Play.Active("Missions"));
        Assert.True(game.TheMissions.displayedAtGameStart);
        Assert.Equal(500, PlayerPrefs.GetInt("Dollars"));

        // A second start on the same day shows no reward and leaves Dollars_Revenue at 0, so the
        // first reward is paid only once.
        game = Play.Restart(4f);
        Assert.False(Play.Active("DailyReward"));
        Assert.True(Play.Active("Missions"));
        Assert.Equal(500, PlayerPrefs.GetInt("Dollars"));
        Assert.Equal(0, PlayerPrefs.GetInt("Dollars_Revenue"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheStoredSoundChoiceSetsTheListenerVolumeAndTheSprite()
    {
        GameManager game = Play.Fresh(4f, ("Sound_Enabled", 0));

        Assert.Equal(0f, AudioListener.volume);
        Assert.Same(game.TheSound.SoundsSprites[0], game.TheSound.GetComponent<Image>().sprite);
    }

    [Fact]
    public void StoredHapticsOffHidesTheImagesAndStopsVibrating()
    {
        GameManager game = Play.Fresh(4f, ("Haptic_Enabled", 0));
        int before = MMVibrationManager.HapticCount;

        Assert.False(Haptic.hapticEnabled);
        Assert.False(game.TheHaptic.VibrationImages[0].activeSelf || game.TheHaptic.VibrationImages[1].activeSelf);
        Play.Do("tap GameManager OnButtonClicked Playername");
        Assert.Equal(before, MMVibrationManager.HapticCount);
    }

    #endregion

    #region 2. Daily login reward

    [Fact]
    public void DailyRewardOnAStreakIsClaimedAndItsCoinsEndOnTheExactTotal()
    {
        // The last match's 500 dollars are moved into Dollars at the start, their coins not yet collected.
        GameManager game = Play.Fresh(4f, ("Match_Counter", 5), ("Dollars", 500), ("Dollars_Revenue", 500), ("Reward_Day", 3), ("Next_Reward_Day", Today));

        Assert.True(Play.Active("DailyReward"));
        // Worked numbers: day 3, due today, advances to day 4 and pays 250 + 4 × 250 = 1250 into
        // both revenues. The seeded 500 of revenue was already added to the seeded 500 Dollars,
        // making 1000, so the claim ends at 2250.
        Assert.Equal(4, PlayerPrefs.GetInt("Reward_Day"));
        Assert.Equal(Tomorrow, PlayerPrefs.GetString("Next_Reward_Day"));
        Assert.Equal(1250, PlayerPrefs.GetInt("Dollars_Revenue"));
        Assert.Equal(1250, PlayerPrefs.GetInt("Exp_Revenue"));

        Play.Do("tap GameManager OnButtonClicked DailyReward");
        Assert.False(Play.Active("DailyReward"));
        Assert.Equal(2250, PlayerPrefs.GetInt("Dollars"));
        Assert.Equal(0, PlayerPrefs.GetInt("Dollars_Revenue"));

        // The missions of the cold start first; back in the menu the coins fly to the counter.
        CloseMissions();
        // The coin animation is running 1.5 s after the missions close, and 8 s more let it
        // finish. The counter then shows the exact total with a thousands separator, and
        // Dollars_Reward is back to 0.
        Play.Wait(1.5f);
        Assert.True(Play.Active("CoinsCollect"));
        Play.Wait(8f);
        Assert.False(Play.Active("CoinsCollect"));
        Assert.Equal("2,250", Play.Text("Dollars"));
        Assert.Equal(2250, GameManager.Current_Dollars);
        Assert.Equal(0, GameManager.Dollars_Reward);
        Assert.Equal(2250, PlayerPrefs.GetInt("Dollars"));

        // A second start the same day: no reward, nothing paid again.
        game = Play.Restart(4f);
        Assert.False(Play.Active("DailyReward"));
        Assert.True(Play.Active("Missions"));
        Assert.Equal(4, PlayerPrefs.GetInt("Reward_Day"));
        Assert.Equal(2250, PlayerPrefs.GetInt("Dollars"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StreakGoesBackToDayOneUnlessTheStoredDayIsTodayOrTomorrow()
    {
        // The stored due day is yesterday, which is neither today nor tomorrow. Day 5 therefore
        // resets to day 1 and pays the day-one 500, that is 250 + 250.
        Play.Fresh(4f, ("Match_Counter", 4), ("Reward_Day", 5), ("Next_Reward_Day", DateTime.Today.AddDays(-1).ToShortDateString()));

        Assert.True(Play.Active("DailyReward"));
        Assert.Equal(1, PlayerPrefs.GetInt("Reward_Day"));
        Assert.Equal(Tomorrow, PlayerPrefs.GetString("Next_Reward_Day"));
        Assert.Equal(500, PlayerPrefs.GetInt("Dollars_Revenue"));
    }

    [Theory]
    [InlineData(2, 3, 1000)]
    [InlineData(6, 7, 2000)]
    [InlineData(9, 10, 2000)]
    public void StreakAdvancesOnADayInARowAndPays250PlusAQuarterThousandADayUpToDaySeven(int storedDay, int day, int pay)
    {
        // A due date of today continues the streak. Worked numbers: 2 to 3 pays 1000, 6 to 7 pays
        // 2000, and 9 to 10 still pays 2000 because the pay stops growing at day seven. The seeded
        // 100 of dollar revenue ends in Dollars, while Exp_Revenue is not moved, so it becomes 40
        // + pay.
        Play.Fresh(4f, ("Match_Counter", 4), ("Reward_Day", storedDay), ("Next_Reward_Day", Today), ("Dollars_Revenue", 100), ("Exp_Revenue", 40));

        Assert.True(Play.Active("DailyReward"));
        Assert.Equal(day, PlayerPrefs.GetInt("Reward_Day"));
        // Dollars_Revenue pending at the start was already moved into Dollars by GameManager.Awake.
        Assert.Equal(pay, PlayerPrefs.GetInt("Dollars_Revenue"));
        Assert.Equal(40 + pay, PlayerPrefs.GetInt("Exp_Revenue"));
        Assert.Equal(100, PlayerPrefs.GetInt("Dollars"));
    }

    [Fact]
    public void DayBelowSevenGivesNoLeaguePoints()
    {
        // Day 5 advances to day 6, which is below seven. After the claim and the coin time, the
        // league score must still read 120.
        Play.Fresh(4f, ("Match_Counter", 6), ("Reward_Day", 5), ("Next_Reward_Day", Today), ("Current_LP_Score", 120));

        Play.Do("tap GameManager OnButtonClicked DailyReward");
        CloseMissions();
        Play.Wait(3f);

        Assert.Equal(120, PlayerPrefs.GetInt("Current_LP_Score"));
    }

    #endregion

    #region 3. Player name

    [Fact]
    public void EditedNameIsKeptAndShownOnTheNextStart()
    {
        GameManager game = Play.Fresh(4f);

        // The tap and the edit run in one Do call. The name is stored and copied to playerName at
        // once, and after Restart it shows in both the field and the label.
        Play.Do("tap GameManager OnButtonClicked Playername", "edit Playername Maverick");
        Assert.Equal("Maverick", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal("Maverick", game.playerName);

        game = Play.Restart(4f);
        Assert.Equal("Maverick", game.NameField.text);
        Assert.Equal("Maverick", Play.Text("PlayernameText"));
        Assert.Equal("Maverick", game.playerName);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NameIsCutToThirteenCharacters()
    {
        GameManager game = Play.Fresh(4f);

        // An edit without a tap first is still stored. The cut keeps the first 13 characters,
        // including the trailing space, with no trimming.
        Play.Do("edit Playername Maverick The Great Pilot");

        Assert.Equal("Maverick The ", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal("Maverick The ", game.NameField.text);
        Assert.Equal("Maverick The ", game.playerName);
    }

    [Fact]
    public void EmptyNameGivesPlayerAndLeavesTheFieldEmptyOnTheNextStart()
    {
        Play.Fresh(4f, ("PlayerName", "Goose"));
        Assert.Equal("Goose", Play.Game.NameField.text);

        // The trailing space gives an empty edit, which stores "Player". After Restart the field
        // is empty while playerName still reads "Player".
        Play.Do("edit Playername ");
        Assert.Equal("Player", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal("Player", Play.Game.playerName);

        GameManager game = Play.Restart(4f);
        Assert.Equal("Player", game.playerName);
        Assert.Equal("", game.NameField.text);
    }

    #endregion

    #region 4. Settings

    [Fact]
    public void SettingsOpenPickAFlagAndGoBackToTheMenu()
    {
        GameManager game = Play.Fresh(4f);
        var menu = game.Main_Menu_Animator;

        // The tap hides the menu at once, with a "Hide" trigger, but the panel only appears
        // between 0.4 s and 0.6 s.
        Play.Do("tap GameManager OnButtonClicked Settings");
        Assert.True(game.mainMenuHidden);
        Assert.Equal("Hide", menu.triggers.Last());
        Play.Wait(0.4f);
        Assert.False(Play.Active("Settings"));
        Play.Wait(0.2f);
        Assert.True(Play.Active("Settings"));

        var flag = Play.Find<FlagChoice>("FlagChoice");
        // LEFT from the first flag wraps to the last one. Only the sprite changes until the back
        // arrow is pressed.
        Play.Do("tap FlagChoice OnButtonClick LEFT");
        Assert.Same(flag.Flags[flag.Flags.Length - 1], flag.GetComponent<Image>().sprite);

        Play.Do("tap Settings OnButtonPressed ARROW_BACK");
        // The back arrow is what stores the index. The menu stays hidden for 0.5 s, is shown by
        // 0.6 s with a "Show" trigger, and the panel is then off.
        Assert.Equal(flag.Flags.Length - 1, PlayerPrefs.GetInt("Flag_Choice"));
        Play.Wait(0.5f);
        Assert.True(game.mainMenuHidden);
        Play.Wait(0.1f);
        Assert.False(game.mainMenuHidden);
        Assert.Equal("Show", menu.triggers.Last());
        Assert.False(Play.Active("Settings"));

        // The next start shows the saved flag.
        Play.Restart(4f);
        OpenSettings();
        flag = Play.Find<FlagChoice>("FlagChoice");
        Assert.Same(flag.Flags[flag.Flags.Length - 1], flag.GetComponent<Image>().sprite);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FlagsWrapBothWaysAndEachStepPlaysItsSoundAndVibrates()
    {
        Play.Fresh(4f, ("Flag_Choice", 1));
        OpenSettings();
        var flag = Play.Find<FlagChoice>("FlagChoice");
        var sound = flag.GetComponent<AudioSource>();
        Sprite Shown() => flag.GetComponent<Image>().sprite;
        int last = flag.Flags.Length - 1;
        int sounds = sound.playCount, haptics = MMVibrationManager.HapticCount;

        Assert.Same(flag.Flags[1], Shown());
        // Trace from index 1: LEFT gives 0, LEFT again wraps to last, RIGHT wraps to 0, and UP
        // changes nothing. That makes three real steps, hence three sounds and three vibrations.
        Play.Do("tap FlagChoice OnButtonClick LEFT", "tap FlagChoice OnButtonClick LEFT");
        Assert.Same(flag.Flags[last], Shown());
        Play.Do("tap FlagChoice OnButtonClick RIGHT");
        Assert.Same(flag.Flags[0], Shown());
        Play.Do("tap FlagChoice OnButtonClick UP");
        Assert.Same(flag.Flags[0], Shown());
        Assert.Equal(sounds + 3, sound.playCount);
        Assert.Equal(haptics + 3, MMVibrationManager.HapticCount);

        // Browsing alone stores nothing.
        Assert.Equal(1, PlayerPrefs.GetInt("Flag_Choice"));
    }

    [Fact]
    public void BackArrowActsOnceHoweverOftenItIsTapped()
    {
        GameManager game = Play.Fresh(4f);
        OpenSettings();
        var settings = Play.Find<MenuSettings>("Settings");
        int shows = game.Main_Menu_Animator.triggers.Count(t => t == "Show");
        int clicks = settings.GetComponent<AudioSource>().playCount;

        // Two taps at once and a third after 0.2 s still give one "Show" and one click. This shows
        // the arrow ignores taps until settings open again.
        Play.Do("tap Settings OnButtonPressed ARROW_BACK", "tap Settings OnButtonPressed ARROW_BACK");
        Play.Wait(0.2f);
        Play.Do("tap Settings OnButtonPressed ARROW_BACK");
        Play.Wait(1f);

        Assert.Equal(shows + 1, game.Main_Menu_Animator.triggers.Count(t => t == "Show"));
        Assert.Equal(clicks + 1, settings.GetComponent<AudioSource>().playCount);
        Assert.False(game.mainMenuHidden);

        // Shown again, the back arrow works again.
        OpenSettings();
        // After settings open again, one tap yields a second "Show".
        Play.Do("tap Settings OnButtonPressed ARROW_BACK");
        Play.Wait(1f);
        Assert.Equal(shows + 2, game.Main_Menu_Animator.triggers.Count(t => t == "Show"));
    }

    [Fact]
    public void SoundButtonFlipsItsSpriteTheStoredChoiceAndTheVolume()
    {
        GameManager game = Play.Fresh(4f);
        var sound = game.TheSound;
        Sprite Shown() => sound.GetComponent<Image>().sprite;

        // The first tap, from the default of on, switches sound off. The sprite, the stored choice
        // and the volume all change together.
        Play.Do("tap Sound OnButtonClicked");
        Assert.Same(sound.SoundsSprites[0], Shown());
        Assert.Equal(0, PlayerPrefs.GetInt("Sound_Enabled"));
        Assert.Equal(0f, AudioListener.volume);

        // The click is counted across the tap that turns sound back on, when the volume returns to
        // 1.
        int plays = sound.GetComponent<AudioSource>().playCount;
        Play.Do("tap Sound OnButtonClicked");
        Assert.Same(sound.SoundsSprites[1], Shown());
        Assert.Equal(1, PlayerPrefs.GetInt("Sound_Enabled"));
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(plays + 1, sound.GetComponent<AudioSource>().playCount);

        // The third tap leaves sound off, and Restart must read the stored 0 back into the volume.
        Play.Do("tap Sound OnButtonClicked");
        Play.Restart(4f);
        Assert.Equal(0f, AudioListener.volume);
    }

    [Fact]
    public void HapticButtonFlipsTheStoredChoiceAndItsImages()
    {
        GameManager game = Play.Fresh(4f);
        var images = game.TheHaptic.VibrationImages;

        Play.Do("tap Haptic OnButtonClicked");
        Assert.False(Haptic.hapticEnabled);
        Assert.Equal(0, PlayerPrefs.GetInt("Haptic_Enabled"));
        Assert.False(images[0].activeSelf || images[1].activeSelf);

        // Turning haptics back on vibrates once, as the counter shows. Both images return
        // together.
        int haptics = MMVibrationManager.HapticCount;
        Play.Do("tap Haptic OnButtonClicked");
        Assert.True(Haptic.hapticEnabled);
        Assert.Equal(1, PlayerPrefs.GetInt("Haptic_Enabled"));
        Assert.True(images[0].activeSelf && images[1].activeSelf);
        Assert.Equal(haptics + 1, MMVibrationManager.HapticCount);
    }

    [Fact]
    public void PrivacyPolicyAsksConsentAgainAndTheNextMapStartsTheSdks()
    {
        GameManager game = Play.Fresh(4f);
        OpenSettings();
        Assert.True(StartScene.SDKS_INITIALIZED);

        // The privacy-policy button logs one consent request and clears SDKS_INITIALIZED.
        string log = Output(() => Play.Do("tap Settings OnButtonPressed PRIVACYPOLICY"));
        Assert.Equal(1, Count(log, "[Telbetor] GDPR consent asked"));
        Assert.False(StartScene.SDKS_INITIALIZED);

        // The next map, as after a match: its promo end starts the SDKs with the stored answer.
        game.StartNewLevel();
        // After StartNewLevel the SDKs are still off at 1 s and on by 4 s. gdprAccepted stays
        // false, following the stored answer.
        Play.Wait(1f);
        Assert.False(StartScene.SDKS_INITIALIZED);
        Play.Wait(3f);
        Assert.True(StartScene.SDKS_INITIALIZED);
        Assert.False(GameManager.gdprAccepted);
        Assert.Empty(Host.Errors);
    }

    #endregion

    #region 5. No-ads purchase

    /// <summary>
    /// Each access builds a new Product at 2.99 EUR.
    /// </summary>
    static Product NoAdsProduct => new Product(new ProductMetadata(2.99m, "EUR"));

    [Fact]
    public void CompletedNoAdsPurchaseRemovesTheAdsOnceAndForTheNextStart()
    {
        Play.Fresh(4f);
        OpenSettings();
        var settings = Play.Find<MenuSettings>("Settings");
        var iap = settings.NoAdsIAPButton.GetComponent<IAPButton>();
        Assert.True(IronSource.Agent.BannerShown);

        string log = Output(() =>
        {
            // Invoked twice, yet only one transaction line and one destroyBanner are logged, so a
            // repeated completion changes nothing.
            iap.onPurchaseComplete.Invoke(NoAdsProduct);
            iap.onPurchaseComplete.Invoke(NoAdsProduct);
        });

        Assert.Equal(1, PlayerPrefs.GetInt("NO_ADS"));
        Assert.True(TelbetorPromotionController.noAds);
        Assert.False(IronSource.Agent.BannerShown);
        Assert.Equal(settings.GrayButtonColor, settings.NoAdsImage.color);
        Assert.False(settings.NoAdsShiny.activeSelf);
        Assert.False(settings.NoAdsIAPButton.enabled);
        Assert.Equal(1, Count(log, "[Tenjin] Transaction com.example.pilotmaster.noads EUR 1 "));
        Assert.Equal(1, Count(log, "[IronSource] destroyBanner"));

        // With NO_ADS stored, the next start must request neither a banner nor an interstitial,
        // and the settings button stays gray and disabled.
        log = Output(() => Play.Restart(4f));
        Assert.True(TelbetorPromotionController.noAds);
        Assert.False(IronSource.Agent.BannerShown);
        Assert.DoesNotContain("loadBanner", log);
        Assert.DoesNotContain("loadInterstitial", log);
        OpenSettings();
        settings = Play.Find<MenuSettings>("Settings");
        Assert.Equal(settings.GrayButtonColor, settings.NoAdsImage.color);
        Assert.False(settings.NoAdsIAPButton.enabled);
        Assert.Empty(Host.Errors);
    }

    #endregion
}
