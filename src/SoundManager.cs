/*
 * Keeps one persistent manager that loads every song JSON from Resources into Song objects, links
 * them to saved progress and plays notes through an Android Java sound object that identifies
 * sounds by integer ids. Each note holds one or more '+'-joined tokens; a token's first two
 * characters are a code and the rest is a key name. Two cursors run over currentSong: createIndex
 * moves as GetRowTypeForCurrentIndex picks row types from the codes, and playIndex moves as
 * PlayCurrentNote plays notes, shows stars and switches to endless mode at the end. Start matches
 * progress to songs by name, so it relies on the list Awake builds.
 */
using Assets.Scripts;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance = null;

    public AudioSource audioSource;

    /// <summary>
    /// Minimum gap in seconds between notes in PlayCurrentNote; a note that comes sooner waits the
    /// full delay.
    /// </summary>
    private float delay = 0.06f;

    public List<Song> listSong;

    /// <summary>
    /// ReloadSong resets both cursors to 0.
    /// </summary>
    public int createIndex;
    public int playIndex;

    public Song currentSong;

    public SongProgress currentSongprogress;

    public AudioClip[] listClip;

    private float lastPlayTime;

    void Awake()
    {
        // A duplicate destroys itself and stops here, so the shared sound object and the ids the
        // instance holds stay as they are.
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        // The current Android activity is fetched and passed to the Java sound object, which is
        // static and so outlives any duplicate that destroys itself.
        unityActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activityObj = unityActivityClass.GetStatic<AndroidJavaObject>("currentActivity");

        soundObj = new AndroidJavaObject("com.catsknead.androidsoundfix.AudioCenter", 5, activityObj);

        // Progress is loaded here so that Start can link it to the songs built below.
        GameProgress.Instance.LoadGameProgess();

        listSong = new List<Song>();
        //load mapsong
        UnityEngine.Object[] loadedSong = Resources.LoadAll("Songs");
        for (int i = 0; i < loadedSong.Length; i++)
        {
            // Each resource's text is parsed as a SongModel, and SetSong then splits it into
            // notes.
            SongModel songModel = JsonConvert.DeserializeObject<SongModel>(loadedSong[i].ToString());
            Song song = new Song();
            song.SetSong(songModel);
            listSong.Add(song);
        }

        //preload touch sound   
        UnityEngine.Object[] loadedSound = Resources.LoadAll("Sounds");
        // Registers each clip name from Resources/Sounds with the Java loader so that the first
        // play of a key needs no load.
        for (int i = 0; i < loadedSound.Length; i++)
        {
            AudioClip clip = (AudioClip)loadedSound[i];
            loadSound(clip.name);
        }
    }

    /// <summary>
    /// Moves songs that have progress to the front while keeping their order, because it walks
    /// backward and inserts each at index 0. For example, [A, B*, C, D*] becomes [B, D, A, C].
    /// </summary>
    public void SortListSong()
    {
        //Sort load game
        List<Song> listSortSong = new List<Song>();
        foreach (Song song in listSong)
            if (song.songProgress != null)
                listSortSong.Add(song);
        for (int i = listSortSong.Count - 1; i >= 0; i--)
        {
            listSong.Remove(listSortSong[i]);
            listSong.Insert(0, listSortSong[i]);
        }
    }

    void Start()
    {
        Application.targetFrameRate = 60;

        // Seconds since the Unix epoch in UTC.
        GameProgress.Instance.lastTimeLogin = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

        // Each saved entry is linked to the first song with the same name; an entry that no song
        // matches is ignored.
        for (int i = 0; i < GameProgress.Instance.listSong.Count; i++)
        {
            for (int j = 0; j < listSong.Count; j++)
            {
                if (listSong[j].songModel.songName.Equals(GameProgress.Instance.listSong[i].songName))
                {
                    listSong[j].songProgress = GameProgress.Instance.listSong[i];
                    break;
                }
            }
        }
    }

    private Song currentBtnSong;

    private int currentBtnIndex;



    /// <summary>
    /// Each call plays the next note of one song; when there is no current song or its notes are
    /// used up, a random song is picked and the recursive call plays its first note.
    /// </summary>
    public void PlayButtonSound()
    {
        if (currentBtnSong != null && currentBtnIndex < currentBtnSong.notes.Length)
        {
            string[] playTogetherNotes = currentBtnSong.notes[currentBtnIndex].Split('+');
            foreach (string songNotes in playTogetherNotes)
            {
                // Dropping the two-character code leaves the key name, so a token "XYname" plays
                // "name_b".
                string keyName = songNotes.Remove(0, 2);
                PlayCLip(keyName + "_b");
            }
            currentBtnIndex++;

        }
        else
        {
            currentBtnSong = listSong[Random.Range(0, listSong.Count)];
            currentBtnIndex = 0;
            PlayButtonSound();
        }
    }


    /// <summary>
    /// Searches listClip in order by name and returns null when no clip matches.
    /// </summary>
    public AudioClip GetClip(string clipName)
    {
        foreach (AudioClip clip in listClip)
            if (clip.name.Equals(clipName))
                return clip;

        return null;
    }

    public void ReloadSong(Song song)
    {
        currentSong = song;
        createIndex = 0;
        playIndex = 0;
    }

    /// <summary>
    /// If the previous note played less than delay seconds ago, this one waits the full delay, and
    /// lastPlayTime is updated only after the wait.
    /// </summary>
    public IEnumerator PlayCurrentNote()
    {
        if (Time.time - lastPlayTime < delay)
            yield return new WaitForSeconds(delay);
        lastPlayTime = Time.time;

        if (!GameManager.Instance.isEndlessRun)
        {
            // Stars appear at one third and two thirds of the notes and on the last note; with 30
            // notes these are indexes 10, 20 and 29. With fewer than 3 notes, oneThird is 0, so
            // index 0 shows the first star.
            int oneThird = currentSong.notes.Length / 3;
            if (playIndex == oneThird)
                StartCoroutine(GameUIManager.instance.ShowStar(1));
            else if (playIndex == oneThird * 2)
                StartCoroutine(GameUIManager.instance.ShowStar(2));
            else if (playIndex == currentSong.notes.Length - 1)
                StartCoroutine(GameUIManager.instance.ShowStar(3));
        }

        string[] playTogetherNotes = currentSong.notes[playIndex].Split('+');
        foreach (string songNotes in playTogetherNotes)
        {
            string keyName = songNotes.Remove(0, 2);
            PlayCLip(keyName + "_b");
        }

        // After the last note the cursor wraps to 0 and the game switches to endless run.
        playIndex++;
        if (playIndex >= currentSong.notes.Length)
        {
            playIndex = 0;
            GameManager.Instance.StartEndlessRun();
            yield break;
        }
    }

    public void PlayCLip(string name)
    {
        playSound(name);
    }

    /// <summary>
    /// The note's two-character code picks the next row type, and the cursor wraps to 0 past the
    /// end. Code "01" uses up two notes for a TWO row, and an unknown code gives ONE.
    /// </summary>
    public RowGroup.RowType GetRowTypeForCurrentIndex()
    {
        if (createIndex >= currentSong.notes.Length)
            createIndex = 0;

        string keyOfNote = currentSong.notes[createIndex].Substring(0, 2);
        switch (keyOfNote)
        {
            case "01":
                createIndex += 2;
                return RowGroup.RowType.TWO;

            case "02":
                createIndex++;
                return RowGroup.RowType.ONE;

            case "04":
                createIndex++;
                return RowGroup.RowType.LONG2;

            case "06":
                createIndex++;
                return RowGroup.RowType.LONG3;
            case "08":
                createIndex++;
                return RowGroup.RowType.LONG4;

            case "10":
                createIndex++;
                return RowGroup.RowType.LONG5;
            case "12":
                createIndex++;
                return RowGroup.RowType.LONG6;
            case "14":
                createIndex++;
                return RowGroup.RowType.LONG7;

            case "16":
                createIndex++;
                return RowGroup.RowType.LONG8;
            default:
                createIndex++;
                return RowGroup.RowType.ONE;
        }
    }










    //////////////////////////////////////////////////SOUND MANAGER

    public static AndroidJavaClass unityActivityClass;
    public static AndroidJavaObject activityObj;
    private static AndroidJavaObject soundObj;

    /// <summary>
    /// Maps clip names to the ids the Java loader returns; playSound loads a missing name on
    /// demand.
    /// </summary>
    public Dictionary<string, int> audioDict = new Dictionary<string, int>();
    public void playSound(string name)
    {
        if (!audioDict.ContainsKey(name))
            loadSound(name);
        soundObj.Call("playSound", audioDict[name]);

    }

    public void loadSound(string soundName)
    {
        // Loading a name again replaces its stored id.
        int soundId = soundObj.Call<int>("loadSound", "Resources/Sounds/" + soundName + ".ogg");
        audioDict[soundName] = soundId;
    }

    private static Dictionary<string, int> cachedSounds;

    /// <summary>
    /// On pause with lives below the maximum, schedules a refill notice after the seconds still
    /// needed and a random reminder after TIME_REMIND; otherwise all notices are cancelled. If 2
    /// lives were missing at 300 s each and 100 s had passed since the last gain, the notice comes
    /// after 500 s. Results under 10 s fall back to 500.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && GameProgress.Instance.lives < Constant.MAX_LIVE)
        {
            int timeToFull = (Constant.MAX_LIVE - GameProgress.Instance.lives) * Constant.TIME_INCREASE_LIVE;

            var timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1);
            double elapsedTime = timeSpan.TotalSeconds - GameProgress.Instance.lastTimeIncLive;
            timeToFull = timeToFull - (int)elapsedTime;
            if (timeToFull < 10)
                timeToFull = 500;
            UM_NotificationController.Instance.ScheduleLocalNotification("Touch Piano", "Your enegry has refilled in Touch Piano. Let's dance now!", timeToFull);
            UM_NotificationController.Instance.ScheduleLocalNotification("Touch Piano", Constant.REMIND_SENTENCES[Random.Range(0, Constant.REMIND_SENTENCES.Length)], Constant.TIME_REMIND);
        }
        else
            UM_NotificationController.Instance.CancelAllLocalNotifications();
    }

    /// <summary>
    /// Returns the first song whose name matches exactly, or null if none does.
    /// </summary>
    public Song FindSong(string name)
    {
        foreach (Song song in listSong)
            if (song.songModel.songName.Equals(name))
                return song;
        return null;
    }



    /// <summary>
    /// Plays each note in order, then waits the note's two-digit code divided by speed, so code
    /// "04" at speed 2 waits 2 s. The code must be numeric for int.Parse.
    /// </summary>
    public IEnumerator PlaySongComplete(Song songToPlay, float speed)
    {
        foreach (string note in songToPlay.notes)
        {
            string[] playTogetherNotes = note.Split('+');
            foreach (string songNotes in playTogetherNotes)
            {
                string keyName = songNotes.Remove(0, 2);
                PlayCLip(keyName + "_b");
            }
            yield return new WaitForSeconds(int.Parse(note.Substring(0, 2)) / speed);
        }
    }
}
