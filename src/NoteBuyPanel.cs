/*
 * Shows the panel for getting notes. Slot 0 plays a coins rewarded ad, and every other slot passes
 * its index to InappManager as the item to buy.
 */
using UnityEngine;
using DG.Tweening;

public class NoteBuyPanel : MonoBehaviour {
    public Transform mainPannel;
    public Notes noteUi;
    public GameObject freeItem;
    void OnEnable()
    {
        mainPannel.DOMoveY(-6.0f, 0.0f);
        mainPannel.DOMoveY(0.0f, 0.2f);

        // Shows the current note count again on each open, since it may have changed while the
        // panel was hidden.
        noteUi.notesText.text = GameProgress.Instance.notes.ToString();

        freeItem.SetActive(UnityAdsServices.instance.CheckCoinsRewardedAdAvailable());
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnItemClick(int index)
    {
        SoundManager.instance.PlayButtonSound();
        if(index == 0)
        {
            UnityAdsServices.instance.ShowCoinsRewardedAd();
        }
        else
        {
            // The index is passed to the purchase call as is.
            InappManager.instance.PurchaseItem(index);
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
