/*
 * Drives one tappable tile of a row. SetType recolours the sprite and places the row's long-note
 * markers or the start label. For long notes, StartTouchLong starts a fill that Update grows each
 * frame while the touch is held, and the fill awards score once it reaches the tile's height. The
 * row's RowGroup is always reached two levels up the transform hierarchy, so a tile must sit under
 * a child of a RowGroup object.
 */
using DG.Tweening;
using UnityEngine;

public class Key : MonoBehaviour
{
    public SpriteRenderer graLongEffect;
    /// <summary>
    /// longEffect is the fill that grows upward during a held long note; its localScale.y is the
    /// filled height.
    /// </summary>
    public SpriteRenderer longEffect;

    public static Color StartColor = new Color(100 / 255f, 172 / 255f, 203 / 255f);
    public static Color NormalColor = Color.black;
    public static Color ErrorColor = new Color(0.927f, 86 / 255f, 86 / 255f);
    public static Color LongColor = new Color(74 / 255f, 0.72f, 1f);

    /// <summary>
    /// The colour a FLASH tween restores when it finishes; RED sets it to clear, so a flashing
    /// error tile ends invisible.
    /// </summary>
    private Color lastColor;
    public int column;

    /// <summary>
    /// Shows or hides the first child and paints the tile blue when starred, black otherwise.
    /// </summary>
    public void SetStar(bool isStar)
    {
        transform.GetChild(0).gameObject.SetActive(isStar);
        this.GetComponent<SpriteRenderer>().color = isStar ? new Color(35 / 255f, 161 / 255f, 0.97f, 1f) : Color.black;
    }

    /// <summary>
    /// Returns the long-note visuals to idle: the top marker and fill are hidden, the fill's scale
    /// is reset to one unit taller than the prefab's first long-group child, and any held touch
    /// stops.
    /// </summary>
    public void ResetLongEffect()
    {
        transform.parent.parent.GetComponent<RowGroup>().longTop.GetComponent<SpriteRenderer>().color = Color.clear;

        Vector3 localScale = GameManager.Instance.rowPrefab.longGroup.GetChild(0).localScale;
        localScale.y += 1f;
        longEffect.transform.localScale = localScale;
        longEffect.color = Color.clear;
        graLongEffect.color = Color.clear;
        // Only row types that come after LONG8 in the enum have their dot and line hidden here.
        if (transform.parent.parent.GetComponent<RowGroup>().rowType > RowGroup.RowType.LONG8)
        {
            transform.parent.parent.GetComponent<RowGroup>().dotLong.color = Color.clear;
            transform.parent.parent.GetComponent<RowGroup>().lineLong.color = Color.clear;
        }
        startTouch = false;
    }


