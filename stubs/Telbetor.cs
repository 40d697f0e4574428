// Stand-in for the maker's own SDK (promotion controller, GDPR consent dialog; namespaces Telbetor
// and com.telbetor.neutral). Not its code: there is no consent dialog here, so the stand-in
// answers at once as a player who declines would (GDPR=0, GDPR_SET=1), and every country counts
// as a GDPR country. There is no promotion server either: the controller's request for a promotion
// fails after its time-out and it reports the promotion finished to the map's GameManager.
using UnityEngine;

public class TelbetorPromotionController : MonoBehaviour
{
    const float REQUEST_TIMEOUT = 3f;

    /// <summary>True once the ad-free purchase is known.</summary>
    public static bool noAds;

    void Start()
    {
        Invoke("OnRequestFailed", REQUEST_TIMEOUT);
    }

    void OnRequestFailed()
    {
        Debug.Log("[Telbetor] no promotion");
        FindObjectOfType<GameManager>().OnTelbetorPromoFinished();
    }
}

namespace Telbetor
{
    public static class TelbetorPromo
    {
        public static bool IsInGDPRCountry() => true;

        public static void ShowGDPR() => com.telbetor.neutral.ConsentDialog.Show();
    }
}

namespace com.telbetor.neutral
{
    public static class ConsentDialog
    {
        public static void Show()
        {
            Debug.Log("[Telbetor] GDPR consent asked: declined");
            PlayerPrefs.SetInt("GDPR", 0);
            PlayerPrefs.SetInt("GDPR_SET", 1);
        }
    }
}
