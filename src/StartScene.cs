using UnityEngine;
using UnityEngine.SceneManagement;
using Telbetor;

/// <summary>
/// Scene 0. Marks the cold start, reads the ad-free purchase, asks for GDPR consent when none is
/// stored, starts the SDKs with the stored answer and then loads the first map.
/// </summary>
public class StartScene : MonoBehaviour
{
    /// <summary>Match time, in seconds, that must pass between two interstitials.</summary>
    internal const float TIME_BETWEEN_INTERSTITIAL = 45f;

    // The maker's key is not part of these files.
    const string TENJIN_API_KEY = "";

    /// <summary>True on a cold start; the first game over sets it false.</summary>
    internal static bool AppStart;
    internal static bool SDKS_INITIALIZED;
    internal static float INTERSTITIAL_TIMER;
    internal static BaseTenjin TenjinInstance;

    void Start()
    {
        AppStart = true;

        TelbetorPromotionController.noAds = PlayerPrefs.GetInt("NO_ADS", 0) == 1;

        if (PlayerPrefs.GetInt("GDPR_SET", 0) == 0)
        {
            if (TelbetorPromo.IsInGDPRCountry())
            {
                TelbetorPromo.ShowGDPR();
            }
            else
            {
                PlayerPrefs.SetInt("GDPR", 1);
                PlayerPrefs.SetInt("GDPR_SET", 1);
            }
        }

        InitSDKs(PlayerPrefs.GetInt("GDPR", 0) == 1);

        SceneManager.LoadScene(1);
    }

    internal static void InitSDKs(bool consent)
    {
        GameManager.gdprAccepted = consent;
        GameManager.gdprSetted = true;

        TenjinInstance = Tenjin.getInstance(TENJIN_API_KEY);
        if (consent)
        {
            TenjinInstance.Connect();
        }

        SDKS_INITIALIZED = true;
    }
}
