/*
 * Runs the song-selection screen. It builds one list entry per song from SoundManager, spends a
 * life to start play, spends notes to unlock songs, and opens the matching buy panel when either
 * runs out. Once play has been requested, a stored coroutine handle makes later play, buy and
 * back-to-menu requests do nothing. Escape closes an open buy panel before it leaves to the main
 * menu.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SongsManager : MonoBehaviour {
  public static SongsManager instance;
  public SongItem songItemPrefab;
  public Transform listSong;
  public Lives livesUI;
  public Notes notesUI;
  public RectTransform scrollRect;
  public LiveBuyPanel liveBuyPanel;
  public NoteBuyPanel noteBuyPanel;
  private Coroutine changeSceneYield;
  private float lastTimeBack;

  private void Awake() {
    instance = this;

    // Sets the scroll area's bottom offset to zero when IsFreeAds is true.
    if (GameProgress.Instance.IsFreeAds()) {
      Vector2 offSetMin = scrollRect.offsetMin;
      offSetMin.y = 0;
      scrollRect.offsetMin = offSetMin;
    }
  }

  // Use this for initialization
  private void Start() {
    GoogleAdsManager.instance.SetShowBanner(true);
    SoundManager.instance.SortListSong();
    // Entries are numbered from 1 in the order left by SortListSong.
    for (var i = 0; i < SoundManager.instance.listSong.Count; i++) {
      var songItem = Instantiate(songItemPrefab);
      songItem.transform.SetParent(listSong);
      songItem.transform.localScale = Vector3.one;
      songItem.id.text = (i + 1).ToString();
      songItem.SetSongData(SoundManager.instance.listSong[i]);
    }
  }

  public void ChangeToPlayScene() {
    // With a scene change already pending, repeated taps do nothing, so only one life is spent.
    if (changeSceneYield != null)
      return;

    if (GameProgress.Instance.lives > 0) {
      changeSceneYield = StartCoroutine(ChangeToPlaySceneCoroutine());
      // At or above MAX_LIVE, lastTimeIncLive is reset to the current Unix time in seconds before
      // the decrement.
      if (GameProgress.Instance.lives >= Constant.MAX_LIVE) {
        GameProgress.Instance.lastTimeIncLive =
          (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
      }

      GameProgress.Instance.lives--;
      GameProgress.Instance.SaveGameProgress();
      livesUI.PlayLostLiveEffect();
    } else {
      SoundManager.instance.PlayButtonSound();
      ShowPanel(0);
    }
  }

  private IEnumerator ChangeToPlaySceneCoroutine() {
    // The lost-life effect started by the caller runs during this delay.
    yield return new WaitForSeconds(0.6f);
    SceneManager.LoadScene("Main");
  }

  public void ChangeToMainMenu() {
    if (changeSceneYield == null)
      SceneManager.LoadScene("MainMenu");
  }

  public void PlayRandom() {
    GoogleAnalytics.Client.SendEventHit("Main Tracking", "User behaviour", "Play random");
    // Picks from owned songs only and matches the pick to SoundManager's list by name. If no song
    // matches, nothing happens.
    var randomSongProgress = GameProgress.Instance.listSong[Random.Range(0, GameProgress.Instance.listSong.Count)];
    foreach (var song in SoundManager.instance.listSong) {
      if (song.songProgress != null && song.songProgress.songName.Equals(randomSongProgress.songName)) {
        SoundManager.instance.ReloadSong(song);
        instance.ChangeToPlayScene();
        break;
      }
    }
  }

  public void BuySong(SongItem songItem) {
    if (changeSceneYield != null)
      return;

    // Example: with 50 notes and a cost of 30, 20 remain. The new progress starts at zero score
    // and zero stars, and it is saved after the item is unlocked.
    if (GameProgress.Instance.notes >= songItem.songData.songModel.cost) {
      GameProgress.Instance.notes -= songItem.songData.songModel.cost;
      var songProgress = new SongProgress();
      songProgress.bestScore = 0;
      songProgress.numStar = 0;
      songProgress.songName = songItem.songData.songModel.songName;
      GameProgress.Instance.listSong.Add(songProgress);

      songItem.SetLock(false);
      songItem.songData.songProgress = songProgress;
      notesUI.PlayLostNoteEffect();
      GameProgress.Instance.SaveGameProgress();
    } else {
      SoundManager.instance.PlayButtonSound();
      ShowPanel(1);
    }
  }

  /// <summary>
  /// 0 opens the lives panel. Any other value opens the notes panel.
  /// </summary>
  public void ShowPanel(int panelType) {
    if (panelType == 0) {
      liveBuyPanel.gameObject.SetActive(true);
    } else {
      noteBuyPanel.gameObject.SetActive(true);
    }
  }

  public void ReceiveLives() {
    livesUI.PlayIncreaseLiveEffect();
    // Shows the free option only while a lives rewarded ad is available.
    liveBuyPanel.freeItem.SetActive(UnityAdsServices.instance.CheckLivesRewardedAdAvailable());
  }

  public void OnButtonClick(int id) {
    SoundManager.instance.PlayButtonSound();
    // Ids other than 0, 2 and 3 only play the click sound.
    switch (id) {
      case 0:
        ChangeToMainMenu();
        break;
      case 2:
        ShowPanel(0);
        break;
      case 3:
        ShowPanel(1);
        break;
    }
  }

  private void Update(){
    if (Input.GetKey(KeyCode.Escape)) {
      // GetKey fires every frame while held, so the 0.25-second throttle limits held Escape to
      // about four actions per second.
      if (Time.time - lastTimeBack > 0.25f) {
        lastTimeBack = Time.time;
        SoundManager.instance.PlayButtonSound();
        if (noteBuyPanel.gameObject.activeSelf) {
          noteBuyPanel.Close();
          return;
        }
        if (liveBuyPanel.gameObject.activeSelf) {
          liveBuyPanel.Close();
          return;
        }
        ChangeToMainMenu();
      }
    }
  }
}
