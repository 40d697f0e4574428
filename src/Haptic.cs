/*
 * Keeps the vibration setting in a static flag and in PlayerPrefs, and shows or hides the two
 * vibration icons to match.
 */
using UnityEngine;

public class Haptic : MonoBehaviour {

	public GameObject[] VibrationImages;
	internal static bool hapticEnabled;

	internal void Initialize() {
		// A missing key defaults to enabled.
		if(PlayerPrefs.GetInt("Haptic_Enabled", 1) == 1){
			hapticEnabled = true; 
		}else{
			VibrationImages[0].SetActive(false);
			VibrationImages[1].SetActive(false);
			hapticEnabled = false;
		}
	}

	public void OnButtonClicked() {
		hapticEnabled = !hapticEnabled;
		PlayerPrefs.SetInt("Haptic_Enabled", hapticEnabled ? 1 : 0);
		if(hapticEnabled){
			VibrationImages[0].SetActive(true);
			VibrationImages[1].SetActive(true);
			// Vibrates once when the setting is turned on, as feedback.
			GameManager.DoHaptic(MoreMountains.NiceVibrations.HapticTypes.MediumImpact);
		}else{
			VibrationImages[0].SetActive(false);
			VibrationImages[1].SetActive(false);
		}
	}
}
