/*
 * Shows the chosen flag sprite and steps through the flag list with left and right buttons. The
 * choice is only stored when Save is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagChoice : MonoBehaviour {
	
	public Sprite[] Flags;
	private Image flagImage;
	private int currentFlagChoiceIndex;
	private AudioSource mAudioSource;

	private void Start(){
		flagImage = this.GetComponent<Image>();
		mAudioSource = this.GetComponent<AudioSource>();
		currentFlagChoiceIndex = PlayerPrefs.GetInt("Flag_Choice", 0);
		SetFlag();
	}

	private void SetFlag() {
		// SetNativeSize resizes the image to the new sprite's size.
		flagImage.sprite = Flags[currentFlagChoiceIndex];
		flagImage.SetNativeSize();
	}

	public void OnButtonClick(string direction){
		// Stepping wraps around, e.g. with three flags LEFT from 0 goes to 2. Strings other than
		// "LEFT" and "RIGHT" are ignored.
		if(direction == "LEFT"){
			currentFlagChoiceIndex --;
			if(currentFlagChoiceIndex < 0){
				currentFlagChoiceIndex = Flags.Length - 1;
			}
			SetFlag();
			mAudioSource.Play();
			GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
		}else if(direction == "RIGHT"){
			currentFlagChoiceIndex ++;
			if(currentFlagChoiceIndex > Flags.Length - 1){
				currentFlagChoiceIndex = 0;
			}
			SetFlag();
			mAudioSource.Play();
			GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
		}
	}

	internal void Save() {
		PlayerPrefs.SetInt("Flag_Choice", currentFlagChoiceIndex);
	}
}
