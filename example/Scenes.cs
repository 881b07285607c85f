// Builds what the game's scene and prefab files would hold, each button wired to the handler and
// int argument that the scene gives it. The screen is 400 x 600 pixels over 4 x 6 world units.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Register hands Host one builder for each of the three scene names; Program.Start calls it before
/// loading MainMenu.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("MainMenu", MainMenu);
        Host.RegisterScene("SongList", SongList);
        Host.RegisterScene("Main", MainScene);
    }

    static void MainMenu()
    {
        // The SoundManager object carries its own AudioSource and is given to DontDestroyLoader as
        // its dontDestroyOnLoad object.
        var soundManager = new GameObject("SoundManager");
        soundManager.AddComponent<SoundManager>().audioSource = soundManager.AddComponent<AudioSource>();
        Host.Prefab(soundManager);
        // A null parent leaves the object at the scene's root, since Make sets no parent then.
        Add<DontDestroyLoader>("DontDestroyLoader", null).dontDestroyOnLoad = soundManager;
        Add<ServerService>("ServerService", null);
        // SceneManager.LoadScene only records the scene name, so SongList replaces this scene at
        // the end of the frame, not during the click.
        Button("Play", null, () => SceneManager.LoadScene("SongList"));
    }

    static void SongList()
    {
        SongsManager manager = Add<SongsManager>("SongsManager", null);
        Transform canvas = Make("Canvas", null).transform;

        // This builds the song item template, whose labels start empty; the manager gets it as
        // songItemPrefab.
        SongItem item = new GameObject("SongItem").AddComponent<SongItem>();
        Transform t = item.transform;
        item.gameObject.AddComponent<Image>();
        item.canvasGroup = item.gameObject.AddComponent<CanvasGroup>();
        item.id = Label("Id", t, "");
        item.songName = Label("Name", t, "");
        item.actor = Label("Actor", t, "");
        item.stars = new[] { Add<Image>("Star1", t), Add<Image>("Star2", t), Add<Image>("Star3", t) };
        item.playBtn = Add<Button>("Play", t);
        item.unlockBtn = Add<Button>("Unlock", t);
        // The price label sits under the Unlock button rather than under the item itself.
        item.priceText = Label("Price", item.unlockBtn.transform, "");
        item.lockImg = Make("Lock", t);
        Host.Prefab(item.gameObject);
        manager.songItemPrefab = item;

        // The scroll view leaves room at the bottom for the banner.
        manager.scrollRect = new GameObject("Scroll").AddComponent<RectTransform>();
        manager.scrollRect.SetParent(canvas);
        manager.scrollRect.offsetMin = new Vector2(0, 50);
        // Song entries go under List, inside the scroll view.
        manager.listSong = Make("List", manager.scrollRect).transform;
        manager.livesUI = LivesUI(canvas);
        manager.notesUI = NotesUI(canvas);
        // Back, Lives and Notes pass the ids 0, 2 and 3 that the scene gives them; Random calls
        // PlayRandom with no id.
        Button("Back", canvas, () => manager.OnButtonClick(0));
        Button("Lives", canvas, () => manager.OnButtonClick(2));
        Button("Notes", canvas, () => manager.OnButtonClick(3));
        Button("Random", canvas, manager.PlayRandom);
        manager.liveBuyPanel = LiveBuyPanel(canvas);
        // The note shop gets the same Notes counter that the list screen shows, through its noteUi
        // field.
        manager.noteBuyPanel = NoteBuyPanel(canvas, manager.notesUI);
    }

    static void MainScene()
    {
        Camera camera = Add<Camera>("Main Camera", null);
        // A half-height of 3 makes the view 6 units tall; with the camera's 400 x 600 pixels it is
        // 4 wide, so x runs from -2 to 2 and y from -3 to 3 around the origin.
        camera.orthographicSize = 3;
        camera.transform.localPosition = new Vector3(0, 0, -10);

        GameManager game = Add<GameManager>("GameManager", null);
        game.rowPrefab = RowPrefab();
        game.touchAnim = Make("TouchAnim", null).transform;
        game.touchAnim.gameObject.SetActive(false);
        // GameManager moves each row down by speed times deltaTime each frame: 3 x 1/60 is 0.05
        // units, so a 1-unit row drops its own height in 20 frames.
        game.speed = 3;
        game.rowContainer = Make("Rows", null).transform;

        GameUIManager ui = Add<GameUIManager>("GameUIManager", null);
        ui.startText = Label("StartText", ui.transform, "Start").transform;
        Text perfect = Label("PerfectScore", ui.transform, "");
        // The perfect-score label starts fully transparent, so show leaves it out until its alpha
        // rises.
        perfect.color = Color.clear;
        ui.perfectScore = perfect.gameObject.AddComponent<PerfectScore>();
        ui.scoreText = Label("Score", ui.transform, "0");
        ui.stars = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            ui.stars[i] = Add<Image>("Star" + (i + 1), ui.transform);
            // Unearned stars are half-transparent black; ShowStar turns star n white through index
            // n - 1.
            ui.stars[i].color = new Color(0, 0, 0, 0.5f);
        }

        GameOverManager over = Add<GameOverManager>("GameOverPanel", null);
        Transform panel = over.transform;
        over.scoreText = Label("RunScore", panel, "");
        over.bestScoreText = Label("BestScore", panel, "");
        over.livesUI = LivesUI(panel);
        over.notesUI = NotesUI(panel);
        Button("Home", panel, () => over.OnButtonClick(0));
        Button("Revive", panel, () => over.OnButtonClick(1));
        Button("Lives", panel, () => over.OnButtonClick(2));
        Button("Notes", panel, () => over.OnButtonClick(3));
        over.liveBuyPanel = LiveBuyPanel(panel);
        over.noteBuyPanel = NoteBuyPanel(panel, over.notesUI);
        // The panel is built complete and then deactivated; GameManager reaches it through
        // gameOverManager, and GameOver activates it.
        over.gameObject.SetActive(false);
        game.gameOverManager = over;
    }

    // Four lanes of one unit; the key group's y scale is the row's height.
    static RowGroup RowPrefab()
    {
        RowGroup row = new GameObject("Row").AddComponent<RowGroup>();
        row.keyGroup = Make("KeyGroup", row.transform).transform;
        // Key local positions of -0.375 + 0.25 i, scaled by this group's x of 4, give lane centres
        // of -1.5, -0.5, 0.5 and 1.5, each key 0.25 x 4 = 1 unit wide.
        row.keyGroup.localScale = new Vector3(4, 1, 1);
        row.longGroup = Make("LongGroup", row.transform).transform;
        row.keys = new Key[4];
        for (int i = 0; i < 4; i++)
        {
            Key key = Add<Key>("Key" + i, row.keyGroup);
            key.gameObject.AddComponent<SpriteRenderer>();
            key.column = i;
            key.transform.localPosition = new Vector3(-0.375f + 0.25f * i, 0);
            key.transform.localScale = new Vector3(0.25f, 1, 1);
            // Each key has a Star child that starts hidden.
            Make("Star", key.transform).SetActive(false);
            key.graLongEffect = Add<SpriteRenderer>("GraLongEffect", key.transform);
            // The long effects hang under the unscaled LongGroup instead, so their x of -1.5 + i
            // matches the lane centres directly, and a y scale of 0 gives them no height at first.
            key.longEffect = Add<SpriteRenderer>("LongEffect", row.longGroup);
            key.longEffect.transform.localPosition = new Vector3(-1.5f + i, 0);
            key.longEffect.transform.localScale = new Vector3(1, 0, 1);
            row.keys[i] = key;
        }
        // Under KeyGroup the zone's unit square spans the row's full 4-unit width, which is the
        // area that Program.Press tests in the zone's local space.
        row.touchZone = Make("TouchZone", row.keyGroup).transform;
        row.dotLong = Add<SpriteRenderer>("DotLong", row.transform);
        row.lineLong = Add<SpriteRenderer>("LineLong", row.transform);
        row.longTop = Add<SpriteRenderer>("LongTop", row.transform).transform;
        Host.Prefab(row.gameObject);
        return row;
    }

    static Lives LivesUI(Transform parent)
    {
        Lives lives = Add<Lives>("LivesCounter", parent);
        lives.livesText = Label("LivesText", lives.transform, "");
        lives.timeRestore = Label("TimeRestore", lives.transform, "");
        lives.mainLive = Add<Image>("MainLive", lives.transform).transform;
        lives.lostLive = Add<Image>("LostLive", lives.transform).transform;
        // Only the main counter image shows at first; the lost one starts hidden, as it does in
        // NotesUI.
        lives.lostLive.gameObject.SetActive(false);
        return lives;
    }

    static Notes NotesUI(Transform parent)
    {
        Notes notes = Add<Notes>("NotesCounter", parent);
        notes.notesText = Label("NotesText", notes.transform, "");
        notes.mainNote = Add<Image>("MainNote", notes.transform).transform;
        notes.lostNote = Add<Image>("LostNote", notes.transform).transform;
        notes.lostNote.gameObject.SetActive(false);
        return notes;
    }

    static LiveBuyPanel LiveBuyPanel(Transform parent)
    {
        LiveBuyPanel panel = Add<LiveBuyPanel>("LiveBuyPanel", parent);
        panel.mainPannel = Make("Items", panel.transform).transform;
        // Item 0 is the free lives offer, and the paid ones are 1 to 3.
        panel.freeItem = FreeItem("FreeLives", panel.mainPannel, () => panel.OnItemClick(0));
        for (int i = 1; i <= 3; i++)
        {
            // Each lambda needs its own copy, because the loop variable is shared by every closure
            // made in the loop and would read 4 once the loop ends.
            int index = i;
            Button("BuyLives" + i, panel.mainPannel, () => panel.OnItemClick(index));
        }
        Button("CloseLives", panel.mainPannel, () => panel.OnButtonClick(0));
        panel.gameObject.SetActive(false);
        return panel;
    }

    static NoteBuyPanel NoteBuyPanel(Transform parent, Notes notes)
    {
        NoteBuyPanel panel = Add<NoteBuyPanel>("NoteBuyPanel", parent);
        panel.noteUi = notes;
        panel.mainPannel = Make("Items", panel.transform).transform;
        // Free notes is item 0 and the paid packs are 1 to 4; Close passes 0 to OnButtonClick.
        panel.freeItem = FreeItem("FreeNotes", panel.mainPannel, () => panel.OnItemClick(0));
        for (int i = 1; i <= 4; i++)
        {
            int index = i;
            Button("BuyNotes" + i, panel.mainPannel, () => panel.OnItemClick(index));
        }
        Button("CloseNotes", panel.mainPannel, () => panel.OnButtonClick(0));
        panel.gameObject.SetActive(false);
        return panel;
    }

    static GameObject FreeItem(string name, Transform parent, Action onClick)
    {
        // Only the free items carry a NotificationEffect; the paid buttons are plain.
        NotificationEffect effect = Button(name, parent, onClick).gameObject.AddComponent<NotificationEffect>();
        effect.punch = new Vector3(0, 0.1f);
        effect.time = 0.5f;
        effect.vibrato = 2;
        return effect.gameObject;
    }

    static GameObject Make(string name, Transform parent)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Creates a named object under parent and adds one T to it; Label and Button build on this.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component, new() => Make(name, parent).AddComponent<T>();

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button Button(string name, Transform parent, Action onClick)
    {
        Button button = Add<Button>(name, parent);
        // When onClick is invoked, as Program.Click does, the listeners run in the order they were
        // added.
        button.onClick.AddListener(onClick);
        return button;
    }
}
