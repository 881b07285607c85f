/*
 * Shows the life count and regenerates lives over time. Each frame, while lives are below the
 * maximum, it compares seconds since the Unix epoch with the stored time of the last gain. It adds
 * one life per full interval elapsed, carries the leftover seconds forward, saves progress and
 * pulses the icon. Otherwise it shows a countdown to the next life, or "Full" once lives are at
 * the cap.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Scripts;
using System;

public class Lives : MonoBehaviour {
	public Text livesText;
	public Transform mainLive;
	public Transform lostLive;
	public Text timeRestore;
	// Use this for initialization
	void Start () {
		livesText.text = GameProgress.Instance.lives.ToString ();
	}

	public void PlayLostLiveEffect () {
		SoundManager.instance.playSound ("lose_live");
		livesText.text = GameProgress.Instance.lives.ToString ();
		lostLive.gameObject.SetActive (true);
		lostLive.DOMoveY (lostLive.position.y - 0.7f, 0.5f).OnComplete (() => {
			lostLive.gameObject.SetActive (false);
		});
		lostLive.GetComponent<Image> ().DOFade (0, 0.8f);
		mainLive.DOPunchScale (Vector3.one * 0.4f, 0.5f, 1);
	}

	public void PlayIncreaseLiveEffect () {
		livesText.text = GameProgress.Instance.lives.ToString ();
		mainLive.DOPunchScale (Vector3.one * 0.4f, 0.5f, 1);
	}

	// Update is called once per frame
	void Update () {
		if (GameProgress.Instance.lives < Constant.MAX_LIVE) {
			TimeSpan cur = System.DateTime.UtcNow - new System.DateTime (1970, 1, 1);
			double lastInc = cur.TotalSeconds - GameProgress.Instance.lastTimeIncLive;
			if (lastInc >= Constant.TIME_INCREASE_LIVE) {
				// The cast binds before %, so this is an integer remainder. For example, with a
				// 300-second interval and 750 seconds elapsed, the stamp moves to 150 seconds ago
				// and 2 lives are added, so partial progress toward the next life is kept.
				GameProgress.Instance.lastTimeIncLive = cur.TotalSeconds - (int)lastInc % Constant.TIME_INCREASE_LIVE;
				GameProgress.Instance.lives += (int)Math.Floor (lastInc / Constant.TIME_INCREASE_LIVE);
                // Clamps because several intervals may elapse at once and overshoot the cap.
                if (GameProgress.Instance.lives > Constant.MAX_LIVE) GameProgress.Instance.lives = Constant.MAX_LIVE;
                GameProgress.Instance.SaveGameProgress();
                PlayIncreaseLiveEffect ();
			} else {
				lastInc = Constant.TIME_INCREASE_LIVE - lastInc;
				// Formats the remaining seconds as minutes and padded seconds; 125 seconds shows
				// "2:05".
				timeRestore.text = ((int)lastInc/60) + ":" + ((int)lastInc % 60).ToString ("00");

			}
		} else {
			timeRestore.text = "Full";
		}

	}


}
