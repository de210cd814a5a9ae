/*
 * Scrolls the child "m" left in a looping 960-unit strip, scaled by the screen's aspect ratio.
 * initialize sets m, so it must run before Update; it then shows the object, waits two seconds,
 * fades out over three and deactivates.
 */
using System;
using UnityEngine;

public class mist : MonoBehaviour
{
	RectTransform m;

	float x = 0;

	public float xdiff;

	
	CanvasGroup canvasGroup;

	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		m.anchoredPosition = new Vector2 (x,0);
		x -= xdiff * Time.deltaTime;

		// Wraps back by 960 to loop the scroll, e.g. -965 becomes -5.
		if (x <= -960) {
			x += 960;
		}
	}

	public void initialize() {
		canvasGroup = this.gameObject.GetComponent<CanvasGroup> ();
		canvasGroup.alpha = 1;
		x = UnityEngine.Random.Range (0f, -800f);
		float scale = 1f;

		if (GM.ScreenWidth > GM.ScreenHeight) {
			scale = GM.ScreenWidth / GM.ScreenHeight;
		} else {
			scale = GM.ScreenHeight / GM.ScreenWidth;
		}
		transform.localScale = new Vector2 (scale, scale);
		m = transform.Find ("m").GetComponent<RectTransform>();
		gameObject.SetActive (true);
		// Tweening from 1 to 1 only holds full opacity for two seconds before end runs.
		LeanTween.value (gameObject, 1.0f, 1.0f, 2.0f).setOnUpdate ((val) => {
			canvasGroup.alpha = val;
		}).setOnComplete (end);
	}

	public void end() {
		LeanTween.value (gameObject, 1.0f, 0.0f, 3.0f).setOnUpdate ((val) => {
			canvasGroup.alpha = val;
		}).setOnComplete (hide);
	}

	public void hide() {
		gameObject.SetActive (false);
	}
}
