/*
 * One song's record, stored in GameProgress.listSong and saved as part of its JSON.
 */
using UnityEngine;

public class SongProgress {

    public string songName { get; set; }

    public int bestScore { get; set; }

    public int numStar { get; set; }
}
