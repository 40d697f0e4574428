/*
 * Keeps a UI label (name text, level text, a randomly chosen flag and an optional crown) pinned at
 * a fixed screen offset from an airplane. The label is shown only while that airplane's renderer
 * is visible and the plane is more than 15 units ahead of the player along the player's right
 * axis. Showing and hiding are decided on a 0.2 s timer, and a hidden label waits for
 * GameManager.GameRunning before it can reappear.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameFollow : MonoBehaviour
{
	private const float VISIBLE_CHECK_INTERVALL = 0.2f;

	public Sprite[] WorldFlags = new Sprite[18];
	public Camera MainCamera;

	public Transform ConnectedAirplane;
	private Airplane connectedAirplane;
	public Transform PlayerTransform;

	/// <summary>
	/// Static, so every label shares the one offset; Start sets it to 55 pixels left and 40 up from
	/// the plane's screen point.
	/// </summary>
	private static Vector2 Offset;

	private RectTransform mTransform;
	private Text mText, mLevelText;
	private Image mWorldFlag;

	public bool HasCrownImage;
	private Image mCrownImage;

	private bool isEnabled;
	private float checkTimer;

	void Start()
	{
		mTransform = GetComponent<RectTransform>();
		mText = mTransform.GetChild(0).GetComponent<Text>();
		mLevelText = mTransform.GetChild(0).GetChild(0).GetComponent<Text>();
		mWorldFlag = GetComponent<Image>();
		mWorldFlag.sprite = WorldFlags[Random.Range(0, WorldFlags.Length)];

		connectedAirplane = ConnectedAirplane.GetComponent<Airplane>();

		Offset = new Vector2(-55, 40);
		if (HasCrownImage)
		{
			mCrownImage = mTransform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
		}
	}

	void Update()
	{
		checkTimer += Time.deltaTime;

		if (isEnabled)
		{
			Vector2 pos = MainCamera.WorldToScreenPoint(ConnectedAirplane.position);

			pos += Offset;

			mTransform.position = pos;

			// Visibility and the ahead-of-player rule are polled every 0.2 s instead of every
			// frame, so a label can lag a hidden plane by up to that long.
			if (checkTimer > VISIBLE_CHECK_INTERVALL)
			{
				// Example: a plane 20 units ahead along PlayerTransform.right gives 20 and stays
				// shown; at exactly 15, or behind the player, it hides.
				if (!connectedAirplane.VisiblePartRenderer.isVisible
				    || Vector3.Dot(ConnectedAirplane.position - PlayerTransform.position, PlayerTransform.right) <= 15)
				{
					mText.enabled = false;
					mLevelText.enabled = false;
					mWorldFlag.enabled = false;
					if (HasCrownImage)
					{
						mCrownImage.enabled = false;
					}
					isEnabled = false;
					checkTimer = 0;
				}
				checkTimer = 0;
			}
		}
		else
		{
			if (checkTimer > VISIBLE_CHECK_INTERVALL && GameManager.GameRunning)
			{
				if (connectedAirplane.VisiblePartRenderer.isVisible
				    && Vector3.Dot(ConnectedAirplane.position - PlayerTransform.position, PlayerTransform.right) > 15)
				{
					mText.enabled = true;
					mLevelText.enabled = true;
					mWorldFlag.enabled = true;
					if (HasCrownImage)
					{
						mCrownImage.enabled = true;
					}
					isEnabled = true;
				}
				checkTimer = 0;
			}
		}
	}
}