    public void SetType(KeyType type)
    {
        // Any running colour tween, such as an earlier FLASH, is killed first so its completion
        // can't overwrite the colour set below.
        DOTween.Kill(this.GetComponent<SpriteRenderer>());

        // Starting from the current colour lets DONE keep the hue and only lower alpha, and lets
        // REVIVE and FLASH leave the colour as it is.
        Color color = this.GetComponent<SpriteRenderer>().color;

        switch (type)
        {
            case KeyType.LONG:
                lastColor = LongColor;
                color = LongColor;


                graLongEffect.color = Color.black;

                transform.parent.parent.GetComponent<RowGroup>().dotLong.color = Color.white;
                transform.parent.parent.GetComponent<RowGroup>().lineLong.color = Color.white;

                // The dot and line are placed 1.5 units above the tile's pivot, and the line's
                // height is half the parent's y scale; a parent scale of 4 gives a line scale of
                // 2.
                Vector3 position = transform.position;
                position.y += 1.5f;
                transform.parent.parent.GetComponent<RowGroup>().dotLong.transform.position = position;
                transform.parent.parent.GetComponent<RowGroup>().lineLong.transform.position = position;

                Vector3 localScale = Vector3.one;
                localScale.y = transform.parent.localScale.y / 2;
                transform.parent.parent.GetComponent<RowGroup>().lineLong.transform.localScale = localScale;

                break;

            case KeyType.BLACK:
                lastColor = NormalColor;
                color = NormalColor;

                break;

            case KeyType.RED:
                lastColor = Color.clear;

                color = ErrorColor;

                break;

            // The start label sits half the parent's y scale above the tile here; REVIVE below
            // uses a quarter and keeps the tile's colour.
            case KeyType.START:
                GameUIManager.instance.startText.gameObject.SetActive(true);
                Vector3 pos = transform.position;
                pos.y += transform.parent.localScale.y / 2;
                GameUIManager.instance.startText.position = pos;
                color = StartColor;
                break;


            case KeyType.REVIVE:
                GameUIManager.instance.startText.gameObject.SetActive(true);
                Vector3 pos1 = transform.position;
                pos1.y += transform.parent.localScale.y / 4;
                GameUIManager.instance.startText.position = pos1;
                break;


            case KeyType.DONE:
                color.a = 0.3f;
                break;

            case KeyType.HIDE:
                color = Color.clear;

                break;


            // Fades alpha to 0 over 0.4 s and back for 6 yoyo loops, three fade cycles or about
            // 2.4 s, then restores lastColor.
            case KeyType.FLASH:

                Color fadeColor = this.GetComponent<SpriteRenderer>().color;
                fadeColor.a = 0;
                this.GetComponent<SpriteRenderer>().DOColor(fadeColor, .4f)
                .SetLoops(6, LoopType.Yoyo).OnComplete(() =>
                {
                    this.GetComponent<SpriteRenderer>().color = lastColor;
                });
                break;

        }

        // For FLASH this reassigns the unchanged colour, and the tween started above then takes
        // over.
        this.GetComponent<SpriteRenderer>().color = color;
    }

    public enum KeyType
    {
        REVIVE, START, BLACK, RED, FLASH, DONE, HIDE, LONG
    }






    /// <summary>
    /// True while a long note is held; StartTouchLong sets it, and a release, completion or
    /// ResetLongEffect clears it.
    /// </summary>
    bool startTouch;
    /// <summary>
    /// Shows the fill and top marker, then restarts the touch animation by turning its object off
    /// and on before moving it 0.1 above the fill's top.
    /// </summary>
    public void StartTouchLong()
    {
        longEffect.color = Color.white;
        transform.parent.parent.GetComponent<RowGroup>().longTop.GetComponent<SpriteRenderer>().color = Color.white;

        startTouch = true;

        GameManager.Instance.touchAnim.gameObject.SetActive(false);
        GameManager.Instance.touchAnim.gameObject.SetActive(true);
        Vector3 pos = longEffect.transform.position;
        pos.y += longEffect.transform.localScale.y + 0.1f;
        GameManager.Instance.touchAnim.position = pos;
    }

    void Update()
    {
        // A release of the primary button anywhere ends the fill, not only a release over this
        // tile.
        if (Input.GetMouseButtonUp(0))
        {
            startTouch = false;
        }
        if (startTouch)
        {
            Vector3 scale = longEffect.transform.localScale;
            // The fill grows by the game speed per second, so its height keeps pace with the
            // scrolling rows.
            scale.y += GameManager.Instance.speed * Time.deltaTime;
            // The fill counts as complete within 0.25 of the parent height and is snapped to the
            // full height. With a parent y scale of 6, the score rises by 2 (6/2−1) and the
            // perfect popup is given 3.
            if (scale.y + 0.25f >= transform.parent.localScale.y)
            {
                transform.parent.parent.GetComponent<RowGroup>().longTop.GetComponent<SpriteRenderer>().color = Color.clear;

                scale.y = transform.parent.localScale.y;

                GameManager.Instance.IncreaseScore((int)transform.parent.localScale.y / 2 - 1);

                Vector3 posPerfect = transform.position;
                posPerfect.y += transform.parent.localScale.y - 0.3f;
                GameUIManager.instance.perfectScore.transform.position = posPerfect;
                GameUIManager.instance.ShowPerfectScore((int)transform.parent.localScale.y / 2);

                startTouch = false;
            }

            longEffect.transform.localScale = scale;

            // The top marker is moved to the fill's tip every frame while the touch is held.
            Vector3 posLongTop = longEffect.transform.position;
            posLongTop.y += scale.y;
            transform.parent.parent.GetComponent<RowGroup>().longTop.position = posLongTop;

        }
    }
}
