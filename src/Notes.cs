/*
 * Shows the note count and animates changes to it. A spend plays a sound, refreshes the text and
 * drops a fading copy of the note icon while the main icon pulses. A gain plays a different sound,
 * refreshes the text and pulses.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Notes : MonoBehaviour {
	public Text notesText;
	public Transform mainNote;
	public Transform lostNote;

	// Use this for initialization
	void Start () {
		notesText.text = GameProgress.Instance.notes.ToString ();
	}

	public void PlayLostNoteEffect () {
		SoundManager.instance.playSound ("unlock");
		notesText.text = GameProgress.Instance.notes.ToString ();
		lostNote.gameObject.SetActive (true);
		// Restores full opacity at once, since the previous play faded the copy to 0.
		lostNote.GetComponent<Image> ().DOFade (1, 0f);

		lostNote.DOMoveY (lostNote.position.y - 0.7f, 0.5f).OnComplete (() => {
			lostNote.gameObject.SetActive (false);
			// Moves the copy back up by the 0.7 it dropped, so the next play starts from the
			// original spot.
			Vector3 pos = lostNote.position;
			pos.y = pos.y + 0.7f;
			lostNote.position = pos;
		});
		lostNote.GetComponent<Image> ().DOFade (0, 0.8f);
		mainNote.DOPunchScale (Vector3.one * 0.4f, 0.5f, 1);
	}

	public void PlayIncreaseNoteEffect () {
		SoundManager.instance.playSound ("coin_receive");
		notesText.text = GameProgress.Instance.notes.ToString ();
		mainNote.DOPunchScale (Vector3.one * 0.4f, 0.5f, 1);

	}

}
