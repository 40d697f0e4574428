/*
 * Drives a five-star rating popup. OnStarTouched fills the stars up to the touched one, stores the
 * count and relabels both buttons "Confirm". OnButtonClicked then starts a new level, first
 * opening the store listing URL when the stored rating is 4 or more.
 */
using UnityEngine;

public class RatePopup : MonoBehaviour
{
	public GameManager TheGameManager;
	public UnityEngine.UI.Image[] Stars;
	public Sprite[] StarSprites;
	public UnityEngine.UI.Text[] ButtonTexts;
	/// <summary>
	/// Starts at 0, so confirming before any star is touched just starts the next level.
	/// </summary>
	private int stars;
	
	public void OnButtonClicked()
	{
		GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
		if(stars >= 4)
		{
			Application.OpenURL("market://details?id=com.telbetor.pilotmaster");
			TheGameManager.StartNewLevel();
		}
		else
		{
			TheGameManager.StartNewLevel();
		}
	}
	
	/// <summary>
	/// Example: "3" gives Stars 0–2 sprite 1 and Stars 3–4 sprite 0, and sets stars to 3. Any
	/// string other than "1"–"5" leaves sprites and count unchanged but still vibrates and relabels
	/// the buttons.
	/// </summary>
	public void OnStarTouched(string number)
	{
		switch(number)
		{
			case "1":
				this.Stars[0].sprite = this.StarSprites[1];
				this.Stars[1].sprite = this.StarSprites[0];
				this.Stars[2].sprite = this.StarSprites[0];
				this.Stars[3].sprite = this.StarSprites[0];
				this.Stars[4].sprite = this.StarSprites[0];
				this.stars = 1;
				break;
			case "2":
				this.Stars[0].sprite = this.StarSprites[1];
				this.Stars[1].sprite = this.StarSprites[1];
				this.Stars[2].sprite = this.StarSprites[0];
				this.Stars[3].sprite = this.StarSprites[0];
				this.Stars[4].sprite = this.StarSprites[0];
				this.stars = 2;
				break;
			case "3":
				this.Stars[0].sprite = this.StarSprites[1];
				this.Stars[1].sprite = this.StarSprites[1];
				this.Stars[2].sprite = this.StarSprites[1];
				this.Stars[3].sprite = this.StarSprites[0];
				this.Stars[4].sprite = this.StarSprites[0];
				this.stars = 3;
				break;
			case "4":
				this.Stars[0].sprite = this.StarSprites[1];
				this.Stars[1].sprite = this.StarSprites[1];
				this.Stars[2].sprite = this.StarSprites[1];
				this.Stars[3].sprite = this.StarSprites[1];
				this.Stars[4].sprite = this.StarSprites[0];
				this.stars = 4;
				break;
			case "5":
				this.Stars[0].sprite = this.StarSprites[1];
				this.Stars[1].sprite = this.StarSprites[1];
				this.Stars[2].sprite = this.StarSprites[1];
				this.Stars[3].sprite = this.StarSprites[1];
				this.Stars[4].sprite = this.StarSprites[1];
				this.stars = 5;
				break;
		}
		GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
		ButtonTexts[0].text = "Confirm";
		ButtonTexts[1].text = ButtonTexts[0].text;
	}
}
