/*
 * Shows the panel for getting lives. On each enable it hides or shows the free item by whether a
 * lives rewarded ad is ready, then slides the panel in. Slot 0 plays that ad, and every other slot
 * trades notes for lives through the cost table.
 */
using UnityEngine;
using DG.Tweening;

public class LiveBuyPanel : MonoBehaviour {
    public Transform mainPannel;
    public GameObject freeItem;

    void OnEnable()
    {
        freeItem.SetActive(UnityAdsServices.instance.CheckLivesRewardedAdAvailable());

        // The zero-length tween snaps the panel down to y -6 so the next tween can slide it up to
        // 0 over 0.2 seconds.
        mainPannel.DOMoveY(-6.0f, 0.0f);
        mainPannel.DOMoveY(0.0f, 0.2f);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnItemClick(int index)
    {
        if (index == 0)
        {
            SoundManager.instance.PlayButtonSound();
            UnityAdsServices.instance.ShowLivesRewardedAd();
        }
        else
        {
            // In each table entry x is the note cost and y is the lives given. For example, an
            // entry of (50, 2) with 60 notes leaves 10 notes and adds 2 lives.
            if (GameProgress.Instance.notes >= Constant.LIVES_COST_REWARD[index].x)
            {
                GameProgress.Instance.notes -= (int)Constant.LIVES_COST_REWARD[index].x;
                GameProgress.Instance.lives += (int)Constant.LIVES_COST_REWARD[index].y;
                GameProgress.Instance.SaveGameProgress();

                // SongsManager is tried first. If neither manager exists, progress is still saved
                // but nothing on screen is updated.
                if (SongsManager.instance != null)
                {
                    SongsManager.instance.ReceiveLives();
                    SongsManager.instance.notesUI.PlayLostNoteEffect();
                }
                else if (GameOverManager.instance != null)
                {
                    GameOverManager.instance.ReceiveLives();
                    GameOverManager.instance.notesUI.PlayLostNoteEffect();
                }
            }
            else
            {
                // When notes are short, the active manager opens its panel 1.
                SoundManager.instance.PlayButtonSound();

                if (SongsManager.instance != null)
                    SongsManager.instance.ShowPanel(1);
                else if (GameOverManager.instance != null)
                    GameOverManager.instance.ShowPanel(1);
            }
        }
    }

    public void OnButtonClick(int id)
    {
        SoundManager.instance.PlayButtonSound();
        switch (id)
        {

            case 0:
                Close();
                break;
        }
    }
}
