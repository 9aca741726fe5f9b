/*
 * Holds the three rows of parts and reads which combination they show. SetUp shuffles each row so
 * the starting combination is not the answer, lays the parts side by side and gives each the row's
 * wrap length. CheckCurrentId takes, in each row, the part whose rest position is nearest the
 * centre and packs the three IDs into one number. CheckCorrect compares that number with the
 * answer, and Update plays a swipe sound whenever it changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class PainterPartsGroup : MonoBehaviour
{

    private PainterMain main;
    #region Fields
    [SerializeField]
    private List<PainterParts> topPartsList;
    [SerializeField]
    private List<PainterParts> midPartsList;
    [SerializeField]
    private List<PainterParts> botPartsList;
    [SerializeField]
    private float PARTS_WIDTH = 10.0f;
    #endregion
    private int prevID;
    [SerializeField]
    private AudioClip swipeSE;


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        int id = CheckCurrentId();
        if (id != prevID)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(swipeSE);
            prevID = id;
        }
    }

    public void SetUp(int correctId)
    {

        topPartsList.ShuffleList();
        midPartsList.ShuffleList();
        botPartsList.ShuffleList();

        int prevTopId = -1;
        int prevMidId = -1;
        // The first part is laid at x = 0 and so starts in the centre. It must not be the answer,
        // and the middle and bottom starters must also differ from the row above.
        while (topPartsList[0].partID == correctId)
        {
            topPartsList.ShuffleList();
        }
        prevTopId = topPartsList[0].partID;

        while (midPartsList[0].partID == correctId || midPartsList[0].partID == prevTopId)
        {
            midPartsList.ShuffleList();
        }
        prevMidId = midPartsList[0].partID;

        while (botPartsList[0].partID == correctId || botPartsList[0].partID == prevMidId)
        {
            botPartsList.ShuffleList();
        }

        int partsCnt = 0;
        foreach (var parts in topPartsList)
        {
            parts.transform.localPosition = Vector2.right * PARTS_WIDTH * partsCnt;
            // Each row wraps over its part count times PARTS_WIDTH, so 4 parts of width 10 loop
            // every 40 units.
            float loop = PARTS_WIDTH * topPartsList.Count;
            parts.SetUp(loop);
            partsCnt++;
        }

        partsCnt = 0;
        foreach (var parts in midPartsList)
        {
            parts.transform.localPosition = Vector2.right * PARTS_WIDTH * partsCnt;
            float loop = PARTS_WIDTH * midPartsList.Count;
            parts.SetUp(loop);
            partsCnt++;
        }

        partsCnt = 0;
        foreach (var parts in botPartsList)
        {
            parts.transform.localPosition = Vector2.right * PARTS_WIDTH * partsCnt;
            float loop = PARTS_WIDTH * botPartsList.Count;
            parts.SetUp(loop);
            partsCnt++;
        }

        // Seeding prevID here stops the new layout itself from playing the swipe sound.
        prevID = CheckCurrentId();

    }

    public int CheckCurrentId()
    {

        int ans = 0;


        PainterParts ansParts = null;
        float ansDis = 10000;
        foreach (var top in topPartsList)
        {
            float tgtDis = Mathf.Abs(top.GetSnapTgt());
            if (tgtDis < ansDis)
            {
                ansDis = tgtDis;
                ansParts = top;

            }
        }

        // Top, middle and bottom IDs become the hundreds, tens and units digits, so 3, 7 and 2
        // give 372; the digits stay apart only for IDs from 0 to 9.
        ans += 100 * ansParts.partID;


        ansDis = 10000;
        foreach (var mid in midPartsList)
        {
            float tgtDis = Mathf.Abs(mid.GetSnapTgt());
            if (tgtDis < ansDis)
            {
                ansDis = tgtDis;
                ansParts = mid;

            }
        }

        ans += 10 * ansParts.partID;

        ansDis = 10000;
        foreach (var bot in botPartsList)
        {
            float tgtDis = Mathf.Abs(bot.GetSnapTgt());
            if (tgtDis < ansDis)
            {
                ansDis = tgtDis;
                ansParts = bot;

            }
        }
        ans += ansParts.partID;


        return ans;

    }

    public bool CheckCorrect(int correctId)
    {
        var cur = CheckCurrentId();

        // A match needs all three rows on the same ID, so ID 4 requires 444.
        return correctId * 111 == cur;
    }

}
