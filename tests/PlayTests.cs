/*
 * Exercises the rhythm game through its test harness. Each test opens a song or the song list,
 * then drives rows by pressing lanes or running scripted commands. It then asserts on row shapes,
 * score, stars, played sounds and the panels that appear. Expected indices and counts follow from
 * song 1's chart. Shared static progress, such as Progress.currentScore and Progress.notes, is set
 * directly where a case needs it.
 */
using System.Linq;
using com.catsknead.androidsoundfix;
using UnityEngine;
using Xunit;
using static RowGroup.RowType;

// Song 1 is "Away In A Manger": 22 notes, its rows START, ONE, ONE, ONE, TWO, LONG2, ... LONG4 (the 11th).
public class PlayTests : GameTest
{
    /// <summary>
    /// Returns the lowest lane from 0 to 3 that is not enabled in the row, so a ONE row enabled
    /// only at lane 0 gives 1. First throws if all four lanes are enabled, so use it only on rows
    /// with a free lane.
    /// </summary>
    static int FreeLane(RowGroup row) => Enumerable.Range(0, 4).First(lane => !row.listIndexEnabled.Contains(lane));

    [Fact]
    public void RowsFollowTheChartAndCorrectTapsScore()
    {
        OpenSong(1);
        RowGroup[] rows = Rows;
        Assert.Equal(new[] { START, ONE, ONE, ONE, TWO, LONG2 }, rows.Select(r => r.rowType));

        // Before START is pressed, a tap on the first playable row does not complete it.
        Press(rows[1], rows[1].listIndexRemain[0]);
        Assert.False(rows[1].IsComplete());
        Press(rows[0], rows[0].listIndexRemain[0]);
        Assert.True(GameManager.Instance.startMove);
        // Clearing the recorded sounds leaves only the note of the next scoring tap, c4_b.ogg.
        AudioCenter.played.Clear();
        Press(rows[1], rows[1].listIndexRemain[0]);
        Assert.Equal(1, Progress.currentScore);
        Assert.Equal(new[] { "Resources/Sounds/c4_b.ogg" }, AudioCenter.played);
        // Pressing rows[3] while rows[2] is still pending leaves the score at 1.
        Press(rows[3], rows[3].listIndexRemain[0]);
        Assert.Equal(1, Progress.currentScore);

        // A lane outside rows[2]'s enabled set is a wrong tap. It paints that key in the error
        // colour, opens game over and stops movement. Only the green channel is compared.
        int wrong = FreeLane(rows[2]);
        Press(rows[2], wrong);
        Assert.Equal(Key.ErrorColor.g, rows[2].keys[wrong].GetComponent<SpriteRenderer>().color.g);
        Assert.NotNull(Active<GameOverManager>());
        Assert.False(GameManager.Instance.startMove);
    }

    [Fact]
    public void NoRowTakesALaneOfTheRowBelow()
    {
        OpenSong(1);
        RowGroup below = Rows[0], row = Rows[1];
        RowGroup.RowType[] types = { ONE, TWO, LONG3 };
        // Every pair of lower and upper shapes is repeated 40 times. Each time, the upper row must
        // share no lane with the row below, and it must leave two lanes remaining for TWO and one
        // otherwise.
        foreach (RowGroup.RowType lower in types)
            foreach (RowGroup.RowType upper in types)
                for (int i = 0; i < 40; i++)
                {
                    below.EnableKey(lower, null);
                    row.EnableKey(upper, below);
                    Assert.Empty(row.listIndexEnabled.Intersect(below.listIndexEnabled));
                    Assert.Equal(upper == TWO ? 2 : 1, row.listIndexRemain.Count);
                }
    }

    [Fact]
    public void ChartPrefixesPickTheRowShapes()
    {
        OpenSongList();
        var song = new Assets.Scripts.Song();
        // The content holds eleven semicolon-separated entries. Eleven successive calls to
        // GetRowTypeForCurrentIndex must yield the eleven listed shapes in order.
        song.SetSong(new Assets.Scripts.SongModel { content = "01a4;01b4;02c4;\n04d4;06e4;08f4;10g4;12a4;14b4;16c5;03d5" });
        SoundManager.instance.ReloadSong(song);
        Assert.Equal(new[] { TWO, ONE, LONG2, LONG3, LONG4, LONG5, LONG6, LONG7, LONG8, ONE, TWO },
            Enumerable.Range(0, 11).Select(_ => SoundManager.instance.GetRowTypeForCurrentIndex()));
    }

