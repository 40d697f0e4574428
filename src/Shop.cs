/*
 * Runs the upgrade shop: it shows a level, bonus and price for each of four upgrades, takes taps
 * on their buttons, and charges the dollar balance held in GameManager.Final_Dollars and
 * PlayerPrefs. Each level lives only in PlayerPrefs. UpdateUpgradesTab rebuilds every label and
 * button colour from those levels and the balance. OnPointerUp then reads those labels and colours
 * back to decide what a tap may do. At levels that are multiples of three, the speed-type upgrades
 * open a popup instead of buying at once, where the player can pay or watch a rewarded ad. The ad
 * callbacks then replay the same tap with the charge skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;

public class Shop : MonoBehaviour, MyVideoRewardListener
{
    private const float ALPHA_HIDE = 0.49f;

    private const int PLANES_COUNT = 11;
    private const int ROCKETS_COUNT = 9;
    private const int UPGRADES_COUNT = 0;

    public GameManager TheGameManager;
    public RewardVideoAdapter TheRewardVideoAdapter;
    public Transform PlayerAirplane;
    public MoveAirplane moveAirplane;
    public Text DollarsText;
    public GameObject Attention;
    public LeagueBar TheLeagueBar;

    /// <summary>
    /// Highlight objects indexed like the upgrades (0 speed, 1 respawn speed, 2 rocket frequency, 3
    /// defense), shown only while that upgrade can be bought and is not maxed.
    /// </summary>
    public GameObject[] Shinys;

    private AudioSource mAudioSource;
    public AudioClip BuySound;
    /// <summary>
    /// Upgrade the open popup belongs to; BUY and the ad callbacks call OnPointerUp with it again
    /// to finish the purchase.
    /// </summary>
    private string currentPopupName;
    public Animator BuyOrWatchAnimator;
    public Text RibbonText;
    public Text[] BuyButtonText;
    public Image RibbonImage;
    public Image BuyButtonImage;
    public Image WatchAdButtonImage;
    public GameObject WatchAdShiny;
    /// <summary>
    /// Indices 0 to 3 tint the matching upgrade button, index 4 marks anything that cannot be used
    /// now, and index 5 marks the ad button when an ad is ready; purchase gates compare against
    /// index 4.
    /// </summary>
    public Color[] ButtonColors;
    public Text[] LvlTexts;
    public Text[] IncreaseTexts;
    public Text[] PricesTexts;
    public RawImage[] LvlUpButtons;
    /// <summary>
    /// Active when the upgrade's level is a multiple of three; OnPointerUp branches on it to open
    /// the popup instead of buying directly.
    /// </summary>
    public GameObject[] FreePriceMarker;
    /// <summary>
    /// Blocks further popup taps once BUY, WATCHAD or ARROW_BACK has acted, so a double tap during
    /// the hide animation is ignored; cleared when a popup opens, an ad closes or an ad fails.
    /// </summary>
    private bool backPressed;
    /// <summary>
    /// Set by the ad callbacks just before replaying a tap so that one upgrade is granted without
    /// deducting dollars; cleared after that upgrade is applied.
    /// </summary>
    private bool freeUpgrade;
    private void Awake()
    {
        mAudioSource = GetComponent<AudioSource>();
        // Builds the tab before Start, so the labels and colours that OnPointerUp depends on exist
        // from the first frame.
        UpdateUpgradesTab();
    }

    private void Start()
    {
        // Registers for ad callbacks and syncs the ad button with the current availability, since
        // no change event may arrive for the starting state.
        TheRewardVideoAdapter.rewardListeners.Add(this);
        OnAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());
    }

    private void OnDestroy()
    {
        TheRewardVideoAdapter.rewardListeners.Remove(this);
    }

    /// <summary>
    /// With true, reloads the saved balance into Final_Dollars before showing it; otherwise shows
    /// Current_Dollars and leaves storage untouched.
    /// </summary>
    internal void UpdateDollars(bool everythingBuyed)
    {
        if(everythingBuyed)
        {
            GameManager.Final_Dollars = PlayerPrefs.GetInt("Dollars", 0);
            // The "#,#" format turns 0 into an empty string, so zero or less is written as "0";
            // 1234567 shows as "1,234,567".
            DollarsText.text = GameManager.Final_Dollars <= 0 ? "0" : GameManager.Final_Dollars.ToString("#,#", CultureInfo.InvariantCulture);
        }
        else
        {
            DollarsText.text = GameManager.Current_Dollars <= 0 ? "0" : GameManager.Current_Dollars.ToString("#,#", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Handles every shop button by name and is also called again by BUY and the ad callbacks to
    /// complete a popup purchase.
    /// </summary>
    public void OnPointerUp(string name)
    {
        switch (name)
        {
            case "Speed":
                // The label and colour set by UpdateUpgradesTab are the only gate: a maxed or
                // unaffordable upgrade (colour index 4) ignores the tap.
                if (PricesTexts[0].text != "Lv Max" && LvlUpButtons[0].color != ButtonColors[4])
                {
                    // A free marker opens the pay-or-watch popup rather than buying; the replayed
                    // call arrives with the marker already hidden and so takes the else branch.
                    if (FreePriceMarker[0].activeInHierarchy)
                    {
                        int lvl = PlayerPrefs.GetInt("SpeedLvl", 1);
                        int price = lvl * 3000;
                        RibbonText.text = "SPEED Lv" + (lvl + 1);
                        BuyButtonText[0].text = "Buy " + PricesTexts[0].text;
                        BuyButtonText[1].text = BuyButtonText[0].text;
                        RibbonImage.color = ButtonColors[0];
                        // The popup's buy button is greyed when the balance cannot cover the
                        // price, which makes the BUY case ignore it.
                        BuyButtonImage.color = price <= GameManager.Final_Dollars? ButtonColors[1] : ButtonColors[4];
                        BuyOrWatchAnimator.gameObject.SetActive(true);
                        GameManager.DoHaptic(HapticTypes.MediumImpact);
                        currentPopupName = name;
                        backPressed = false;
                    }
                    else
                    {
                        if(!freeUpgrade)
                        {
                            // The price is read back from its label by stripping non-digits, e.g.
                            // "12,000$" at level 4 becomes 12000 and is subtracted.
                            GameManager.Final_Dollars -= Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(PricesTexts[0].text, @"[^0-9]", ""));
                            PlayerPrefs.SetInt("Dollars", GameManager.Final_Dollars);
                            
                            DollarsText.text = GameManager.Final_Dollars <= 0 ? "0" : GameManager.Final_Dollars.ToString("#,#", CultureInfo.InvariantCulture);
                        }

                        // The new level is written to PlayerPrefs; the labels change only when
                        // UpdateUpgradesTab next runs.
                        PlayerPrefs.SetInt("SpeedLvl", PlayerPrefs.GetInt("SpeedLvl", 1) + 1);
                        mAudioSource.PlayOneShot(BuySound);
                        TheGameManager.OnEverythingBuyed(false, false);
                        GameManager.DoHaptic(HapticTypes.MediumImpact);
                        // Makes a free grant apply to this one purchase only.
                        freeUpgrade = false;
                    }
                }
                break;

            case "Respawn_Speed":
                if (PricesTexts[1].text != "Lv Max" && LvlUpButtons[1].color != ButtonColors[4])
                {
                    if (FreePriceMarker[1].activeInHierarchy)
                    {
                        int lvl = PlayerPrefs.GetInt("RespawnSpeedLvl", 1);
                        int price = lvl * 3000;
                        RibbonText.text = "RESPAWN SPEED Lv" + (lvl + 1);
                        BuyButtonText[0].text = "Buy " + PricesTexts[1].text;
                        BuyButtonText[1].text = BuyButtonText[0].text;
                        RibbonImage.color = ButtonColors[1];
                        BuyButtonImage.color = price <= GameManager.Final_Dollars ? ButtonColors[1] : ButtonColors[4];
                        BuyOrWatchAnimator.gameObject.SetActive(true);
                        GameManager.DoHaptic(HapticTypes.MediumImpact);
                        currentPopupName = name;
                        backPressed = false;
                    }
                    else
                    {
                        if (!freeUpgrade)
                        {
                            GameManager.Final_Dollars -= Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(PricesTexts[1].text, @"[^0-9]", ""));
                            PlayerPrefs.SetInt("Dollars", GameManager.Final_Dollars);
                            DollarsText.text = GameManager.Final_Dollars <= 0 ? "0" : GameManager.Final_Dollars.ToString("#,#", CultureInfo.InvariantCulture);
                        }
                        
                        PlayerPrefs.SetInt("RespawnSpeedLvl", PlayerPrefs.GetInt("RespawnSpeedLvl", 1) + 1);
                        mAudioSource.PlayOneShot(BuySound);
                        TheGameManager.OnEverythingBuyed(false, false);
                        GameManager.DoHaptic(HapticTypes.MediumImpact);
                        freeUpgrade = false;
                    }
                }
                break;

            case "Rocket_Frequency":
                if (PricesTexts[2].text != "Lv Max" && LvlUpButtons[2].color != ButtonColors[4])
                {
                    if (FreePriceMarker[2].activeInHierarchy)
                    {
                        int lvl = PlayerPrefs.GetInt("RocketFrequencyLvl", 1);
                        int price = lvl * 3000;
                        RibbonText.text = "ROCKET FREQ. Lv" + (lvl + 1);
                        BuyButtonText[0].text = "Buy " + PricesTexts[2].text;
                        BuyButtonText[1].text = BuyButtonText[0].text;
                        RibbonImage.color = ButtonColors[2];
                        BuyButtonImage.color = price <= GameManager.Final_Dollars ? ButtonColors[1] : ButtonColors[4];
                        BuyOrWatchAnimator.gameObject.SetActive(true);
                        GameManager.DoHaptic(HapticTypes.MediumImpact);
                        currentPopupName = name;
                        backPressed = false;
                    }
                    else
                    {
                        if (!freeUpgrade)
                        {
                            GameManager.Final_Dollars -= Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(PricesTexts[2].text, @"[^0-9]", ""));
                            PlayerPrefs.SetInt("Dollars", GameManager.Final_Dollars);
                            DollarsText.text = GameManager.Final_Dollars <= 0 ? "0" : GameManager.Final_Dollars.ToString("#,#", CultureInfo.InvariantCulture);
                        }
                        
                        PlayerPrefs.SetInt("RocketFrequencyLvl", PlayerPrefs.GetInt("RocketFrequencyLvl", 1) + 1);
                        mAudioSource.PlayOneShot(BuySound);
                        TheGameManager.OnEverythingBuyed(false, false);
                        GameManager.DoHaptic(HapticTypes.MediumImpact);
                        freeUpgrade = false;
                    }
                }
                break;

            // Defense has no free marker, so it is always bought directly at its label price.
            case "Defense":
                if (PricesTexts[3].text != "Lv Max" && LvlUpButtons[3].color != ButtonColors[4])
                {
                    GameManager.Final_Dollars -= Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(PricesTexts[3].text, @"[^0-9]", ""));
                    PlayerPrefs.SetInt("Dollars", GameManager.Final_Dollars);
                    DollarsText.text = GameManager.Final_Dollars <= 0 ? "0" : GameManager.Final_Dollars.ToString("#,#", CultureInfo.InvariantCulture);
                    PlayerPrefs.SetInt("DefenseLvl", PlayerPrefs.GetInt("DefenseLvl", 1) + 1);
                    mAudioSource.PlayOneShot(BuySound);
                    TheGameManager.OnEverythingBuyed(false, false);
                    GameManager.DoHaptic(HapticTypes.MediumImpact);
                }
                break;
            // Hides the free marker first so the replayed OnPointerUp takes the charging branch
            // rather than reopening the popup.
            case "BUY":
                if(!backPressed && BuyButtonImage.color != ButtonColors[4])
                {
                    switch (currentPopupName)
                    {
                        case "Speed":
                            FreePriceMarker[0].SetActive(false);
                            break;
                        case "Respawn_Speed":
                            FreePriceMarker[1].SetActive(false);
                            break;
                        case "Rocket_Frequency":
                            FreePriceMarker[2].SetActive(false);
                            break;
                    }
                    OnPointerUp(currentPopupName);
                    BuyOrWatchAnimator.SetTrigger("Hide");
                    mAudioSource.PlayOneShot(BuySound);
                    GameManager.DoHaptic(HapticTypes.MediumImpact);
                    backPressed = true;
                }
                break;

            // Shows the ad only when the ad network reports one ready; otherwise greys the ad
            // button. The reward arrives later through the listener callbacks.
            case "WATCHAD":
                if(!backPressed)
                {
                    // Clears the adapter's state from any earlier ad before a new one is shown.
                    TheRewardVideoAdapter.ResetState();
                    if (IronSource.Agent.isRewardedVideoAvailable())
                    {
                        GameManager.DoHaptic(HapticTypes.LightImpact);
                        IronSource.Agent.showRewardedVideo();
                        backPressed = true;
                    }
                    else
                        OnAvailabilityChanged(false);
                }
                break;

            // Closes the popup without buying; the free marker stays, so the popup can be opened
            // again.
            case "ARROW_BACK":
                if (!backPressed)
                {
                    GameManager.DoHaptic(HapticTypes.LightImpact);
                    BuyOrWatchAnimator.SetTrigger("Hide");
                    backPressed = true;
                }
                break;
        }
    }

   /// <summary>
   /// Derives every label, marker and button colour from the four saved levels (default 1) and
   /// Final_Dollars. Call it after a level or the balance changes.
   /// </summary>
   internal void UpdateUpgradesTab()
    {
        int speedLvl = PlayerPrefs.GetInt("SpeedLvl", 1);
        int respawnSpeedLvl = PlayerPrefs.GetInt("RespawnSpeedLvl", 1);
        int rocketFreqLvl = PlayerPrefs.GetInt("RocketFrequencyLvl", 1);
        int defenseLvl = PlayerPrefs.GetInt("DefenseLvl", 1);

        //Calculate prices
        int speedPrice = speedLvl * 3000;
        int respawnPrice = respawnSpeedLvl * 3000;
        int rocketFreqPrice = rocketFreqLvl * 3000;
        // Defense costs 200,000 at level 1 and 400,000 after that.
        int defensePrice = defenseLvl == 1 ? 200_000 : 400_000;

        //Calculate Levels
        LvlTexts[0].text = "Lv" + speedLvl;
        LvlTexts[1].text = "Lv" + respawnSpeedLvl;
        LvlTexts[2].text = "Lv" + rocketFreqLvl;
        LvlTexts[3].text = "Lv" + defenseLvl;

        //Calculate Increases
        IncreaseTexts[0].text = speedLvl == 1 ? "" : "+" + ((speedLvl-1) * 2) + "%";
        // Each bonus appears in two labels; e.g. SpeedLvl 5 shows "+8%" (4 × 2), and level 1 shows
        // nothing.
        IncreaseTexts[1].text = IncreaseTexts[0].text;
        // Levels 3, 6, 9 and so on mark the next speed upgrade as available through the popup.
        if(speedLvl % 3 == 0)
        {
            FreePriceMarker[0].SetActive(true);
        }
        else
        {
            FreePriceMarker[0].SetActive(false);
        }

        // Respawn speed gains 2.5 per level, e.g. level 4 shows "+7.5%".
        IncreaseTexts[2].text = respawnSpeedLvl == 1 ? "" : "+" + ((respawnSpeedLvl-1) * 2.5f) + "%";
        IncreaseTexts[3].text = IncreaseTexts[2].text;
        if (respawnSpeedLvl % 3 == 0)
        {
            FreePriceMarker[1].SetActive(true);
        }
        else
        {
            FreePriceMarker[1].SetActive(false);
        }

        // Rocket frequency gains 1 per level, e.g. level 6 shows "+5%".
        IncreaseTexts[4].text = rocketFreqLvl == 1 ? "" : "+" + (rocketFreqLvl-1) + "%";
        IncreaseTexts[5].text = IncreaseTexts[4].text;
        if (rocketFreqLvl % 3 == 0)
        {
            FreePriceMarker[2].SetActive(true);
        }
        else
        {
            FreePriceMarker[2].SetActive(false);
        }

        // Defense shows shields gained, e.g. level 2 gives "+1 Shield".
        IncreaseTexts[6].text = defenseLvl == 1 ? "" : "+" + (defenseLvl-1) + " Shield";
        IncreaseTexts[7].text = IncreaseTexts[6].text;

        //Calculate Prices
        PricesTexts[0].text = speedLvl == 41? "Lv Max" : speedPrice.ToString("#,#", CultureInfo.InvariantCulture) + "$";
        // The three speed-type upgrades are maxed at level 41, where the label "Lv Max" also stops
        // OnPointerUp.
        PricesTexts[1].text = respawnSpeedLvl == 41 ? "Lv Max" : respawnPrice.ToString("#,#", CultureInfo.InvariantCulture) + "$";
        PricesTexts[2].text = rocketFreqLvl == 41 ? "Lv Max" : rocketFreqPrice.ToString("#,#", CultureInfo.InvariantCulture) + "$";
        // Defense is maxed at level 3.
        PricesTexts[3].text = defenseLvl == 3 ? "Lv Max" : defenseLvl == 1 ? "200,000$" : "400,000$";

        // Turned off here and back on below if any upgrade can be bought.
        Attention.gameObject.SetActive(false);

        //Speed
        if (speedPrice <= GameManager.Final_Dollars || FreePriceMarker[0].activeInHierarchy)
        {
            // A free marker enables the button even when the balance is short, so the popup can
            // still be opened.
            LvlUpButtons[0].color = ButtonColors[0];
            if (PricesTexts[0].text != "Lv Max")
            {
                Shinys[0].SetActive(true);
                Attention.SetActive(true);

            }
        }
        else
        {
            LvlUpButtons[0].color = ButtonColors[4];
            Shinys[0].SetActive(false);
        }

        //Respawn Speed
        if (respawnPrice <= GameManager.Final_Dollars || FreePriceMarker[1].activeInHierarchy)
        {
            LvlUpButtons[1].color = ButtonColors[1];
            if (PricesTexts[1].text != "Lv Max")
            {
                Shinys[1].SetActive(true);
                Attention.SetActive(true);
            }
        }
        else
        {
            LvlUpButtons[1].color = ButtonColors[4];
            Shinys[1].SetActive(false);
        }


        //Rocket Frequency
        if ( rocketFreqPrice <= GameManager.Final_Dollars || FreePriceMarker[2].activeInHierarchy)
        {
            LvlUpButtons[2].color = ButtonColors[2];
            if (PricesTexts[2].text != "Lv Max")
            {
                Shinys[2].SetActive(true);
                Attention.SetActive(true);
            }
        }
        else
        {
            LvlUpButtons[2].color = ButtonColors[4];
            Shinys[2].SetActive(false);
        }

        //Defense
        if (defensePrice <= GameManager.Final_Dollars)
        {
            // Defense depends on the balance alone, since it has no free path.
            LvlUpButtons[3].color = ButtonColors[3];
            if (PricesTexts[3].text != "Lv Max")
            {
                Shinys[3].SetActive(true);
                Attention.SetActive(true);
            }
        }
        else
        {
            LvlUpButtons[3].color = ButtonColors[4];
            Shinys[3].SetActive(false);
        }
    }

    /// <summary>
    /// Acts only while the popup is shown. It grants the open upgrade for free by hiding its
    /// marker, setting freeUpgrade and replaying the tap.
    /// </summary>
    public void OnVideoAdRewarded(bool adClosed)
    {
        if (BuyOrWatchAnimator.gameObject.activeInHierarchy)
            if (adClosed)
            {
                switch (currentPopupName)
                {
                    case "Speed":
                        FreePriceMarker[0].SetActive(false);
                        break;
                    case "Respawn_Speed":
                        FreePriceMarker[1].SetActive(false);
                        break;
                    case "Rocket_Frequency":
                        FreePriceMarker[2].SetActive(false);
                        break;
                }
                freeUpgrade = true;
                BuyOrWatchAnimator.SetTrigger("Hide");
                OnPointerUp(currentPopupName);
            }
    }
    /// <summary>
    /// Same grant as OnVideoAdRewarded when the ad closes with a reward. Any close while the popup
    /// is shown also re-enables the popup buttons.
    /// </summary>
    public void OnVideoClosed(bool rewarded)
    {
        if (BuyOrWatchAnimator.gameObject.activeInHierarchy)
        {
            if (rewarded)
            {
                switch (currentPopupName)
                {
                    case "Speed":
                        FreePriceMarker[0].SetActive(false);
                        break;
                    case "Respawn_Speed":
                        FreePriceMarker[1].SetActive(false);
                        break;
                    case "Rocket_Frequency":
                        FreePriceMarker[2].SetActive(false);
                        break;
                }
                freeUpgrade = true;
                BuyOrWatchAnimator.SetTrigger("Hide");
                OnPointerUp(currentPopupName);
            }
            backPressed = false;
        }
    }

    /// <summary>
    /// Greys the ad button and hides its shine when no ad is ready.
    /// </summary>
    public void OnAvailabilityChanged(bool available)
    {
        if(available)
        {
            WatchAdButtonImage.color = ButtonColors[5];
            WatchAdShiny.SetActive(true);
        }
        else
        {
            WatchAdButtonImage.color = ButtonColors[4];
            WatchAdShiny.SetActive(false);
        }
    }

    /// <summary>
    /// Re-enables the popup buttons so the player can buy or close after a failed ad.
    /// </summary>
    public void OnVideoAdFailed()
    {
        OnAvailabilityChanged(false);
        backPressed = false;
    }
}
