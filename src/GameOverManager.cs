/*
 * Drives the game-over panel: its buttons send ids to OnButtonClick, which goes home after turning
 * the run's score into notes, pays for a revive, or opens one of the two shops. ShowPanel picks
 * the shop, and ReceiveLives refreshes the lives counter and the free lives offer. Each click
 * plays the button sound first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverManager : MonoBehaviour
{
    public static GameOverManager instance;

    public Lives livesUI;
    public Notes notesUI;
    public LiveBuyPanel liveBuyPanel;
    public NoteBuyPanel noteBuyPanel;
    public Text scoreText;
    public Text bestScoreText;

    void Awake()
    {
        instance = this;
    }

    public void ShowPanel(int panelType)
    {
        // 0 opens the lives shop; any other value opens the notes shop.
        if (panelType == 0)
            liveBuyPanel.gameObject.SetActive(true);
        else
            noteBuyPanel.gameObject.SetActive(true);
    }

    public void ReceiveLives()
    {
        livesUI.PlayIncreaseLiveEffect();
        liveBuyPanel.freeItem.SetActive(UnityAdsServices.instance.CheckLivesRewardedAdAvailable());
    }

    public void OnButtonClick(int id)
    {
        SoundManager.instance.PlayButtonSound();
        switch (id)
        {
            case 0:
                // Home ends the run: its score earns whole notes.
                GameProgress.Instance.notes += (int)(GameProgress.Instance.currentScore / Constant.COINT_TO_SCORE);
                GameProgress.Instance.SaveGameProgress();
                SceneManager.LoadScene("SongList");
                break;
            case 1:
                // Without enough notes for a revive, the notes shop opens instead and this panel
                // stays up.
                if (GameProgress.Instance.notes >= Constant.REVIVE_COST)
                {
                    GameProgress.Instance.notes -= Constant.REVIVE_COST;
                    notesUI.PlayLostNoteEffect();
                    GameProgress.Instance.SaveGameProgress();
                    gameObject.SetActive(false);
                    GameManager.Instance.Revive();
                }
                else
                {
                    ShowPanel(1);
                }
                break;
            case 2:
                ShowPanel(0);
                break;
            case 3:
                ShowPanel(1);
                break;
        }
    }
}
