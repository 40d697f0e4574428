/*
 * Grants a one-time 500-dollar reward for opening each of the Facebook and Instagram pages,
 * recording each grant in a PlayerPrefs flag so it is not paid twice. A button press opens the
 * page and, when that page's flag is unset, adds the dollars at once and sets a pending flag. When
 * the game resumes from the pause that leaving for the page causes, OnApplicationPause uses the
 * pending flags to hide the badge, recheck coins and shop unlocks, and move the other reward
 * element once both badges are gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telbetor;
using MoreMountains.NiceVibrations;

public class LikeFollow : MonoBehaviour {

    public GameObject Facebook_Reward;
    public GameObject Instagram_Reward;
    public GameManager TheGameManager;
    public PlanesShop ThePlanesShop;
    public RocketsShop TheRocketsShop;
    public GameObject PlanesContent, RocketsContent;
    public RectTransform TelbetorRewardRectTransform;
    /// <summary>
    /// Set on any pause; OpenFacebookPage reads it half a second after trying the app link to learn
    /// whether the app took over.
    /// </summary>
    bool facebookAppOpened;
    /// <summary>
    /// Set when dollars are granted and cleared on the next resume, so the badge and shop updates
    /// happen after the player returns.
    /// </summary>
    bool facebookReward, instagramReward;

	// Use this for initialization
	void Start () {

        if (PlayerPrefs.GetInt("FACEBOOK_REWARD", 0) == 1)
        {
            Facebook_Reward.SetActive(false);
        }

        if (PlayerPrefs.GetInt("INSTAGRAM_REWARD", 0) == 1)
        {
            Instagram_Reward.SetActive(false);
        }

        // With both badges hidden, the other reward element moves into the freed space;
        // OnApplicationPause applies the same position after a grant.
        if (!Facebook_Reward.activeInHierarchy && !Instagram_Reward.activeInHierarchy)
        {
            TelbetorRewardRectTransform.anchoredPosition = new Vector2(235.4f, 1861.5f);
        }

    }

    public void OnButtonPressed (string name)
    {
        switch (name)
        {
            case "FACEBOOK":

                StartCoroutine(OpenFacebookPage());

                // The page opens on every press, but the flag limits the dollars to the first
                // press; for example, a stored 1200 becomes 1700.
                if(PlayerPrefs.GetInt("FACEBOOK_REWARD", 0) == 0)
                {
                    GameManager.Current_Dollars = PlayerPrefs.GetInt("Dollars", 0);

                    GameManager.Dollars_Reward = 500;

                    GameManager.Final_Dollars = GameManager.Current_Dollars + GameManager.Dollars_Reward;

                    PlayerPrefs.SetInt("Dollars", GameManager.Final_Dollars);

                    PlayerPrefs.SetInt("FACEBOOK_REWARD", 1);

                    facebookReward = true;
                }

                break;


            case "INSTAGRAM":

                Application.OpenURL("https://www.instagram.com/examplestudio/");

                if (PlayerPrefs.GetInt("INSTAGRAM_REWARD", 0) == 0)
                {
                    GameManager.Current_Dollars = PlayerPrefs.GetInt("Dollars", 0);

                    GameManager.Dollars_Reward = 500;

                    GameManager.Final_Dollars = GameManager.Current_Dollars + GameManager.Dollars_Reward;

                    PlayerPrefs.SetInt("Dollars", GameManager.Final_Dollars);

                    PlayerPrefs.SetInt("INSTAGRAM_REWARD", 1);

                    instagramReward = true;
                }

                break;

        }

        // Runs for every name passed in, including ones neither case matches.
        GameManager.DoHaptic(HapticTypes.LightImpact);
    }

    /// <summary>
    /// Tries the app link first; if the app opened, the game paused within 0.5 s, so the flag is
    /// cleared and the web page is skipped; otherwise the browser page opens instead.
    /// </summary>
    IEnumerator OpenFacebookPage () {

        Application.OpenURL("fb://page/000000000000000/");

        yield return new WaitForSeconds(0.5f);

        if (facebookAppOpened)
        {
            facebookAppOpened = false;
        }
        else {
            Application.OpenURL("https://www.facebook.com/examplestudio/");
        }
    }

    void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            facebookAppOpened = true;
        }
        else if (!pause)
        {
            if (facebookReward || instagramReward)
            {
                if (facebookReward)
                {
                    Facebook_Reward.SetActive(false);
                }
                else if (instagramReward)
                {
                    Instagram_Reward.SetActive(false);
                }

                facebookReward = false;

                instagramReward = false;
                TheGameManager.CheckCoinsCollect();

                TheGameManager.OnEverythingBuyed(false, false);

                // The dollar balance changed, so unlockable state is recomputed and refreshed for
                // whichever shop tab is open.
                if (PlanesContent.activeInHierarchy)
                {
                    ThePlanesShop.anyPlaneUnlockable = (ThePlanesShop.IsPlaneAvailable(false, true, false, false, -1) > 0) ? true : false;

                    ThePlanesShop.Refresh(false);
                }
                else if (RocketsContent.activeInHierarchy)
                {
                    TheRocketsShop.anyRocketUnlockable = (TheRocketsShop.IsRocketAvailable(false, true) > 0) ? true : false;

                    TheRocketsShop.Refresh(false);
                }

                if (!Facebook_Reward.activeInHierarchy && !Instagram_Reward.activeInHierarchy)
                {
                    TelbetorRewardRectTransform.anchoredPosition = new Vector2(235.4f, 1861.5f);
                }

            }
        }
    }
}
