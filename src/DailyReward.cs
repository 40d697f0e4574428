/*
 * Works out the daily login reward from the stored day, marks the claimed days and adds the reward
 * to the pending dollar and experience totals. The day animation only starts when
 * OnBubbleUpFinished is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DailyReward : MonoBehaviour {
	
	public LeagueBar TheLeagueBar;
	public Color ColorGreen;
	public Animator[] DaysAnimators;
	public Image[] DayBackgrounds, GreenFrames;
	public GameObject[] Dollars, Locks;

	[HideInInspector]
	private int rewardDay;

	private void Start(){
		Initialize();
	}

	private void Initialize() {
		rewardDay = PlayerPrefs.GetInt("Reward_Day", 1);
		// Days past 7 are capped at 7, which also keeps the array indexes below in range.
		if(rewardDay > 7){
			rewardDay = 7;
		}
		int totalReward = 250;
		// The reward is 250 plus 250 per day, e.g. day 3 gives 250 + 3 × 250 = 1000.
		for (int i = 0; i < rewardDay; i++){
			DayBackgrounds[i].color = ColorGreen;
			Dollars[i].SetActive(true);
			if(i != 0){
				// Unlocking day i hides lock i−1, so no lock is touched on day 1.
				Locks[i-1].SetActive(false);
			}
			totalReward += 250;
		}
		GreenFrames[rewardDay - 1].enabled = true;
		PlayerPrefs.SetInt("Dollars_Revenue", PlayerPrefs.GetInt("Dollars_Revenue", 0) + totalReward);
		PlayerPrefs.SetInt("Exp_Revenue", PlayerPrefs.GetInt("Exp_Revenue") + totalReward);
		if(rewardDay == 7){
			TheLeagueBar.OnDay7Reward();
		}
	}

	public void OnBubbleUpFinished(){
		if(gameObject.activeInHierarchy){
			StartCoroutine(ScaleAnimation(rewardDay));
		}
	}

	private IEnumerator ScaleAnimation(int rewardDay){
		WaitForSeconds delay = new WaitForSeconds(0.2f);
		for (int i = 0; i < rewardDay; i++){
			// Every earlier day gets "Scale" and the current day gets "DoubleScale", one trigger
			// every 0.2 s.
			DaysAnimators[i].SetTrigger(i < rewardDay - 1 ? "Scale" : "DoubleScale");
			yield return delay;
		}
	}
}
