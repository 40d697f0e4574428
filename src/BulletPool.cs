using UnityEngine;

public class BulletPool : MonoBehaviour
{
	private Bullet[] bullets;
	private int lastBulletIndex;
	private void Start()
	{
		bullets = new Bullet[transform.childCount];
		for(int i = 0; i < bullets.Length; i++)
		{
			bullets[i] = transform.GetChild(i).GetComponent<Bullet>();
		}
    }

	/// <summary>
	/// Returns the first inactive bullet. When all are in use, it reuses the next one after
	/// lastBulletIndex in turn, which can cut off a shot still in flight.
	/// </summary>
	internal Bullet GetNext()
	{
        foreach (Bullet b in bullets)
		{
			if(!b.gameObject.activeInHierarchy)
			{
                b.gameObject.SetActive(true);
                // The index advances on every hit and wraps around to 0.
                lastBulletIndex++;
				if(lastBulletIndex > bullets.Length - 1)
				{
					lastBulletIndex = 0;
				}
				return b;
			}
		}

		lastBulletIndex = (lastBulletIndex + 1) % bullets.Length;
		bullets[lastBulletIndex].gameObject.SetActive(true);

        return bullets[lastBulletIndex];
	}

	internal void OnGameOver()
	{
		gameObject.SetActive(false);
	}
}
