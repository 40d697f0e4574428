/*
 * Routes every child coin's destination, dollar animator and dollar text to either the main menu
 * or the shop. Init must run first, because it caches each child's CoinCollect.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsCollectParent : MonoBehaviour {
	
	public RectTransform MainMenuFinalPosition;
	public Animator MainMenuDollarsAnimator;
	public Text MainMenuDollarsText;
	public RectTransform ShopFinalPosition;
	public Animator ShopDollarsAnimator;
	public Text ShopDollarsText;
	/// <summary>
	/// Starts true, so a first SetScreen(true) changes nothing and the coins keep the references
	/// set on them in the inspector.
	/// </summary>
	private bool currentMainMenuSetted = true;

	private Transform mTransform;
	private CoinCollect[] coins;

	internal void Init() {
		mTransform = this.transform;
		coins = new CoinCollect[mTransform.childCount];
		for (int i = 0; i < coins.Length; i++){
			coins[i] = mTransform.GetChild(i).GetComponent<CoinCollect>();
		}
	}

	internal void SetScreen(bool mainMenu) {
		// Skips the loop when the requested screen is already set.
		if(currentMainMenuSetted == mainMenu)
			return;
		foreach (CoinCollect mCollect in coins){
			mCollect.FinalPositionTransform = mainMenu ? MainMenuFinalPosition : ShopFinalPosition;
			mCollect.DollarsAnimator = mainMenu ? MainMenuDollarsAnimator : ShopDollarsAnimator;
			mCollect.DollarsText = mainMenu ? MainMenuDollarsText : ShopDollarsText;
		}
		currentMainMenuSetted = mainMenu;
	}
}
