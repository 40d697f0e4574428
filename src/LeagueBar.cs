using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;
using Telbetor;

/// <summary>
/// Shows the league class, its sub-class circles and the progress bar, and animates league points
/// earned after a match into the bar.
/// </summary>
public class LeagueBar : MonoBehaviour {

    public Color[] LPColors;
    public GameManager TheGameManager;
    public Color[] ClassTextColors;
    public Text CurrentClassText;
    public Text CurrentLPText;
    public GameObject CirclesParent;
    public Text CircleLeftText;
    public Text CircleRightText;
    public Text[] LPTexts;
    Animator mAnimator;

	WaitForSeconds wfs = new WaitForSeconds (0.02f);
  
	public Animator ClassUpAnimator; 
	public Animator LPAnimator;
	public Text IngameClassText;
	AudioSource mAudioSource;

	int currentLPScore;
	internal int finalLPScore;
	int currentBarValue, currentBarMaxValue;
	internal string currentClassName;
	int currentClassNumber;
	internal int classIndexNumber;
	internal int currentLpRevenue;
	int currentRemainedPoints;
	bool day7Reward;

	void Awake () {
        mAnimator = GetComponent<Animator>();

        mAudioSource = GetComponent<AudioSource>();

        UpdateCurrentStats(true, 0, false);

	}

	void OnEnable () {
		LPTexts [0].gameObject.SetActive (false);
	}

