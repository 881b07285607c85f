using System;
using System.IO;
using System.Linq;
using System.Reflection;
using com.catsknead.androidsoundfix;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh through the example's scenes and commands, and reads its log.
public abstract class GameTest : IDisposable
{
    static readonly TextWriter stdout = Console.Out;
    protected readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        Host.Reset();
        ForgetProgress();
        GoogleAdsManager.instance = new GoogleAdsManager();
        UM_NotificationController.Instance = new UM_NotificationController();
        AudioCenter.played.Clear();
        Console.SetOut(log);
    }

    public void Dispose() => Console.SetOut(stdout);

    // As after a restart: the next GameProgress.Instance is a new default one; the save stays.
    protected static void ForgetProgress() =>
        typeof(GameProgress).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

    protected static GameProgress Progress => GameProgress.Instance;

    protected static double Now => (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Program.Run(command);
    }

    protected static T Active<T>(string name = null) where T : Component =>
        Host.FindActive<T>().FirstOrDefault(c => name == null || c.gameObject.name == name);

    protected static string TextOf(string name) => Active<UnityEngine.UI.Text>(name).text;

    protected static void OpenSongList()
    {
        Program.Start();
        Run("click Play", "show");
    }

    protected static void OpenSong(int number)
    {
        OpenSongList();
        Run("click Play " + number, "wait 0.6");
    }

    protected static RowGroup[] Rows =>
        Enumerable.Range(0, GameManager.Instance.rowContainer.childCount).Select(i => GameManager.Instance.rowContainer.GetChild(i).GetComponent<RowGroup>()).ToArray();

    protected static RowGroup FirstUnfinished => Rows.FirstOrDefault(row => !row.IsComplete());

    // Touches the middle of a lane's key, half a unit above the row's bottom.
    protected static void Press(RowGroup row, int lane)
    {
        Vector3 point = Camera.main.WorldToScreenPoint(row.keys[lane].transform.position + new Vector3(0, 0.5f));
        Run(FormattableString.Invariant($"press {point.x} {point.y}"));
    }

    // Plays the rows in order, a tap and a release each, until stop holds for the first unfinished row.
    protected static RowGroup PlayUntil(Func<RowGroup, bool> stop)
    {
        for (int step = 0; step < 2000; step++)
        {
            Assert.Null(Active<GameOverManager>());
            RowGroup row = FirstUnfinished;
            if (row != null && stop(row))
                return row;
            if (row == null)
            {
                Run("wait 0.02");
                continue;
            }
            Press(row, row.listIndexRemain[0]);
            Run("release");
        }
        throw new TimeoutException();
    }
}
