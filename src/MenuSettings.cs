/*
 * Runs the settings panel: going back to the main menu, reopening the privacy consent dialog, and
 * the no-ads purchase. The back arrow plays the panel's Hide animation, saves the flag choice, and
 * 0.53 s later OnBackArrowPressed shows the main menu, clears mainMenuHidden and switches the
 * black screen. backArrowPressed blocks repeat taps until OnEnable resets it on the panel's next
 * opening. A completed purchase stores NO_ADS, reports the transaction, removes the banner and
 * greys the button, the same look Start applies when ads are already off.
 */
using UnityEngine;
using UnityEngine.UI;
using Telbetor;
using MoreMountains.NiceVibrations;
using UnityEngine.Purchasing;

public class MenuSettings : MonoBehaviour {

    public Animator Main_Menu_Animator;
    public Animator Black_Screen_Animator;
    public GameManager TheGameManager;

    public FlagChoice TheFlagChoice;

    public Image NoAdsImage;
    public GameObject NoAdsShiny;
    public Button NoAdsIAPButton;
    public Color GrayButtonColor;

    AudioSource mAudioSource;
    Animator mAnimator;
    bool backArrowPressed;

    // Use this for initialization
    void Start () {

        mAudioSource = GetComponent<AudioSource>();

        mAnimator = GetComponent<Animator>();

        if (TelbetorPromotionController.noAds) {
            NoAdsImage.color = GrayButtonColor;
            NoAdsShiny.SetActive(false);
            NoAdsIAPButton.enabled = false;
        }
    }

    void OnEnable()
    {
        backArrowPressed = false;

        Black_Screen_Animator.SetTrigger("SwitchToShop");
    }

    public void OnButtonPressed (string name)
    {
        switch (name)
        {
            case "ARROW_BACK":

                if (!backArrowPressed)
                {
                    mAudioSource.Play();

                    mAnimator.SetTrigger("Hide");

                    // The delay keeps the main menu from showing before the Hide animation has had
                    // 0.53 s to play.
                    Invoke("OnBackArrowPressed", 0.53f);

                    TheFlagChoice.Save();
                    
                    GameManager.DoHaptic(HapticTypes.LightImpact);    // Vibrate

                    backArrowPressed = true;
                }

                break;

            case "PRIVACYPOLICY":

                // Outside GDPR countries this button does nothing, not even the sound or the
                // vibration.
                if (TelbetorPromo.IsInGDPRCountry())
                {
                    mAudioSource.Play();

                    GameManager.DoHaptic(HapticTypes.LightImpact);    // Vibrate

                    // Marked as not initialised before the consent dialog opens.
                    StartScene.SDKS_INITIALIZED = false;

                    TelbetorPromo.ShowGDPR();
                }

                break;
        }
    }

    public void OnPurchaseCompleted(Product e)
    {
        // The NO_ADS check means a second completion callback neither reports the transaction
        // again nor repeats the button changes.
        if (PlayerPrefs.GetInt("NO_ADS", 0) != 1)
        {
            StartScene.TenjinInstance.Transaction("com.example.pilotmaster.noads", e.metadata.isoCurrencyCode, 1, (double)e.metadata.localizedPrice, null, null, null);

            PlayerPrefs.SetInt("NO_ADS", 1);

            TelbetorPromotionController.noAds = true;

            IronSource.Agent.destroyBanner();

            NoAdsImage.color = GrayButtonColor;
            NoAdsShiny.SetActive(false);
            NoAdsIAPButton.enabled = false;
        }
    }

    void OnBackArrowPressed()
    {
        Main_Menu_Animator.SetTrigger("Show");

        TheGameManager.mainMenuHidden = false;

        Black_Screen_Animator.SetTrigger("SwitchToMainMenu");
    }
}
