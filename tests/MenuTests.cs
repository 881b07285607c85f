/*
 * Menu tests start the game through Program.Start and text commands such as click, show, wait,
 * escape, pause and resume, then check the active components, the GameProgress instance,
 * PlayerPrefs, the played sound paths, the pending notifications and the captured console log.
 * GameTest gives each test a reset Host, a forgotten progress instance and a fresh log, but
 * HttpClient.DefaultProxy is process-wide, so the test that changes it puts it back itself.
 * Several tests save progress, call ForgetProgress and load again to check what survives a
 * restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.catsknead.androidsoundfix;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartKeepsOneSoundManagerAndOpensTheSongList()
    {
        Program.Start();
        SoundManager first = SoundManager.instance;
        // Going to the song list and back to the menu must not leave a second SoundManager, and
        // the first one must be the survivor.
        Run("click Play", "show", "click Back", "show");

        Assert.NotNull(Active<DontDestroyLoader>());
        Assert.Same(first, Active<SoundManager>());
        Assert.Single(Host.FindActive<SoundManager>());
        Run("click Play", "show");
        Assert.NotNull(Active<SongsManager>());

        // A scene holding its own copy leaves the shared player, and the ids it gave, alone.
        first.playSound("c4_b");
        // LoadScene is called directly, without a frame, so the copy is built and woken at once,
        // after every object not kept by DontDestroyOnLoad has been destroyed.
        Host.RegisterScene("Copy", () => new GameObject("SoundManager").AddComponent<SoundManager>());
        Host.LoadScene("Copy");
        first.playSound("c4_b");
        Assert.Equal("Resources/Sounds/c4_b.ogg", AudioCenter.played.Last());
    }

    [Fact]
    public void SongListPutsUnlockedSongsFirstWithTheirStars()
    {
        Progress.listSong.Clear();
        Progress.listSong.Add(new SongProgress { songName = "Brother John", numStar = 2 });
        Progress.listSong.Add(new SongProgress { songName = "Ode To Joy", numStar = 1 });
        Progress.SaveGameProgress();
        ForgetProgress();
        OpenSongList();

        SongItem[] items = Host.FindActive<SongItem>().ToArray();
        // The two saved songs come first in save order, then the locked ones; ids number the items
        // from 1 in list order.
        Assert.Equal(new[] { "Brother John", "Ode To Joy", "Away In A Manger", "Danse Brandebourgeoise" }, items.Select(i => i.songName.text));
        Assert.Equal(new[] { "1", "2", "3", "4" }, items.Select(i => i.id.text));
        // Two of three stars are fully opaque for numStar 2 and the third is dimmed to alpha 0.5.
        Assert.Equal(new[] { 1f, 1f, 0.5f }, items[0].stars.Select(s => s.color.a));
        Assert.True(items[2].lockImg.activeSelf);
        Assert.False(items[2].playBtn.gameObject.activeSelf);
        Assert.Equal("x15", items[1].priceText.text);
        Assert.True(GoogleAdsManager.instance.bannerShown);
        // With the banner shown the list is raised by 50; after SetFreeAds and a fresh visit to
        // the list the offset is 0 and the banner stays hidden.
        Assert.Equal(50, Active<SongsManager>().scrollRect.offsetMin.y);

        Progress.SetFreeAds();
        Assert.False(GoogleAdsManager.instance.bannerShown);
        Run("click Back", "click Play", "show");
        Assert.Equal(0, Active<SongsManager>().scrollRect.offsetMin.y);
        Assert.False(GoogleAdsManager.instance.bannerShown);
    }

    [Fact]
    public void SaveIsEncryptedAndLoadBringsItBack()
    {
        GameProgress.Instance.LoadGameProgess();
        Assert.Equal(3, Progress.listSong.Count);

        Progress.lives = 7;
        Progress.notes = 12;
        Progress.listSong.Add(new SongProgress { songName = "Ode To Joy", bestScore = 9, numStar = 2 });
        Progress.SaveGameProgress();
        string saved = PlayerPrefs.GetString("gameprogress", "");
        // The plain song name must not appear in the stored string, and FromBase64String throws a
        // FormatException, failing the test, unless the string is valid base64.
        Assert.DoesNotContain("Ode", saved);
        Convert.FromBase64String(saved);

        ForgetProgress();
        // ForgetProgress makes the next Instance a default one with 0 notes, so the values checked
        // below can only come from the load.
        Assert.Equal(0, Progress.notes);
        Progress.LoadGameProgess();
        // The default load gives 3 songs, so the added one is the fourth, at index 3.
        Assert.Equal((7, 12, 4), (Progress.lives, Progress.notes, Progress.listSong.Count));
        Assert.Equal((9, 2), (Progress.listSong[3].bestScore, Progress.listSong[3].numStar));
    }

    [Fact]
    public void UnlockTakesTheCostOrOpensTheNotesShop()
    {
        OpenSongList();
        Progress.notes = 10;
        Run("click Unlock");
        // With 10 notes the unlock is refused: nothing is taken and the notes shop opens instead.
        Assert.Equal(10, Progress.notes);
        Assert.NotNull(Active<NoteBuyPanel>());

        Progress.notes = 20;
        Run("click Unlock");
        SongItem item = Host.FindActive<SongItem>().Last();
        // 20 - 5 = 15 notes were taken, the same as the x15 price shown on the list, and the
        // unlock survives a reload.
        Assert.Equal(5, Progress.notes);
        Assert.True(item.playBtn.gameObject.activeSelf);
        Assert.False(item.lockImg.activeSelf);
        ForgetProgress();
        Progress.LoadGameProgess();
        Assert.Equal(5, Progress.notes);
        Assert.Contains(Progress.listSong, s => s.songName == "Ode To Joy");
    }

    [Fact]
    public void PlaySpendsOneLifeAndOpensTheSong()
    {
        OpenSongList();
        // Two clicks in a row cost one life: 20 becomes 19, and the refill clock is restarted at
        // the time of the click.
        Run("click Play 2", "click Play 2");
        Assert.Equal(19, Progress.lives);
        Assert.InRange(Progress.lastTimeIncLive, Now - 5, Now);
        // The game scene is not there after 0.5 s but is after 0.6 s in all.
        Run("wait 0.5");
        Assert.Null(Active<GameManager>());
        Run("wait 0.1");
        Assert.NotNull(Active<GameManager>());
        Assert.Equal("Brother John", SoundManager.instance.currentSong.songModel.songName);
    }

    [Fact]
    public void PlayWithoutLivesOpensTheLivesShop()
    {
        OpenSongList();
        Progress.lives = 0;
        Progress.lastTimeIncLive = Now;
        Run("click Play", "wait 1");
        Assert.NotNull(Active<LiveBuyPanel>());
        Assert.Null(Active<GameManager>());
    }

    [Fact]
    public void RandomPlaysAnUnlockedSong()
    {
        OpenSongList();
        Run("click Random", "wait 0.6");
        Assert.Contains("Analytics: Main Tracking / User behaviour / Play random", log.ToString());
        Assert.Equal(19, Progress.lives);
        Assert.NotNull(Active<GameManager>());
        Assert.NotNull(SoundManager.instance.currentSong.songProgress);
    }

    [Fact]
    public void LivesRefillEveryFiveMinutesUpToTwenty()
    {
        OpenSongList();
        Progress.lives = 15;
        // 650 s is 2 × 300 + 50, so two lives are added (15 to 17) and the clock is moved forward
        // by 600 s, keeping the 50 s remainder, which leaves 250 s, shown as 4:10, or 4:09 if a
        // second passed.
        Progress.lastTimeIncLive = Now - 650;
        Run("show");
        Assert.Equal(17, Progress.lives);
        Assert.InRange(Progress.lastTimeIncLive, Now - 51, Now - 49);
        Run("show");
        Assert.Equal("17", TextOf("LivesText"));
        Assert.Matches("^4:(09|10)$", TextOf("TimeRestore"));

        // 3000 s would earn 10 lives, but the count stops at 20 and the timer reads Full.
        Progress.lastTimeIncLive = Now - 3000;
        Run("show", "show");
        Assert.Equal(20, Progress.lives);
        Assert.Equal("Full", TextOf("TimeRestore"));
    }

    [Fact]
    public void LivesShopSwapsNotesForLives()
    {
        OpenSongList();
        Progress.notes = 29;
        Run("click Lives");
        Assert.False(Active<LiveBuyPanel>().freeItem.activeSelf);
        Run("click BuyLives2");
        // 29 notes buy up to 30 lives and leave 0 notes; the second offer then changes nothing and
        // opens the notes shop.
        Assert.Equal((0, 30), (Progress.notes, Progress.lives));
        Assert.Equal(("30", "0"), (TextOf("LivesText"), TextOf("NotesText")));
        Run("click BuyLives1");
        Assert.Equal(30, Progress.lives);
        Assert.NotNull(Active<NoteBuyPanel>());
    }

    [Fact]
    public void NotesShopGoesToTheStoreWhichAnswersUnpaid()
    {
        OpenSongList();
        Run("click Notes");
        Assert.False(Active<NoteBuyPanel>().freeItem.activeSelf);
        Run("click BuyNotes4");
        // The store reports the item as unpaid, so the default 0 notes stay unchanged.
        Assert.Equal(0, Progress.notes);
        Assert.Contains("Store: item 4 not paid", log.ToString());
    }

    [Fact]
    public void BackKeyClosesTheShopsThenGoesToTheMenu()
    {
        OpenSongList();
        Run("click Lives", "click Notes", "wait 0.3", "escape");
        Assert.Null(Active<NoteBuyPanel>());
        // An escape right after the notes shop closed leaves the lives shop open; only after
        // another 0.3 s does the next escape close it.
        Run("escape");
        Assert.NotNull(Active<LiveBuyPanel>());
        Run("wait 0.3", "escape");
        Assert.Null(Active<LiveBuyPanel>());
        Assert.NotNull(Active<SongsManager>());
        Run("wait 0.3", "escape", "show");
        Assert.NotNull(Active<DontDestroyLoader>());
    }

    [Fact]
    public void ButtonsPlayAChartNoteByNote()
    {
        OpenSongList();
        AudioCenter.played.Clear();
        Run("click Lives", "click CloseLives");
        // Closing the lives shop plays the first two notes of one of the songs, each mapped to a
        // sound path from the note text after its first two characters.
        Assert.Contains(SoundManager.instance.listSong, song =>
            AudioCenter.played.SequenceEqual(song.notes.Take(2).Select(n => "Resources/Sounds/" + n.Substring(2) + "_b.ogg")));
    }

    [Fact]
    public void PlaySongCompleteWaitsEachNotesPrefix()
    {
        OpenSongList();
        AudioCenter.played.Clear();
        Assets.Scripts.Song song = SoundManager.instance.FindSong("Brother John");
        SoundManager.instance.StartCoroutine(SoundManager.instance.PlaySongComplete(song, 20));
        // One sound is played by 0.09 s, a second by 0.11 s, and within 5 s every note of the song
        // plus one more, ending on e4_b.
        Run("wait 0.09");
        Assert.Single(AudioCenter.played);
        Run("wait 0.02");
        Assert.Equal(2, AudioCenter.played.Count);
        Run("wait 5");
        Assert.Equal(song.notes.Length + 1, AudioCenter.played.Count);
        Assert.EndsWith("e4_b.ogg", AudioCenter.played.Last());
    }

    [Fact]
    public void PauseSchedulesTheRefillNotice()
    {
        OpenSongList();
        Progress.lives = 19;
        Progress.lastTimeIncLive = Now - 100;
        Run("pause");
        // Pausing asks for two notices, and resuming clears both.
        Assert.Equal(2, UM_NotificationController.Instance.pending.Count);
        Assert.StartsWith("in 200 s: Touch Piano: Your enegry has refilled", UM_NotificationController.Instance.pending[0]);
        Assert.StartsWith("in 86400 s: ", UM_NotificationController.Instance.pending[1]);
        Run("resume");
        Assert.Empty(UM_NotificationController.Instance.pending);

        Progress.lastTimeIncLive = Now - 295;
        Run("pause");
        Assert.StartsWith("in 500 s: ", UM_NotificationController.Instance.pending[0]);
    }

    [Fact]
    public void ServerServiceLogsTheBodyOrTheError()
    {
        IWebProxy machineProxy = HttpClient.DefaultProxy;
        // A TcpListener on a free loopback port serves as the HTTP proxy, so the game's request
        // arrives in absolute form and can be checked without the outside network.
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        string requested = null;
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    using TcpClient client = proxy.AcceptTcpClient();
                    var reader = new StreamReader(client.GetStream());
                    requested = reader.ReadLine();
                    // The request headers are skipped up to the blank line before the fixed reply;
                    // its body is 11 bytes, matching Content-Length.
                    while (reader.ReadLine() != "") { }
                    client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 11\r\nConnection: close\r\n\r\nhello piano"));
                }
            }
            catch (SocketException) { }
        }) { IsBackground = true }.Start();
        try
        {
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
            Program.Start();
            WaitForLog("hello piano");
            Assert.Equal("GET http://sampleuser.example/test.txt HTTP/1.1", requested);

            // With the proxy stopped, a fresh start cannot reach it and must log an error instead
            // of the body.
            proxy.Stop();
            Host.Reset();
            Program.Start();
            WaitForLog("ERROR: ");
        }
        finally
        {
            proxy.Stop();
            // DefaultProxy is shared by the whole process, so it is put back even when an
            // assertion fails.
            HttpClient.DefaultProxy = machineProxy;
        }
    }

    void WaitForLog(string text)
    {
        // The request finishes on another thread, so this sleeps up to 500 × 10 ms in real time
        // and runs a frame each round, letting the game notice the answer and log it.
        for (int i = 0; i < 500 && !log.ToString().Contains(text); i++)
        {
            Thread.Sleep(10);
            Run("wait 0.02");
        }
        Assert.Contains(text, log.ToString());
    }
}