    /// <summary>
    /// Reads the saved score and works out the class, bar value and bar maximum. With finalUpdate
    /// false, the class is computed from showLPScore instead of the saved score, so the bar can
    /// follow the animation across class boundaries. Only a final update writes the score and
    /// clears the saved rank.
    /// </summary>
    internal void UpdateCurrentStats (bool finalUpdate, int showLPScore, bool day7, int missionsLps = 0) {
        // -1 marks a player who has never scored, which shows as the WOOD league.
        currentLPScore = PlayerPrefs.GetInt("Current_LP_Score", -1);

        // finalLPScore starts from the saved score even when showLPScore is being displayed, so
        // the amount saved is always the stored total plus what was earned.
        finalLPScore = currentLPScore;

        if (!finalUpdate)
        {
            currentLPScore = showLPScore;
        }

        int rank = PlayerPrefs.GetInt("Last_Player_Rank", 0);

        if (finalUpdate)
        {
            currentLpRevenue = 0;
        }

        // Rank 0 means no finished match is pending, so no rank points are added. Ranks above 6
        // are counted but earn nothing.
        if (rank > 0)
        {
            switch (rank)
            {
                case 1:
                    currentLpRevenue = 30;
                    break;
                case 2:
                    currentLpRevenue = 25;
                    break;
                case 3:
                    currentLpRevenue = 20;
                    break;
                case 4:
                    currentLpRevenue = 15;
                    break;
                case 5:
                    currentLpRevenue = 10;
                    break;
                case 6:
                    currentLpRevenue = 5;
                    break;
                default:
                    currentLpRevenue = 0;
                    break;
            }

            // A first-time player at -1 gets one extra point so the total starts from 0. For
            // example, rank 1 from -1 gives -1 + 30 + 1 = 30.
            finalLPScore += currentLpRevenue + ((currentLPScore == -1) ? 1 : 0);

            if (finalLPScore < 0)
            {
                finalLPScore = 0;
            }
        }

        if (missionsLps > 0)
        {
            finalLPScore += missionsLps;

            currentLpRevenue += missionsLps;
        }

        // Points queued elsewhere for after the game are added once and then cleared in storage
        // right away.
        int lpRevenueAfterGame = PlayerPrefs.GetInt("LP_REVENUE_AFTER_GAME", 0);

        if (lpRevenueAfterGame > 0)
        {
            // This is the same lift from -1 to 0 as for rank points, applied once: not again when
            // a rank was counted.
            if (currentLPScore == -1 && rank <= 0)
            {
                finalLPScore += 1;
            }

            PlayerPrefs.SetInt("LP_REVENUE_AFTER_GAME", 0);

            finalLPScore += lpRevenueAfterGame;

            currentLpRevenue += lpRevenueAfterGame;
        }

        // The class thresholds are 300, 900, 2001, 3300 and 5001. Each class except GRANDMASTER is
        // split into three equal sub-classes, numbered 3 (lowest) to 1.
        if (currentLPScore == -1)
        {
            currentClassName = "WOOD";
        }
        else if (currentLPScore < 300)           // If we have less than 300 points then we are in Bronze class
        {
            currentClassName = "BRONZE";
        }
        else if (currentLPScore < 900)      // If we have more than or equal to 300 points but we don't have 900 points then we are in Silver class
        {
            currentClassName = "SILVER";
        }
        else if (currentLPScore < 2001)       // If we have more than or equal to 900 points but we don't have 2001 points then we are in Gold class
        {
            currentClassName = "GOLD";
        }
        else if (currentLPScore < 3300)  // If we have more than or equal to 2001 points but we don't have 3300 points then we are in Diamond class
        {
            currentClassName = "DIAMOND";
        }
        else if (currentLPScore < 5001) // If we have more than or equal to 3300 points but we don't have 5001 points then we are in Master class
        {
            currentClassName = "MASTER";
        }
        else                          // Else means we have more than or equal to 5001 points So we are in GrandMaster class
        {
            currentClassName = "GRANDMASTER";
        }

        if (currentClassName != "WOOD" && currentClassName != "GRANDMASTER")
        {
            CirclesParent.SetActive(true);

            switch (currentClassName)
            {
                case "BRONZE":
                    // Bronze is 0-299 in steps of 100, so 150 gives sub-class 2 with a bar of
                    // 50/99.
                    currentClassNumber = (currentLPScore < 100) ? 3 : (currentLPScore < 200) ? 2 : 1;       // Get the current class number
                    currentBarValue = (currentLPScore < 100) ? currentLPScore : (currentLPScore < 200) ? currentLPScore - 100 : currentLPScore - 200;            // Get the current bar value
                    currentBarMaxValue = 99;
                    CurrentClassText.color = ClassTextColors[1];     // Change the text color to defnied color
                    IngameClassText.text = "BRONZE LEAGUE";
                    IngameClassText.color = ClassTextColors[1];
                    classIndexNumber = 1;
                    break;
                case "SILVER":
                    currentClassNumber = (currentLPScore < 500) ? 3 : (currentLPScore < 700) ? 2 : 1;       // Get the current class number
                    currentBarValue = (currentLPScore < 500) ? currentLPScore - 300 : (currentLPScore < 700) ? currentLPScore - 500 : currentLPScore - 700;            // Get the current bar value
                    currentBarMaxValue = 199;
                    CurrentClassText.color = ClassTextColors[2];     // Change the text color to defnied color
                    IngameClassText.text = "SILVER LEAGUE";
                    IngameClassText.color = ClassTextColors[2];
                    classIndexNumber = 2;
                    break;
                case "GOLD":
                    currentClassNumber = (currentLPScore < 1267) ? 3 : (currentLPScore < 1634) ? 2 : 1;       // Get the current class number
                    currentBarValue = (currentLPScore < 1267) ? currentLPScore - 900 : (currentLPScore < 1634) ? currentLPScore - 1267 : currentLPScore - 1634;            // Get the current bar value
                    // 900 + 367 = 1267 and 1267 + 367 = 1634, so each Gold step holds 367 points,
                    // shown as 0..366.
                    currentBarMaxValue = 366;
                    CurrentClassText.color = ClassTextColors[3];     // Change the text color to defnied color
                    IngameClassText.text = "GOLD LEAGUE";
                    IngameClassText.color = ClassTextColors[3];
                    classIndexNumber = 3;
                    break;
                case "DIAMOND":
                    currentClassNumber = (currentLPScore < 2434) ? 3 : (currentLPScore < 2867) ? 2 : 1;       // Get the current class number
                    currentBarValue = (currentLPScore < 2434) ? currentLPScore - 2001 : (currentLPScore < 2867) ? currentLPScore - 2434 : currentLPScore - 2867;            // Get the current bar value
                    currentBarMaxValue = 432;
                    CurrentClassText.color = ClassTextColors[4];     // Change the text color to defnied color
                    IngameClassText.text = "DIAMOND LEAGUE";
                    IngameClassText.color = ClassTextColors[4];
                    classIndexNumber = 4;
                    break;
                case "MASTER":
                    currentClassNumber = (currentLPScore < 3867) ? 3 : (currentLPScore < 4434) ? 2 : 1;       // Get the current class number
                    currentBarValue = (currentLPScore < 3867) ? currentLPScore - 3300 : (currentLPScore < 4434) ? currentLPScore - 3867 : currentLPScore - 4434;            // Get the current bar value
                    currentBarMaxValue = 566;
                    CurrentClassText.color = ClassTextColors[5];     // Change the text color to defnied color
                    IngameClassText.text = "MASTER LEAGUE";
                    IngameClassText.color = ClassTextColors[5];
                    classIndexNumber = 5;
                    break;
            }


            CircleLeftText.text = (currentClassNumber == 3) ? "3rd" : (currentClassNumber == 2) ? "2nd" : "1st";
            CircleRightText.text = (currentClassNumber == 3) ? "2nd" : (currentClassNumber == 2) ? "1st" : "Up";
            CurrentClassText.text = currentClassName + " " + currentClassNumber + ((currentClassNumber == 3) ? "rd" : (currentClassNumber == 2) ? "nd" : "st") + " Class";

            // The bar is only redrawn while the main menu is visible, because the animation drives
            // it otherwise.
            if(finalUpdate && TheGameManager.Main_Menu_Animator.gameObject.activeInHierarchy)
            {
                SimpleHealthBar.UpdateBar("ClassBar", currentBarValue, currentBarMaxValue);
            }
        }
        else {
            if (currentClassName == "WOOD")
            {
                CurrentClassText.color = ClassTextColors[0];
                IngameClassText.text = "WOOD LEAGUE";
                IngameClassText.color = ClassTextColors[0];
                classIndexNumber = 0;

                // A first match that earns under 10 points with no queued revenue keeps the player
                // in WOOD at -1, with nothing to show.
                if(currentLpRevenue < 10 && lpRevenueAfterGame == 0)
                {
                    // If single player and first match we get minus score so here we set it to 0
                    currentLpRevenue = 0;
                    finalLPScore = -1;
                }
            }
            else
            {
                // The Grandmaster bar counts from 5000 against a maximum of 100000. The bar is not
                // drawn for this class, and the text shows the raw score.
                currentBarValue = currentLPScore - 5000;
                currentBarMaxValue = 100000;
                CurrentClassText.color = ClassTextColors[6];     // Change the text color to defnied color
                IngameClassText.text = "GRANDMASTER LEAGUE";
                IngameClassText.color = ClassTextColors[6];
                classIndexNumber = 6;

                CirclesParent.SetActive(false);     // There is no circle bg so we need to turnoff the circles Parent
            }
            CurrentClassText.text = currentClassName + " Class";
        }

        if (finalUpdate)
        {
            PlayerPrefs.SetInt("Current_LP_Score", finalLPScore);

            // The rank is cleared so the same match result is never added again on a later call.
            PlayerPrefs.SetInt("Last_Player_Rank", 0);      // After adding new score we remove player rank so next time we know if we quite in the menu and had biger rank

            CurrentLPText.text = (currentLPScore >= 5001) ? currentLPScore.ToString() : (currentLPScore == -1) ? "0" : currentBarValue + "/" + currentBarMaxValue;
        }



        // This is the number of points needed to move to the next sub-class. For example, a bar at
        // 0 with a maximum of 99 needs 100.
        currentRemainedPoints = currentBarMaxValue - currentBarValue + 1;       // Plus 1 because for example BarMax value is 99-0 = 99 And we need 100 so its (Value 99 - 0 ) + 1 = 100 its actually points to have 
    }

