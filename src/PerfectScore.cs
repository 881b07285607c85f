/*
 * Shows a "+score" popup that rises 0.5 units while fading out over timeMove seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PerfectScore : MonoBehaviour
{
    private Text text;
    private static readonly float timeMove = 0.5f;

    void Awake()
    {
        text = this.GetComponent<Text>();
    }

    public void SetScore(int score)
    {
        text.text = "+" + score;

        Vector3 pos = text.transform.position;
        pos.y += 0.5f;
        text.transform.DOMoveY(pos.y, timeMove);

        // Sets the alpha back to full at once, so that a popup used before can be seen again
        // before it fades.
        text.DOFade(1.0f, 0.0f);
        text.DOFade(0.0f, timeMove);
    }
}
