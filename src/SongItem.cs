/*
 * Fills one entry of a song list from a Song and switches it between a locked look and a playable
 * one. SetSongData copies the name, actor and cost into the texts and treats a null songProgress
 * as locked. The play button reloads the song in the sound manager before changing scene, and the
 * unlock button passes this item to SongsManager.BuySong.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class SongItem : MonoBehaviour
{
    public Song songData;

    public Text id;
    public Text songName;
    public Text actor;
    public Image[] stars;

    public Button playBtn;
    public Button unlockBtn;

    public GameObject lockImg;
    public CanvasGroup canvasGroup;

    public Text priceText;

    private static readonly Color unlockStarColor = Color.white;
    private static readonly Color lockStarColor = new Color(0, 0, 0, 0.5f);

    void Start()
    {
        playBtn.onClick.AddListener(() =>
        {
            SoundManager.instance.ReloadSong(this.songData);
            SongsManager.instance.ChangeToPlayScene();
        });
        unlockBtn.onClick.AddListener(() => SongsManager.instance.BuySong(this));
    }

    public void SetSongData(Song data)
    {
        this.songData = data;

        songName.text = songData.songModel.songName;
        actor.text = songData.songModel.actor;

        // SetLock clears the stars to zero, so it has to run before SetNumStarUnlock or the earned
        // count would be wiped.
        SetLock(songData.songProgress == null);

        if (songData.songProgress != null)
        {
            SetNumStarUnlock(songData.songProgress.numStar);
        }

        //price
        priceText.text = "x" + songData.songModel.cost;

    }

    public void SetLock(bool isLock)
    {
        unlockBtn.gameObject.SetActive(isLock);
        playBtn.gameObject.SetActive(!isLock);

        lockImg.SetActive(isLock);
        canvasGroup.alpha = isLock ? 0.6f : 1;

        id.gameObject.SetActive(!isLock);

        // A locked entry gets a light grey background at 60% opacity; an unlocked one gets opaque
        // white.
        Color bg = isLock ? new Color(0.8f, 0.8f, 0.8f) : Color.white;
        bg.a = isLock ? 0.6f : 1;

        GetComponent<Image>().color = bg;

        SetNumStarUnlock(0);
    }

    public void SetNumStarUnlock(int numStar)
    {
        // Needs at least three star images. Star i is lit when i < numStar, so 2 lights the first
        // two and any value of 3 or more lights all three.
        for (int i = 0; i < 3; i++)
        {
            stars[i].color = (i < numStar) ? unlockStarColor : lockStarColor;
        }
    }
}