	internal void BreakAnimation() {

		StopAllCoroutines ();
	}

	internal void OnDay7Reward () {
        day7Reward = true;
	}

	/// <summary>
	/// Adds the day-7 bonus of 500 and starts the animation. If the bar is hidden, it applies the
	/// final stats straight away and goes on to level progress.
	/// </summary>
	internal void UpdateBar () {

		if (gameObject.activeInHierarchy) {

            if (day7Reward)
            {
                currentLpRevenue += 500;

                finalLPScore += 500;

                PlayerPrefs.SetInt("Current_LP_Score", finalLPScore);

                day7Reward = false;
            }

			StartCoroutine (ShowClassProgress ());
		} else {

			// Update the finalLPScore
			UpdateCurrentStats (true, 0, false);

			TheGameManager.StartLevelProgress ();
		}
   }

	/// <summary>
	/// Counts currentLpRevenue down one point per 0.02 s tick. Each time the bar overflows, it
	/// recalculates the class from the shown score and keeps going into the next sub-class.
	/// </summary>
	IEnumerator ShowClassProgress () {

		yield return new WaitForSeconds (0.65f);

		int showLpScore = currentLPScore;

		bool lvlUp = false;

        // Show new earned LPS
        if (currentLpRevenue > 0)
        {
            LPTexts[0].text = "+" + currentLpRevenue;
            LPTexts[1].text = LPTexts[0].text;
        }

		if (currentLpRevenue > 0) {           // Some Score was earned

            LPTexts[0].gameObject.SetActive(true);
            LPAnimator.SetTrigger("Show");

			while (currentLpRevenue > 0) {          // Keep Loop till score is not earned 

                if (currentLpRevenue >= currentRemainedPoints)
                {

                    lvlUp = true;

					// The loop ends once the bar value passes its maximum, meaning the sub-class
					// went up.
					while (true) {          // if the current lp value is bigger than class progress bar maximum amount then class will be upped!

						currentLpRevenue -= 1;

						currentBarValue += 1;

						showLpScore++;

                        if (currentClassName != "GRANDMASTER")
                        {
                            SimpleHealthBar.UpdateBar("ClassBar", currentBarValue, currentBarMaxValue);
                        }

						CurrentLPText.text = (showLpScore >= 5001) ? showLpScore.ToString() : (showLpScore == -1) ? "0" : currentBarValue + "/" + currentBarMaxValue;

						if (currentBarValue > currentBarMaxValue) {            // We get overflow so class is upped!

                            // When the main menu is hidden, the haptic and sound for the class-up
                            // are skipped.
                            if(TheGameManager.mainMenuHidden) {
                                break;
                            }

                            GameManager.DoHaptic(HapticTypes.HeavyImpact);

							mAudioSource.Play ();

						    break;
						}

						yield return wfs;
					}

					ClassUpAnimator.SetTrigger ("Show");

					// Update the UI        // If we are going to switch classes some times we need to update
					UpdateCurrentStats (false, showLpScore, false);

					yield return new WaitForSeconds (0.5f);

				} else {

					// After a class-up the bar is drawn from 0 before the remaining points are
					// counted in.
					if (lvlUp) {
                        
                        currentBarValue = 0;

						SimpleHealthBar.UpdateBar ("ClassBar", currentBarValue, currentBarMaxValue);
					}

					while (true) {

						currentLpRevenue--;

						currentBarValue++;

						showLpScore++;

                        if (currentClassName != "GRANDMASTER")
                        {
                            SimpleHealthBar.UpdateBar("ClassBar", currentBarValue, currentBarMaxValue);
                        }

						CurrentLPText.text = (showLpScore >= 5001) ? showLpScore.ToString () : (showLpScore == -1) ? "0" : currentBarValue + "/" + currentBarMaxValue;

						if (currentLpRevenue <= 0) {
							break;
						}

						yield return wfs;
					}
				}
			}


			mAnimator.SetTrigger ("Wobble");
		}

		// Update the final result of currentLPScore
		UpdateCurrentStats (true, 0, false);

		TheGameManager.StartLevelProgress ();
	}
}
