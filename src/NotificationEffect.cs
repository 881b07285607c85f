using DG.Tweening;
using UnityEngine;

public class NotificationEffect : MonoBehaviour {

    public Vector3 punch;
    public int vibrato = 0;
    public float time = 0;
	// Use this for initialization
	void Start () {
        // The one-second interval is prepended inside the sequence, so with infinite loops the
        // pause repeats before every punch.
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOPunchPosition(punch, time, vibrato));
        seq.PrependInterval(1.0f);
        seq.SetLoops(-1);
	}
}
