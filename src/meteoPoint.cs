using UnityEngine;

/// <summary>
/// While on, drops a meteor (effects/meteo, an itemBomMeteo) on its cell every intervalA to
/// intervalB tenths of a second. setOnOff switches it.
/// </summary>
public class meteoPoint : MonoBehaviour
{
	gameController GC;
	public int xy;
	int intervalA;
	int intervalB;
	int damage;
	bool on;
	float timer;
	float interval;

	public void initialize(int xy, int intervalA, int intervalB, int damage, bool on)
	{
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		this.xy = xy;
		this.intervalA = intervalA;
		this.intervalB = intervalB;
		this.damage = damage;
		this.on = on;
		timer = 0;
		interval = Random.Range(intervalA, intervalB) / 10f;
	}

	public void setOnOff(bool on)
	{
		this.on = on;
		timer = 0;
	}

	void Update()
	{
		if (on && !GC.pause)
		{
			timer += Time.deltaTime;
			if (timer > interval)
			{
				timer = 0;
				interval = Random.Range(intervalA, intervalB) / 10f;
				GameObject meteo = (GameObject)Instantiate(Resources.Load("effects/meteo"), transform.position, Quaternion.identity);
				meteo.GetComponent<itemBomMeteo>().initializeMeteo(damage);
			}
		}
	}
}
