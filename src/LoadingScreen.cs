/*
 * Shows the first airplane on the very first match, a random one after that, and fills the loading
 * bar.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour {

    public GameObject[] Airplanes;
    // Use this for initialization
    void Start () {
		if(PlayerPrefs.GetInt("Match_Counter", 0) == 0)
        {
            Airplanes[0].SetActive(true);
        }
        else
        {
            Airplanes[Random.Range(0, Airplanes.Length)].SetActive(true);
        }

        SimpleHealthBar.UpdateBar("Loading_Bar", 2, 2);
	}
	
}
