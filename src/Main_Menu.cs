/*
 * Passes the main menu's coin timer event on to the coin-collect check.
 */
using UnityEngine;
using UnityEngine.UI;

public class Main_Menu : MonoBehaviour {

    public GameManager TheGameManager;

    public void OnCoinsTimeReached()
    {
        TheGameManager.CheckCoinsCollect();
    }
     
}
