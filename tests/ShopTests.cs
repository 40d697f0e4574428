/*
 * Drives the shops and side screens from the main menu: upgrades bought with dollars or a free
 * level by video, planes and rockets bought singly or at random, league-locked planes, social
 * rewards and the wheel screen. Upgrades and Planes look the shop components up by object name on
 * each use, and Shop taps a named button on the PlanesShop handler, which serves both the planes
 * and the rockets tab. Dollars reads the saved balance, while the "Dollars" and "ShopDollars"
 * texts show it on screen and can trail it while coins fly. Tests wait after taps so panels and
 * animations settle, and each ends on an empty Host.Errors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Upgrades, planes, rockets and legacy rocket shops, social rewards and the wheel screen, from the main menu.</summary>
public class ShopTests
{
    static Shop Upgrades => Play.Find<Shop>("UpgradesShop");
    static PlanesShop Planes => Play.Find<PlanesShop>("PlanesShop");
    static void Shop(string button) => Play.Do("tap PlanesShop OnPointerUp " + button);
    static int Dollars => PlayerPrefs.GetInt("Dollars");

    [Fact]
    public void UpgradeIsBoughtThenTheFreeLevelComesFromOneVideo()
    {
        // Speed level 2 to 3 costs 6,000: 20,000 - 6,000 = 14,000, and the next level is then
        // marked as free by video.
        Play.Fresh(3f, ("Dollars", 20000), ("SpeedLvl", 2));
        Play.Do("tap UpgradesShop OnPointerUp Speed", "wait 0.1");
        Assert.Equal((3, 14000), (PlayerPrefs.GetInt("SpeedLvl"), Dollars));
        Assert.Equal("Lv3", Upgrades.LvlTexts[0].text);
        Assert.Equal("+4%", Upgrades.IncreaseTexts[0].text);
        Assert.Equal("14,000", Play.Text("Dollars"));
        Assert.True(Upgrades.FreePriceMarker[0].activeSelf);

        Play.Do("tap UpgradesShop OnPointerUp Speed");
        Assert.True(Play.Active("BuyOrWatch"));
        Assert.Equal("SPEED Lv4", Play.Text("RibbonText"));
        // Level 4 would cost 9,000 in dollars; the video path below grants it without charging.
        Assert.Equal("Buy 9,000$", Play.Text("BuyButtonText"));

        IronSource.Agent.SetRewardedVideoAvailable(true);
        Play.Do("tap UpgradesShop OnPointerUp WATCHAD", "wait 0.5");
        Assert.Equal((4, 14000), (PlayerPrefs.GetInt("SpeedLvl"), Dollars));
        Assert.False(Play.Active("BuyOrWatch"));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// The rows cover a maxed upgrade, whose tap is ignored; an exact balance, 12,000 for 12,000
    /// leaving 0; one dollar short, 14,999 against 15,000, changing nothing; and Defense up to its
    /// maximum level of 3.
    /// </summary>
    [Theory]
    [InlineData("SpeedLvl", "Speed", 0, 41, 1000000, "Lv Max", 41, 1000000, "+80%")]
    [InlineData("RespawnSpeedLvl", "Respawn_Speed", 1, 4, 12000, "12,000$", 5, 0, "+10%")]
    [InlineData("RocketFrequencyLvl", "Rocket_Frequency", 2, 5, 14999, "15,000$", 5, 14999, "+4%")]
    [InlineData("DefenseLvl", "Defense", 3, 1, 200000, "200,000$", 2, 0, "+1 Shield")]
    [InlineData("DefenseLvl", "Defense", 3, 2, 399999, "400,000$", 2, 399999, "+1 Shield")]
    [InlineData("DefenseLvl", "Defense", 3, 3, 1000000, "Lv Max", 3, 1000000, "+2 Shield")]
    public void UpgradeChargesTheShownPriceAndIgnoresTapsWhenGreyOrMaxed(string key, string button, int index, int level, int dollars, string price, int levelAfter, int dollarsAfter, string increase)
    {
        Play.Fresh(3f, ("Dollars", dollars), (key, level));
        Assert.Equal(price, Upgrades.PricesTexts[index].text);
        Play.Do("tap UpgradesShop OnPointerUp " + button);
        Assert.Equal((levelAfter, dollarsAfter), (PlayerPrefs.GetInt(key), Dollars));
        Assert.Equal("Lv" + levelAfter, Upgrades.LvlTexts[index].text);
        // IncreaseTexts is indexed at twice the row index, unlike LvlTexts and PricesTexts.
        Assert.Equal(increase, Upgrades.IncreaseTexts[2 * index].text);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(9000, "BUY", 4, 0, false)]
    [InlineData(8999, "BUY", 3, 8999, true)]
    [InlineData(9000, "ARROW_BACK", 3, 9000, false)]
    [InlineData(9000, "WATCHAD", 3, 9000, true)]
    public void FreeLevelPopupBuysClosesOrGreysTheVideoButton(int dollars, string button, int level, int dollarsAfter, bool stillOpen)
    {
        Play.Fresh(3f, ("Dollars", dollars), ("RespawnSpeedLvl", 3));
        // At RespawnSpeedLvl 3 the upgrade tap opens the buy-or-watch popup;
        // OnAvailabilityChanged(true) shows the video as ready although no video was made
        // available.
        Upgrades.OnAvailabilityChanged(true);
        Play.Do("tap UpgradesShop OnPointerUp Respawn_Speed", "tap UpgradesShop OnPointerUp " + button, "wait 0.5");
        Assert.Equal((level, dollarsAfter), (PlayerPrefs.GetInt("RespawnSpeedLvl"), Dollars));
        Assert.Equal(stillOpen, Play.Active("BuyOrWatch"));
        // A watch tap with no video keeps the level and the open popup and sets the button to
        // colour 4 of ButtonColors.
        if (button == "WATCHAD") Assert.Equal(4, System.Array.IndexOf(Upgrades.ButtonColors, Upgrades.WatchAdButtonImage.color));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void UpgradesAndTheActiveRocketTakeEffectInTheNextMatch()
    {
        // Speed level 6 gives a forward velocity of 12.1, and Defense level 3 gives two extra
        // shields, matching its +2 Shield label.
        GameManager game = Play.Fresh(3f, ("SpeedLvl", 6), ("DefenseLvl", 3), ("RespawnSpeedLvl", 5), ("Active_Rocket", 4), ("First_Start", 0), ("Match_Counter", 3));
        Play.Do("tap GameManager OnButtonClicked StartGame", "wait 8");
        Assert.True(GameManager.GameRunning);
        Assert.Equal(12.1f, Control.VELOCITY_FORWARDS, 3);
        Assert.Equal(2, Play.Find<Airplane>("Player").additionalDefense);
        Assert.Equal(4, game.RocketModel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PlanesShopBuysSpinsPagesAndGoesBack()
    {
        GameManager game = Play.Fresh(3f, ("Dollars", 50000));
        Play.Do("tap GameManager OnButtonClicked Shop", "wait 0.4");
        // 0.4 s after the tap the shop isn't active yet; by 0.6 s it is and shows the balance.
        Assert.False(Play.Active("PlanesShop"));
        Play.Wait(0.2f);
        Assert.Equal("50,000", Play.Text("ShopDollars"));

        // Button names count from 1 while prefs and child indices count from 0, so Plane_5 is
        // plane 4.
        Shop("Plane_5");
        Assert.Equal(Planes.TileFrameColors[0], Planes.pagesParent.GetChild(0).GetChild(4).GetChild(0).GetComponent<Image>().color);
        Assert.Equal("Buy 2,000$", Planes.BuyButtonTexts2[0].text);
        Assert.True(Planes.Plane_Preview.GetChild(4).gameObject.activeSelf);
        Shop("BUY");
        // Its price of 2,000 takes 50,000 to 48,000 and makes plane 4 active as model 1, shown by
        // the second PlayerAirplane child.
        Assert.Equal((1, 4, 1, 48000), (PlayerPrefs.GetInt("Plane_4_Unlocked"), PlayerPrefs.GetInt("Active_Plane"), PlayerPrefs.GetInt("Active_Plane_Model"), Dollars));
        Assert.True(Planes.PlayerAirplane.GetChild(1).gameObject.activeSelf);
        Assert.False(Planes.PlayerAirplane.GetChild(0).gameObject.activeSelf);

        // A random plane costs 1,000, and during its 2.5 s pick a tap on Rockets does not open the
        // rockets tab.
        Shop("BUY_RANDOM");
        Assert.Equal(47000, Dollars);
        Play.Do("tap GameManager OnButtonClicked Rockets", "wait 2.5");
        Assert.False(Play.Active("Rockets_Content"));
        int won = PlayerPrefs.GetInt("Active_Plane");
        // Three planes end unlocked: the one owned before, plane 4 and the random win, which is
        // never the plane just bought.
        Assert.Equal(3, Enumerable.Range(0, 9).Count(i => PlayerPrefs.GetInt("Plane_" + i + "_Unlocked") == 1));
        Assert.Equal(1, PlayerPrefs.GetInt("Plane_" + won + "_Unlocked"));
        Assert.NotEqual(4, won);

        // Pages are 765 units apart: page 3 sits at -1530, and a 100-unit drag to the right snaps
        // back one page to -765.
        Shop("Page_3");
        Play.Wait(0.5f);
        Assert.Equal(-1530f, Planes.pagesParent.localPosition.x);
        Play.Do("press 400 600", "drag 500 600", "release", "wait 0.5");
        Assert.Equal(-765f, Planes.pagesParent.localPosition.x);
        Assert.Equal("5,000$", Planes.BuyButtonTexts[0].text);

        Shop("ARROW_BACK");
        Play.Wait(1f);
        Assert.False(Play.Active("PlanesShop"));
        Assert.False(game.mainMenuHidden);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Planes 23 to 26 on page 3 each cost 30,000 and need league points: 300 for plane 23, more
    /// than 899 for 24, 2001 is enough for 25, and 3300 for 26.
    /// </summary>
    [Theory]
    [InlineData(23, 299, false)]
    [InlineData(23, 300, true)]
    [InlineData(24, 899, false)]
    [InlineData(25, 2001, true)]
    [InlineData(26, 3299, false)]
    [InlineData(26, 3300, true)]
    public void LeagueLockedPlanesAreBoughtOnlyWithEnoughLeaguePoints(int plane, int lp, bool bought)
    {
        Play.Fresh(3f, ("Dollars", 100000), ("Current_LP_Score", lp));
        Play.Do("tap GameManager OnButtonClicked Shop", "wait 0.6", "tap PlanesShop OnPointerUp Page_3", "wait 0.5");
        Shop("Plane_" + (plane + 1));
        Shop("BUY");
        Assert.Equal(bought ? 1 : 0, PlayerPrefs.GetInt("Plane_" + plane + "_Unlocked"));
        Assert.Equal(bought ? 70000 : 100000, Dollars);
        // The lock animators start at plane 23, so plane - 23 picks its lock.
        Assert.Equal(!bought, Planes.LocksAnimators[plane - 23].gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("PlanesShop", "Planes", true, 6000)]
    [InlineData("PlanesShop", "Planes", false, 1000)]
    [InlineData("PlanesShop", "Rockets", true, 6000)]
    [InlineData("PlanesShop", "Rockets", false, 1000)]
    public void WatchAdPaysFiveThousandOrGreysTheButton(string obj, string tab, bool video, int dollars)
    {
        Play.Fresh(3f, ("Dollars", 1000));
        Play.Do("tap GameManager OnButtonClicked Shop", "wait 0.6", "tap GameManager OnButtonClicked " + tab, "wait 0.1");
        // obj is always PlanesShop because the rockets tab's RocketsShop sits on the same object.
        MyVideoRewardListener shop = tab == "Planes" ? Planes : Play.Find<RocketsShop>("PlanesShop");
        Image button = tab == "Planes" ? Planes.WatchAdButtonImage : Play.Find<RocketsShop>("PlanesShop").WatchAdButtonImage;
        IronSource.Agent.SetRewardedVideoAvailable(video);
        shop.OnAvailabilityChanged(true);  // shown as ready, as a video that has since expired leaves it
        Play.Do("tap " + obj + " OnPointerUp WATCH_AD", "wait 4");
        // A paid video adds 5,000 to 1,000; with no video nothing is paid, and in both cases the
        // button ends in the first BuyButtonColors colour.
        Assert.Equal(dollars, Dollars);
        Assert.Equal(dollars.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture), Play.Text("ShopDollars"));
        Assert.Equal(Planes.BuyButtonColors[0], button.color);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("Planes")]
    [InlineData("Rockets")]
    public void ASecondVideoWhileTheFirstOnesCoinsStillFlyPaysFiveThousandToo(string tab)
    {
        Play.Fresh(3f, ("Dollars", 1000));
        Play.Do("tap GameManager OnButtonClicked Shop", "wait 0.6", "tap GameManager OnButtonClicked " + tab, "wait 0.1");
        // Two videos 0.5 s apart, so the second pays while the first one's coins still fly; both
        // must count: 1,000 + 2 × 5,000 = 11,000.
        for (int i = 0; i < 2; i++)
        {
            IronSource.Agent.SetRewardedVideoAvailable(true);
            Play.Do("tap PlanesShop OnPointerUp WATCH_AD", "wait 0.5");
        }
        Play.Wait(4f);
        Assert.Equal(11000, Dollars);
        Assert.Equal("11,000", Play.Text("ShopDollars"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WheelPlanePrizeUnlocksAPlaneOnTheFirstPageWithOneThenReturnsToTheWheel()
    {
        // With planes 0 to 8 all owned, the wheel's plane prize picks one of planes 9 to 17 on the
        // page at -765, at no charge.
        GameManager game = Play.Fresh(3f, Enumerable.Range(0, 9).Select(i => ("Plane_" + i + "_Unlocked", (object)1)).ToArray());
        game.OnPlaneRevenue();
        // The Rockets tap during the prize must not switch away from the planes tab.
        Play.Do("wait 1", "tap GameManager OnButtonClicked Rockets");
        Assert.True(Play.Active("PlanesShop"));
        Assert.False(Play.Active("Rockets_Content"));
        Assert.Equal(-765f, Planes.pagesParent.localPosition.x);
        Play.Wait(3f);
        int won = PlayerPrefs.GetInt("Active_Plane");
        Assert.InRange(won, 9, 17);
        Assert.Equal(1, PlayerPrefs.GetInt("Plane_" + won + "_Unlocked"));
        Assert.Equal(0, Dollars);
        // After the prize the shop closes and the wheel screen comes back.
        Play.Wait(2f);
        Assert.False(Play.Active("PlanesShop"));
        Assert.True(Play.Active("GUIWheelFortune"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RocketsShopBuysSpinsAndGoesBack()
    {
        Play.Fresh(3f, ("Dollars", 10000));
        Play.Do("tap GameManager OnButtonClicked Shop", "wait 0.6", "tap GameManager OnButtonClicked Rockets", "wait 0.5");
        Assert.True(Play.Active("Rockets_Content"));
        Assert.Equal("10,000", Play.Text("ShopDollars"));
        var rockets = Play.Find<RocketsShop>("PlanesShop");
        // Rocket_3 is rocket 2 at 4,000: 10,000 - 4,000 = 6,000, and a random rocket then costs
        // another 2,000.
        Assert.Equal("Buy 4,000$", rockets.BuyButtonTexts2[0].text);
        Play.Do("tap PlanesShop OnPointerUp Rocket_3", "tap PlanesShop OnPointerUp BUY");
        Assert.Equal((1, 2, 6000), (PlayerPrefs.GetInt("Rocket_2_Unlocked"), PlayerPrefs.GetInt("Active_Rocket"), Dollars));
        Assert.True(rockets.Rocket_Preview.GetChild(2).gameObject.activeSelf);

        Play.Do("tap PlanesShop OnPointerUp BUY_RANDOM", "wait 2.5");
        Assert.Equal(4000, Dollars);
        int won = PlayerPrefs.GetInt("Active_Rocket");
        Assert.Equal(3, Enumerable.Range(0, 9).Count(i => PlayerPrefs.GetInt("Rocket_" + i + "_Unlocked") == 1));
        Assert.NotEqual(2, won);

        Play.Do("tap PlanesShop OnPointerUp ARROW_BACK", "wait 1");
        Assert.False(Play.Active("PlanesShop"));
        // A speed upgrade bought from the menu spends 3,000, and the reopened shop keeps the
        // rockets tab and shows the new 1,000.
        Play.Do("tap UpgradesShop OnPointerUp Speed", "tap GameManager OnButtonClicked Shop", "wait 0.6");
        Assert.True(Play.Active("Rockets_Content"));
        Assert.Equal("1,000", Play.Text("ShopDollars"));
        Assert.Empty(Host.Errors);
    }

    static OldRockets Legacy()
    {
        // Nothing in the game opens the legacy shop any more: shown here inside the opened shop.
        Play.Do("tap GameManager OnButtonClicked Shop", "wait 0.6");
        var old = Play.Find<OldRockets>("OldRockets");
        old.gameObject.SetActive(true);
        Play.Wait(0.1f);
        return old;
    }

    /// <summary>
    /// Rocket 6 is locked below a score of 0, where the class lock names BRONZE; at 0 it is bought
    /// at its own entry in Rocket_Prices.
    /// </summary>
    [Theory]
    [InlineData(6, -1, "BRONZE Class", false)]
    [InlineData(6, 0, null, true)]
    public void LegacyRocketShopLocksRocketsByLeagueClass(int rocket, int lp, string className, bool bought)
    {
        Play.Fresh(3f, ("Dollars", 50000), ("Current_LP_Score", lp));
        var old = Legacy();
        Play.Do("tap OldRockets OnPointerUp Rocket_" + rocket, "tap OldRockets OnPointerUp BUY");
        Assert.Equal(className != null, Play.Active("ClassLock"));
        if (className != null) Assert.Equal(className, Play.Text("ClassName"));
        Assert.Equal(bought ? 1 : 0, PlayerPrefs.GetInt("Rocket_" + (rocket - 1) + "_Unlocked"));
        Assert.Equal(bought ? 50000 - old.Rocket_Prices[rocket - 1] : 50000, Dollars);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SocialButtonsOpenThePagesAndPayOnceEach()
    {
        GameManager game = Play.Fresh(3f, ("Dollars", 1000));
        var social = Play.Find<LikeFollow>("LikeFollow");
        // A Facebook tap tries the app link and then the web page, and pays 500 at once.
        Play.Do("tap LikeFollow OnButtonPressed FACEBOOK", "wait 0.6");
        Assert.Equal(2, Application.OpenedURLs.Count);
        Assert.StartsWith("fb://", Application.OpenedURLs[0]);
        Assert.StartsWith("https://www.facebook.com/", Application.OpenedURLs[1]);
        Assert.Equal(1500, Dollars);
        // Resuming from a pause hides the Facebook reward marker and starts the coin animation;
        // the shown balance catches up 3 s later.
        Play.Do("pause", "resume");
        Assert.False(social.Facebook_Reward.activeSelf);
        Assert.True(Play.Active("CoinsCollect"));
        Play.Wait(3f);
        Assert.Equal("1,500", Play.Text("Dollars"));

        // Repeat taps pay nothing more: Facebook again and Instagram twice add only Instagram's
        // 500, for 2,000 in all.
        Play.Do("tap LikeFollow OnButtonPressed FACEBOOK", "tap LikeFollow OnButtonPressed INSTAGRAM", "tap LikeFollow OnButtonPressed INSTAGRAM", "pause", "resume");
        Assert.StartsWith("https://www.instagram.com/", Application.OpenedURLs.Last());
        Assert.Equal((2000, 1, 1), (Dollars, PlayerPrefs.GetInt("FACEBOOK_REWARD"), PlayerPrefs.GetInt("INSTAGRAM_REWARD")));
        Assert.False(social.Instagram_Reward.activeSelf);
        // With both rewards claimed, TelbetorRewardRectTransform moves to the anchored position
        // asserted here.
        Assert.Equal(new Vector2(235.4f, 1861.5f), social.TelbetorRewardRectTransform.anchoredPosition);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FacebookAppThatPausesTheGameKeepsTheWebPageClosed()
    {
        Play.Fresh(3f);
        // A pause within 0.6 s of the tap counts as the app having opened, so the web page is
        // never opened.
        Play.Do("tap LikeFollow OnButtonPressed FACEBOOK", "pause", "wait 0.6", "resume");
        Assert.Single(Application.OpenedURLs);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(2, "SPIN x2")]
    [InlineData(0, "SPIN")]
    public void WheelScreenOpensWithTheSavedSpins(int spins, string text)
    {
        // The wheel panel shows at 0.55 s but its GUI only 0.1 s later, carrying the saved spin
        // count.
        GameManager game = Play.Fresh(3f, ("Available_Spins", spins));
        Play.Do("tap GameManager OnButtonClicked WheelOfFortune", "wait 0.55");
        Assert.True(game.mainMenuHidden);
        Assert.True(Play.Active("WheelOfFortune"));
        Assert.False(Play.Active("GUIWheelFortune"));
        Play.Wait(0.1f);
        Assert.True(Play.Active("GUIWheelFortune"));
        Assert.Equal(text, Play.Text("SpinButtonText"));
        Assert.Empty(Host.Errors);
    }
}
