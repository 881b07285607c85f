/*
 * Runs one row of four columns in a tap-the-tiles game. EnableKey picks the active columns for a
 * row type, avoiding those used by the previous row, scales the key group for long rows and sets
 * each key's type. listIndexEnabled keeps the picked columns and listIndexRemain those not yet
 * tapped. OnTouch maps a screen point to a column: a tap on a remaining column scores and marks
 * it, while a miss after play has begun ends the game. Rows must be cleared in sibling order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RowGroup : MonoBehaviour
{
    public enum RowType
    {
        /// <summary>
        /// START, ONE, TWO and NONE use large values so that every LONGn, whose value is its height
        /// in key units, compares below them; OnTouch relies on this.
        /// </summary>
        NONE = 999, START = 998, ONE = 997, TWO = 996,
        LONG2 = 2,LONG3 = 3, LONG4 = 4, LONG5 = 5, LONG6 = 6, LONG7 = 7, LONG8 = 8
    }

    public Transform keyGroup;
    public Transform touchZone;
	public Transform longGroup;
	public SpriteRenderer dotLong;
	public SpriteRenderer lineLong;
	public Transform longTop;


    public Key[] keys;
    /// <summary>
    /// Columns chosen by the last EnableKey call; the next row reads this list to avoid repeating
    /// them.
    /// </summary>
    public List<int> listIndexEnabled;
    /// <summary>
    /// Enabled columns still waiting for a tap; the row counts as complete when this list is empty.
    /// </summary>
    public List<int> listIndexRemain;

    public RowType rowType;

    void Awake()
    {
        listIndexEnabled = new List<int>();
        listIndexRemain = new List<int>();
    }

    public void EnableKey(RowType rowType, RowGroup lastRow)
    {
		// NONE hides every key and empties the remaining list, so the row counts as complete and
		// does not block later rows.
		if(rowType == RowType.NONE) {
			listIndexRemain.Clear ();
			for (var i=0;i<keys.Length;i++) {
				keys[i].ResetLongEffect ();
				keys [i].GetComponent<Key> ().SetType (Key.KeyType.HIDE);
			}
			return;
		}

        touchZone.gameObject.SetActive(true);
        this.rowType = rowType;

        // With int arguments the upper bound is excluded, giving a column from 0 to 3.
        int randomIndex =  UnityEngine.Random.Range(0, 4);
        int enabledIndex = -1;
        if(lastRow!=null ) {
            foreach (int lastIndex in lastRow.listIndexEnabled)
            {
                // Shifts the pick one column right, wrapping, when it matches a column of the
                // previous row, or for a TWO row when its partner column would. For example, if
                // the previous row used 1 and the pick is 1, the pick becomes 2.
                if (randomIndex == lastIndex || ((randomIndex + 2) % 4 == lastIndex &&  rowType == RowType.TWO))
                {
                    randomIndex = (randomIndex + 1) % 4;
                }
            }
        }

        listIndexEnabled.Clear();
        listIndexEnabled.Add(randomIndex);
        switch (rowType)
        {
			
		case RowType.ONE:
		case RowType.START:
			// Resets the key group to the prefab scale, undoing any stretch left from a long row.
			keyGroup.localScale = GameManager.Instance.rowPrefab.keyGroup.localScale;
			enabledIndex = randomIndex;
			break;
		case RowType.LONG2:
		case RowType.LONG3:
		case RowType.LONG4:
		case RowType.LONG5:
		case RowType.LONG6:
		case RowType.LONG7:
		case RowType.LONG8:
			enabledIndex = randomIndex;
			Vector3 scl = GameManager.Instance.rowPrefab.keyGroup.localScale;
			// Stretches the height by the enum value; LONG3 makes the key group three times the
			// prefab height.
			scl.y*= (int)rowType;
			keyGroup.localScale = scl;
			break;
		case RowType.TWO:
			keyGroup.localScale = GameManager.Instance.rowPrefab.keyGroup.localScale;
			// A TWO row also enables the column two away: a pick of 1 adds 3, and a pick of 2 adds
			// 0.
			enabledIndex = (randomIndex + 2) % 4;
			listIndexEnabled.Add(enabledIndex);
			break;
            default:
                break;
        }

        for (int i = 0; i < keys.Length; i++)
        {
			keys [i].ResetLongEffect ();
            // For single-key rows enabledIndex equals randomIndex, so one key shows; a TWO row
            // shows both.
            if (i == enabledIndex || i == randomIndex)
            {
                if (rowType == RowType.START)
                {
                    keys[i].GetComponent<Key>().SetType(Key.KeyType.START);
                }
                else if (rowType == RowType.ONE || rowType == RowType.TWO)
                {
                    keys[i].GetComponent<Key>().SetType(Key.KeyType.BLACK);
                }
				else
				{
					keys[i].GetComponent<Key>().SetType(Key.KeyType.LONG);
				}
            }
            else
            {
                keys[i].GetComponent<Key>().SetType(Key.KeyType.HIDE);
            }
        }

        listIndexRemain.Clear();
        // Every enabled column starts out untapped.
        listIndexRemain.AddRange(listIndexEnabled);
    }

    public void OnClick()
    {
        OnTouch(Input.mousePosition);
    }

    public void OnTouch(Vector2 touchPos)
    {
        int touchIndex = PosToIndex(touchPos);
        Debug.Log(touchIndex);
        if (listIndexRemain.Contains(touchIndex))
        {
            if (rowType == RowType.START)
            {
                GameManager.Instance.StartGame();
                GameUIManager.instance.startText.gameObject.SetActive(false);
            }
            else
            {
                // Taps are ignored until every row before this one among its siblings is complete.
                if(!CheckPreviousAllRowDone())
                {
                    return;
                }

                // Before movement starts, a tap starts the game only while the start prompt is
                // visible; otherwise the tap is ignored.
                if (!GameManager.Instance.startMove && GameUIManager.instance.startText.gameObject.activeSelf)
                {
                    GameManager.Instance.StartGame();
                    GameUIManager.instance.startText.gameObject.SetActive(false);
                }
                else if (!GameManager.Instance.startMove)
                {
                    return;
                }
            }

            // Checked before the tapped column is removed, so each tap on a remaining column
            // scores a point, including both taps of a TWO row.
            if (rowType != RowType.START && !IsComplete())
            {
                StartCoroutine(SoundManager.instance.PlayCurrentNote());
                GameManager.Instance.IncreaseScore(1);
            }

            // True only for LONG2 to LONG8, whose values are below 996 to 999.
            if (rowType <= RowType.LONG8)
            {
                keys[touchIndex].StartTouchLong();
            }
            else
            {
                keys[touchIndex].GetComponent<Key>().SetType(Key.KeyType.DONE);
            }
            // Once removed, a repeat tap on this column falls to the miss branch while other
            // columns remain.
            listIndexRemain.Remove(touchIndex);

            if (IsComplete())
            {
                // Turns the touch zone off once every column is tapped, so the row takes no more
                // input.
                touchZone.gameObject.SetActive(false);
            }
        }
        else if (!IsComplete() && GameManager.Instance.startMove)
        {
            keys[touchIndex].GetComponent<Key>().SetType(Key.KeyType.RED);
            keys[touchIndex].GetComponent<Key>().SetType(Key.KeyType.FLASH);

            GameManager.Instance.GameOver();
        }
    }

    /// <summary>
    /// Flashes every column still waiting for a tap.
    /// </summary>
    public void OnSkipError()
    {
        foreach (int index in listIndexRemain)
        {
            keys[index].GetComponent<Key>().SetType(Key.KeyType.FLASH);
        }
    }

    private bool CheckPreviousAllRowDone()
    {
        // Treats siblings with lower indices as earlier rows; each of them must carry a RowGroup.
        var currentIndex = transform.GetSiblingIndex();
        for (var i = 0; i < currentIndex; i++)
        {
            if(!transform.parent.GetChild(i).GetComponent<RowGroup>().IsComplete())
            {
                return false;
            }
        }
        return true;
    }

    private int PosToIndex(Vector2 pos)
    {
        // Converts the screen point into the touch zone's local space and splits x into bands at
        // -0.25, 0 and 0.25. For example, x = 0.1 gives column 2, and anything from 0.25 up gives
        // column 3.
        float x = touchZone.InverseTransformPoint(Camera.main.ScreenToWorldPoint(pos)).x;
        Debug.Log(x);
        if(x < -0.25f)
        {
            return 0;
        }
        if(x < 0)
        {
            return 1;
        }
        if(x < 0.25f)
        {
            return 2;
        }
        return 3;
    }

    public bool IsComplete()
    {
        return listIndexRemain.Count == 0;
    }
}
