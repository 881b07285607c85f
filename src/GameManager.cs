using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public RowGroup rowPrefab;
    public Transform touchAnim;
    public float speed;
    public Transform rowContainer;
    public GameOverManager gameOverManager;

    public bool startMove;
    public bool isEndlessRun;

    private float bottomEdge;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GameProgress.Instance.currentScore = 0;
        GameProgress.Instance.currentStar = 0;

        // Rows are stacked from the bottom edge of the screen to above its top; the first is the
        // START row and each next one follows the chart. A row's pivot is its bottom.
        Camera view = Camera.main;
        bottomEdge = view.transform.position.y - view.orthographicSize;
        float topEdge = bottomEdge + 2 * view.orthographicSize;
        RowGroup lastRow = null;
        for (float y = bottomEdge; y < topEdge; y += lastRow.keyGroup.localScale.y)
        {
            RowGroup row = Instantiate(rowPrefab);
            row.transform.SetParent(rowContainer);
            row.transform.position = new Vector3(0, y, 0);
            row.EnableKey(lastRow == null ? RowGroup.RowType.START : SoundManager.instance.GetRowTypeForCurrentIndex(), lastRow);
            lastRow = row;
        }
    }

    void Update()
    {
        if (!startMove)
            return;

        for (int i = 0; i < rowContainer.childCount; i++)
        {
            Vector3 pos = rowContainer.GetChild(i).position;
            pos.y -= speed * Time.deltaTime;
            rowContainer.GetChild(i).position = pos;
        }

        for (int i = 0; i < rowContainer.childCount; i++)
        {
            RowGroup row = rowContainer.GetChild(i).GetComponent<RowGroup>();
            if (!row.IsComplete() && row.transform.position.y <= bottomEdge)
            {
                row.OnSkipError();
                GameOver();
                return;
            }
        }

        // The lowest row, once finished and off the screen, goes on top as the chart's next row and
        // becomes the last sibling, so the siblings stay in the order the rows are played.
        RowGroup lowest = rowContainer.GetChild(0).GetComponent<RowGroup>();
        if (lowest.IsComplete() && lowest.transform.position.y + lowest.keyGroup.localScale.y <= bottomEdge)
        {
            RowGroup top = rowContainer.GetChild(rowContainer.childCount - 1).GetComponent<RowGroup>();
            lowest.transform.position = new Vector3(0, top.transform.position.y + top.keyGroup.localScale.y, 0);
            lowest.EnableKey(SoundManager.instance.GetRowTypeForCurrentIndex(), top);
            lowest.transform.SetAsLastSibling();
        }
    }

    public void StartGame()
    {
        startMove = true;
    }

    public void IncreaseScore(int score)
    {
        GameProgress.Instance.currentScore += score;
        GameUIManager.instance.scoreText.text = GameProgress.Instance.currentScore.ToString();
    }

    public void StartEndlessRun()
    {
        isEndlessRun = true;
    }

    /// <summary>
    /// Keeps the run's score and stars in the song's progress where they are higher, saves, and shows
    /// the game-over panel.
    /// </summary>
    public void GameOver()
    {
        startMove = false;

        SongProgress progress = SoundManager.instance.currentSong.songProgress;
        if (GameProgress.Instance.currentScore > progress.bestScore)
            progress.bestScore = GameProgress.Instance.currentScore;
        if (GameProgress.Instance.currentStar > progress.numStar)
            progress.numStar = GameProgress.Instance.currentStar;
        GameProgress.Instance.SaveGameProgress();

        gameOverManager.scoreText.text = GameProgress.Instance.currentScore.ToString();
        gameOverManager.bestScoreText.text = progress.bestScore.ToString();
        gameOverManager.gameObject.SetActive(true);
    }

    /// <summary>
    /// Marks the keys left on the first unfinished row; a tap on one starts the rows again.
    /// </summary>
    public void Revive()
    {
        for (int i = 0; i < rowContainer.childCount; i++)
        {
            RowGroup row = rowContainer.GetChild(i).GetComponent<RowGroup>();
            if (!row.IsComplete())
            {
                foreach (int index in row.listIndexRemain)
                    row.keys[index].SetType(Key.KeyType.REVIVE);
                return;
            }
        }
    }
}