    [Fact]
    public void HoldingALongRowGrowsItsBarUntilItPays()
    {
        OpenSong(1);
        RowGroup row = PlayUntil(r => r.rowType == LONG2);
        Key key = row.keys[row.listIndexRemain[0]];
        Press(row, key.column);
        // After 0.1 s of holding, the bar's y scale must be between 1.3 and 1.4. Releasing then
        // leaves it at that height.
        Run("wait 0.1");
        float height = key.longEffect.transform.localScale.y;
        Assert.InRange(height, 1.3f, 1.4f);
        Run("release", "wait 0.1");
        Assert.Equal(height, key.longEffect.transform.localScale.y);

        row = PlayUntil(r => r.rowType == LONG4);
        int score = Progress.currentScore;
        Press(row, row.listIndexRemain[0]);
        // Holding a LONG4 row pays one point by 0.8 s and a second by 1.0 s, shown as "+2".
        Run("wait 0.8");
        Assert.Equal(score + 1, Progress.currentScore);
        Run("wait 0.2");
        Assert.Equal(score + 2, Progress.currentScore);
        Assert.Equal("+2", TextOf("PerfectScore"));
    }

    [Fact]
    public void StarsLightAtThirdsThenTheChartStartsOver()
    {
        OpenSong(1);
        // Star one lights at playIndex 8, star two at 15, and star three once the endless run
        // begins.
        PlayUntil(r => Progress.currentStar == 1);
        Assert.Equal(8, SoundManager.instance.playIndex);
        PlayUntil(r => Progress.currentStar == 2);
        Assert.Equal(15, SoundManager.instance.playIndex);
        PlayUntil(r => GameManager.Instance.isEndlessRun);
        Assert.Equal(3, Progress.currentStar);
        Assert.All(GameUIManager.instance.stars, star => Assert.Equal(Color.white, star.color));

        // After the chart restarts, playIndex passes 8 again without changing stars. The recorded
        // notes must contain the f4 a4 c4 f4 run in order.
        PlayUntil(r => SoundManager.instance.playIndex > 8);
        Assert.Equal(3, Progress.currentStar);
        string[] notes = AudioCenter.played.Select(path => path.Split('/').Last()).ToArray();
        Assert.Contains("f4_b.ogg a4_b.ogg c4_b.ogg f4_b.ogg", string.Join(" ", notes));
    }

    [Fact]
    public void AMissedRowFlashesAndEndsTheGame()
    {
        OpenSong(1);
        RowGroup row = Rows[1];
        Press(Rows[0], Rows[0].listIndexRemain[0]);
        // After a missed row, the game is still going at 0.3 s. By 0.5 s, game over shows with the
        // missed row near y -3 and its key partly transparent.
        Run("wait 0.3");
        Assert.Null(Active<GameOverManager>());
        Run("wait 0.2");
        Assert.NotNull(Active<GameOverManager>());
        Assert.InRange(row.transform.position.y, -3.1f, -3f);
        Assert.InRange(row.keys[row.listIndexRemain[0]].GetComponent<SpriteRenderer>().color.a, 0.1f, 0.9f);
    }

    [Fact]
    public void GameOverKeepsTheBestThenRevivesOrGoesHome()
    {
        OpenSong(1);
        SongProgress song = SoundManager.instance.currentSong.songProgress;
        song.numStar = 3;
        RowGroup[] rows = Rows;
        Press(rows[0], rows[0].listIndexRemain[0]);
        Press(rows[1], rows[1].listIndexRemain[0]);
        // A run star count of 2 is below the stored 3; the reload at the end expects numStar still
        // 3.
        Progress.currentStar = 2;
        Press(rows[2], FreeLane(rows[2]));
        Assert.Equal(("1", "1"), (TextOf("RunScore"), TextOf("BestScore")));

        Run("click Revive");
        Assert.NotNull(Active<NoteBuyPanel>());
        // From 18 notes, BuyLives1 leaves 3, so it costs 15 here.
        Progress.notes = 18;
        Run("click CloseNotes", "click Lives", "click BuyLives1");
        Assert.Equal((3, 24), (Progress.notes, Progress.lives));
        Assert.Equal("24", TextOf("LivesText"));

        // Revive spends the last 3 notes and closes game over. The score is kept, so the next tap
        // on rows[2] makes it 2.
        Run("click Revive");
        Assert.Equal(0, Progress.notes);
        Assert.Null(Active<GameOverManager>());
        Assert.NotNull(Active<UnityEngine.UI.Text>("StartText"));
        Press(rows[2], rows[2].listIndexRemain[0]);
        Assert.True(GameManager.Instance.startMove);
        Assert.Equal(2, Progress.currentScore);
        Press(rows[3], FreeLane(rows[3]));
        Assert.Equal(("2", "2"), (TextOf("RunScore"), TextOf("BestScore")));

        // Going home with score 250 yields 2 notes and lights all three stars, yet best stays 2,
        // as recorded at game over.
        Progress.currentScore = 250;
        Run("click Home", "show");
        Assert.Equal(2, Progress.notes);
        SongItem item = Host.FindActive<SongItem>().First();
        Assert.Equal(new[] { 1f, 1f, 1f }, item.stars.Select(s => s.color.a));
        // Reloading from storage shows that best score, stars and notes were saved.
        ForgetProgress();
        Progress.LoadGameProgess();
        Assert.Equal((2, 3, 2), (Progress.listSong[0].bestScore, Progress.listSong[0].numStar, Progress.notes));
    }
}
