// Stand-in for the Java side of the Android sound plug-in, not the plug-in: the player's activity
// and AudioCenter, which gives each sound path an id and logs (and keeps) each path it plays.
using System.Collections.Generic;
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static UnityPlayer currentActivity = new UnityPlayer();
    }
}

namespace com.catsknead.androidsoundfix
{
    public class AudioCenter
    {
        public static readonly List<string> played = new List<string>();

        readonly List<string> paths = new List<string>();

        public AudioCenter(int maxStreams, object activity)
        {
        }

        public int loadSound(string path)
        {
            if (!paths.Contains(path))
                paths.Add(path);
            return paths.IndexOf(path) + 1;
        }

        public void playSound(int soundId)
        {
            played.Add(paths[soundId - 1]);
            Debug.Log("Sound: " + paths[soundId - 1]);
        }
    }
}
