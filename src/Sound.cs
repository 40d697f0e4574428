/*
 * Toggles game sound with a button, keeping the choice in PlayerPrefs and applying it through the
 * global AudioListener volume, with the button sprite showing the state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sound : MonoBehaviour
{
    public Sprite[] SoundsSprites;

    private Image soundImage;
    private AudioSource mAudioSource;
    private bool currentEnabled;

    /// <summary>
    /// Must run before OnButtonClicked, which uses the components cached here. A missing setting
    /// counts as enabled.
    /// </summary>
    internal void Initialize()
    {
        soundImage = GetComponent<Image>();
        mAudioSource = GetComponent<AudioSource>();
        //is sound enabled ?
        if (PlayerPrefs.GetInt("Sound_Enabled", 1) == 1)
        {
            soundImage.sprite = SoundsSprites[1];
            currentEnabled = true;
        }
        else
        {
            soundImage.sprite = SoundsSprites[0];
            currentEnabled = false;
        }

        if (currentEnabled)
            AudioListener.volume = 1;
        else
            AudioListener.volume = 0;
    }

    /// <summary>
    /// Flips and saves the setting, playing this object's audio source when sound turns on as
    /// feedback.
    /// </summary>
    public void OnButtonClicked()
    {
        currentEnabled = !currentEnabled;
        soundImage.sprite = SoundsSprites[currentEnabled? 1 : 0];
        PlayerPrefs.SetInt("Sound_Enabled", currentEnabled ? 1 : 0);

        if (currentEnabled)
        {
            AudioListener.volume = 1;
            mAudioSource.Play();
        }
        else
            AudioListener.volume = 0;
    }
}
