/*
 * Plays an animated leaderboard reel. Start plays the attached audio, fills the grid with five
 * blurred rows, and Update scrolls the view upward at ScrollSpeed, recycling rows each time the
 * view passes a height threshold. After 2.15 seconds a delayed action sets stop, adds four rows
 * below the last blurred one and centers the view on the third of them. From then on Update no
 * longer scrolls; past the threshold it only rotates objs while its last row is active. objs keeps
 * the rows in reel order, with index 0 as the row recycled next.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderBoardsGUI : InOutWindowGUI
{
    public UIScrollView scrollView;
    public LeaderBoardItemGUI scrollItemPrefab;
    public LeaderBoardItemGUI scrollItemPrefabSmall;
    public LeaderBoardItemGUI scrollItemPrefabBlur;
    public UIGrid grid;
    public float ScrollSpeed;

    /// <summary>
    /// Local y of the scroll view, read after the grid is laid out; Update measures scroll distance
    /// from it.
    /// </summary>
    private float firstOffset;

    /// <summary>
    /// Set once by the delayed action in Start; it ends scrolling and row repositioning in Update.
    /// </summary>
    private bool stop;
    public List<LeaderBoardItemGUI> objs = new List<LeaderBoardItemGUI>();

    private string[] Names = { "Alex Stone", "Nora Vale", "Ben Carver", "Lola Pinto", "Max Ridley", };

    public void Start()
    {
        GetComponent<AudioSource>().Play();

        for (int i = 0; i < 5; i++)
        {
            LeaderBoardItemGUI go = grid.InstantiateChild(scrollItemPrefabBlur, grid.transform, false) as LeaderBoardItemGUI;
            go.transform.localScale = scrollItemPrefabBlur.transform.localScale;
            go.name = i.ToString();
            // Each blurred row shows its name twice on two lines, and its high score is hidden
            // through alpha.
            go.PlayerName.text = Names[i] + "\n" + Names[i];
            go.HighScore.alpha = 0;

            objs.Add(go);
        }

        // The layout must happen before firstOffset is read so the baseline matches the positioned
        // rows.
        grid.Reposition();

        firstOffset = scrollView.transform.localPosition.y;

        this.DelayAction(2.15f, () =>
        {
            stop = true;

            Vector3 firstPos = objs[objs.Count - 1].transform.localPosition;
            // Starts half a cell below the last blurred row, and the loop subtracts a full cell
            // before each placement, so with cellHeight 100 the new rows sit 150, 250, 350 and 450
            // below it.
            firstPos -= new Vector3(0, grid.cellHeight / 2);

            GameObject[] itms = new GameObject[4];
            for (int i = 0; i < itms.Length; ++i)
            {
                firstPos -= new Vector3(0, grid.cellHeight);
                LeaderBoardItemGUI p = scrollItemPrefabSmall;
                // Only the third added row uses the full-size prefab; the others are small, and
                // this row is the one centered on.
                if (i == 2)
                    p = scrollItemPrefab;
                LeaderBoardItemGUI go = grid.InstantiateChild(p, grid.transform, false) as LeaderBoardItemGUI;
                go.transform.localPosition = firstPos;
                go.transform.localScale = p.transform.localScale;
                itms[i] = go.gameObject;
            }

            scrollView.GetComponent<UICenterOnChild>().CenterOn(itms[2].transform);
        });
    }

    public void Update()
    {
        // Fires once the view has risen more than one cell plus 50 units; with firstOffset 0 and
        // cellHeight 100 that is above 150.
        if (scrollView.transform.localPosition.y > firstOffset + grid.cellHeight + 50)
        {
            if (stop)
            {
                // After stopping, the first row is hidden and moved to the end of the list only
                // while the last row is still active.
                if (objs[objs.Count - 1].gameObject.activeSelf)
                {
                    objs[0].gameObject.SetActive(false);

                    LeaderBoardItemGUI f = objs[0];
                    for (int i = 0; i < objs.Count - 1; i++)
                    {
                        objs[i] = objs[i + 1];
                    }
                    objs[objs.Count - 1] = f;
                }

            }
            else
            {

                // Moving the view down one cell cancels the scroll, and each row takes the
                // position of the row before it while row 0 takes the last row's position, which
                // keeps the reel continuous.
                scrollView.MoveRelative(new Vector3(0, -grid.cellHeight));
                Vector3 firstPos = objs[objs.Count - 1].transform.localPosition;
                for (int i = objs.Count - 1; i > 0; i--)
                {
                    objs[i].transform.localPosition = objs[i - 1].transform.localPosition;
                }

                objs[0].transform.localPosition = firstPos;

                // Rotates the list left so the recycled row becomes the last entry.
                LeaderBoardItemGUI f = objs[0];
                for (int i = 0; i < objs.Count - 1; i++)
                {
                    objs[i] = objs[i + 1];
                }

                // Gives the recycled row a random score of 0 to 9999 and a number of 0 to 999; the
                // score is then shown twice on two lines.
                f.PlayerScore.text = ((int)(Random.value * 10000)).ToString();
                f.PlayerNum.text = ((int)(Random.value * 1000)).ToString();
                f.PlayerScore.text = f.PlayerScore.text + "\n" + f.PlayerScore.text;

                objs[objs.Count - 1] = f;
            }

        }

        if (stop)
        {
            return;
        }


        scrollView.MoveRelative(Time.deltaTime * Vector3.up * ScrollSpeed);
    }
}
