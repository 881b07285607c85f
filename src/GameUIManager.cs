/*
 * Gives game code one instance of the in-game HUD, set in Awake; perfect scores go to
 * PerfectScore, and earned stars are recorded and lit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameUIManager : MonoBehaviour
{
    public static GameUIManager instance;

    public Transform startText;
    public PerfectScore perfectScore;
    public Text scoreText;
    public Image[] stars;

    void Awake()
    {
        instance = this;
    }

    public void ShowPerfectScore(int score)
    {
        perfectScore.SetScore(score);
    }

    /// <summary>
    /// star runs from 1 to 3 and lights stars[star - 1]; the coroutine ends without waiting.
    /// </summary>
    public IEnumerator ShowStar(int star)
    {
        GameProgress.Instance.currentStar = star;
        stars[star - 1].color = Color.white;
        yield break;
    }
}
