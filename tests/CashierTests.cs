/*
 * Runs the checkout scene: basket items are dragged over a trigger-collider scanner, each scan
 * adds the item's price to the label, and after the last scan the register opens and the next
 * customer comes in. The public constructor uses a basket priced 100 and 250. The private one
 * builds the same scene with any prices and can make the first item a surprise item; two tests
 * create such an extra instance, whose constructor calls World.Reset again. Both customers share
 * one CashierCustomer, so the second round has the same basket. Tests step frames until states
 * change, then read the label, poses, selector names, animator states and sound counts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G05 Cashier: drag every item of the customer's basket over the scanner; the register totals them.</summary>
public class CashierTests
{
    readonly CashierStateManager sm;
    readonly TSCashierShape shape;
    readonly CashierRobot robot;
    static readonly Vector3 ScannerPos = new Vector3(4, -2, 0), RegiPos = new Vector3(7, 1, 0), RobotPos = new Vector3(4, 0.5f, 0);

    /// <summary>
    /// Inactive object with a 1.5 by 1.5 collider at the given position, so taps and drags there
    /// can hit it.
    /// </summary>
    static GameObject Touchable(string name, Vector3 pos, params System.Type[] types)
    {
        var go = World.Inactive(name, null, types);
        go.transform.position = pos;
        go.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
        return go;
    }

    /// <summary>
    /// Each name becomes one sequence holding a single sprite object created at the parent's
    /// position and then parented to it; Pose and the regi check compare against these names.
    /// </summary>
    static SequencialObjectController Soc(GameObject go, params string[] names)
    {
        var soc = go.AddComponent<SequencialObjectController>();
        soc.seqObjList = names.Select(n => new SequencialObject
        {
            name = n, objList = new[] { World.Make(n, go.transform.position, typeof(SpriteRenderer)) }
        }).ToArray();
        foreach (var s in soc.seqObjList) s.objList[0].transform.SetParent(go.transform);
        return soc;
    }

    static GameObject Item(Transform basket, string name, float x, int price, bool surprise)
    {
        var go = World.Inactive(name, basket, surprise ? typeof(TSCashierItemSurprise) : typeof(TSCashierItem), typeof(SpriteRenderer));
        go.transform.localPosition = new Vector3(x, 0, 0);
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Rigidbody2D>().gravityScale = 0;
        // Only the surprise item gets a drag threshold, of 0.5.
        if (surprise) go.AddComponent<TSDragableThreshold>().Set("thresholdDistance", 0.5f);
        // Each item's clip is named after the item, so Played("item0") counts that item's sound.
        go.GetComponent<TSCashierItem>().Set("isSurpriseItem", surprise).Set("clip", AudioClip.Create(name, 4410, 1, 44100, false)).price = price;
        go.SetActive(true);
        return go;
    }

    public CashierTests() : this(false, 100, 250) { }

    /// <summary>Two customers with the same basket of items at these prices (the first a surprise item if asked).</summary>
    CashierTests(bool surprise, params int[] prices)
    {
        World.Reset();
        Random.InitState(5);
        World.Camera2D();
        World.Audio();

        var shapeGo = Touchable("shape", new Vector3(-6, 2, 0), typeof(EaserMove), typeof(TSCashierShape));
        Soc(shapeGo, "greet", "regi", "surprise1", "surprise2", "typing", "attack", "appear", "normal", "nose");
        shapeGo.GetComponent<TSCashierShape>().Set("nose", World.Make("nose", new Vector3(-6, 1.5f, 0)))
            .Set("nosePrefab", EngineHost.MakePrefab(World.Inactive("nosePrefab")));
        var regi = Touchable("regi", RegiPos, typeof(TSCashierRegi));
        Soc(regi, "recOut");
        regi.GetComponent<TSCashierRegi>().Set("trayAnim", World.Make("tray", RegiPos, typeof(Animator)).GetComponent<Animator>())
            .Set("typeClip", AudioClip.Create("type", 4410, 1, 44100, false));
        var robotGo = Touchable("robot", RobotPos, typeof(SpriteRenderer), typeof(CashierRobot));
        robotGo.AddComponent<Rigidbody2D>().gravityScale = 0;
        robot = robotGo.GetComponent<CashierRobot>().Set("robotSound", AudioClip.Create("robot", 44100, 1, 44100, false));
        // The robot starts marked as scanned, and Items filters it out of the item list.
        robot.isScaned = true;
        var scanner = Touchable("scanner", ScannerPos, typeof(TSCashierScanner));
        // As a trigger, the scanner lets items pass over it instead of pushing them away.
        scanner.GetComponent<BoxCollider2D>().isTrigger = true;
        Soc(scanner, "open", "close", "normal");
        scanner.GetComponent<TSCashierScanner>().Set("robot", robot).Set("robotDefPos", World.Make("robotDefPos", RobotPos).transform);

        var basket = World.Inactive("basket", null, typeof(EaserMove));
        // Item i sits at local x 2i − 1, so two items sit at −1 and 1; only item 0 can be the
        // surprise item.
        for (int i = 0; i < prices.Length; i++) Item(basket.transform, "item" + i, 2f * i - 1, prices[i], surprise && i == 0);
        var chara = World.Inactive("chara", null, typeof(EaserMove));
        var poses = chara.AddComponent<ActiveObjectSelector>();
        poses.objArray = new[] { "normal", "side", "surprise" }.Select(n => World.Make(n, Vector3.zero)).ToArray();
        foreach (var p in poses.objArray) p.transform.SetParent(chara.transform);
        var customer = new CashierCustomer { baskets = new[] { EngineHost.MakePrefab(basket) }, chara = EngineHost.MakePrefab(chara) };
        var scanLine = EngineHost.MakePrefab(World.Inactive("scanLine", null, typeof(PositionFollower), typeof(SpriteMask)));

        var go = World.Inactive("CashierStateManager", null, typeof(CashierStateManager));
        sm = go.GetComponent<CashierStateManager>();
        // The same customer is used twice, so both rounds use one basket prefab and one character
        // prefab.
        sm.costomerArray = new[] { customer, customer };
        sm.basketTgt = World.Make("basketTgt", new Vector3(-2, -2, 0)).transform;
        sm.charaTgt = World.Make("charaTgt", new Vector3(0, 3, 0)).transform;
        sm.priceLabel = World.Make("priceLabel", new Vector3(0, 4, 0), typeof(TextMesh)).GetComponent<TextMesh>();
        sm.scanLine = scanLine;
        // Everything is activated together, after all fields are set.
        foreach (var o in new[] { shapeGo, regi, robotGo, scanner, go }) o.SetActive(true);
        shape = shapeGo.GetComponent<TSCashierShape>();
    }

    /// <summary>
    /// Sorted by name, so by default items[0] is item0 (price 100) and items[1] is item1 (250).
    /// </summary>
    TSCashierItem[] Items { get { return Object.FindObjectsOfType<TSCashierItem>().Where(i => i != robot).OrderBy(i => i.name).ToArray(); } }
    string Label { get { return sm.priceLabel.text; } }
    string Pose { get { return shape.soc.curSeqObj.name; } }
    int Played(string name) { return EngineHost.PlayedSounds.Count(s => s == name); }
    /// <summary>
    /// Reads the regi's trayAnim and checks the name of its current state on layer 0.
    /// </summary>
    static bool TrayIs(string state) { return Object.FindObjectOfType<TSCashierRegi>().Get<Animator>("trayAnim").GetCurrentAnimatorStateInfo(0).IsName(state); }

    void WaitForScan() { Assert.True(World.StepUntil(() => sm.state == CashierStateManager.SceneState.SCAN, 200)); }

    /// <summary>Presses on the item, drags it onto the scanner, holds it there until it scans, lets go.</summary>
    static void Scan(TSCashierItem item)
    {
        EngineHost.PressAt(0, item.transform.position);
        EngineHost.Step();
        // Each step aims from the item's current position, so the last step (i = 10) puts the
        // finger exactly on ScannerPos even if the item lags behind.
        for (int i = 1; i <= 10; i++) { var p = item.transform.position; EngineHost.MoveTo(0, p + (ScannerPos - p) * (i / 10f)); EngineHost.Step(); }
        // Waits up to 60 frames without asserting; whether the item was scanned is checked only
        // after the release.
        World.StepUntil(() => item.isScaned, 60);
        EngineHost.ReleasePointer(0);
        EngineHost.Step();
        Assert.True(item.isScaned, item.name + " scanned");
    }

    static void Taps(Vector3 pos, int count) { for (int i = 0; i < count; i++) EngineHost.Tap(pos); }

    [Fact]
    public void ScanningEveryItemTotalsThePricesAndTheNextCustomerComes()
    {
        WaitForScan();
        // The label is right-aligned in eight characters, so 0 shows as seven spaces and then 0.
        Assert.Equal("       0", Label);
        Assert.Equal(1, Played("Cashier/_NA/irassyaimase"));
        var items = Items;
        Assert.Equal(2, items.Length);

        Scan(items[0]);
        // 100 after the first item, and 350 (100 + 250) after the second, which also ends the
        // round.
        Assert.Equal("     100", Label);
        Assert.Equal(CashierStateManager.SceneState.SCAN, sm.state);
        Assert.Equal("regi", Pose);
        Scan(items[1]);
        Assert.Equal("     350", Label);
        Assert.Equal(CashierStateManager.SceneState.RESULT, sm.state);
        Assert.Equal(2, Played("Cashier/beep"));
        // Each item's own clip has played once within 0.3 s.
        EngineHost.StepSeconds(0.3f);
        Assert.Equal(new[] { 1, 1 }, new[] { Played("item0"), Played("item1") });

        Assert.Equal(1, Played("Cashier/register_open"));
        Assert.True(TrayIs("open"));
        Assert.Equal("recOut", Object.FindObjectOfType<TSCashierRegi>().GetComponent<SequencialObjectController>().curSeqObj.name);
        Assert.True(World.StepUntil(() => sm.state == CashierStateManager.SceneState.SETTING, 200));
        Assert.Equal("greet", Pose);
        Assert.False(items[0], "the basket leaves with its items");
        WaitForScan();
        // curCostomerIndex 1 is the second, identical customer.
        Assert.Equal(1, sm.curCostomerIndex);
        Assert.Equal("       0", Label);
        Assert.Equal(2, Items.Length);
    }

    [Fact]
    public void DraggingTheSurpriseItemStartlesCustomerAndClerk()
    {
        // A fresh scene whose basket holds one surprise item priced 300.
        var t = new CashierTests(true, 300);
        t.WaitForScan();
        var item = t.Items.Single();
        var chara = Object.FindObjectsOfType<ActiveObjectSelector>().Single();
        Assert.Equal("normal", chara.curObj.name);

        Scan(item);
        Assert.Equal("surprise", chara.curObj.name);
        Assert.Equal("surprise1", t.Pose);
        // The surprise voice clip is counted twice after the scan.
        Assert.Equal(2, Played("Cashier/_NA/gege"));
        Assert.Equal("     300", t.Label);
        Assert.Equal(CashierStateManager.SceneState.RESULT, t.sm.state);
        Assert.True(t.sm.isSurprised);
        // isSurprised clears again within ten frames.
        EngineHost.Step(10);
        Assert.False(t.sm.isSurprised);
    }

    [Fact]
    public void RegisterAndScannerGagsDoNotHoldUpTheRoundAndTheTotalStopsAt999999()
    {
        // 999990 + 50 = 1000040, yet the label ends at " 999,999", so the shown total stops there
        // and is written with a thousands separator.
        var t = new CashierTests(false, 999990, 50);
        t.WaitForScan();
        // Two regi taps give the typing pose without a crash; the third switches the tray to crash
        // and the clerk to attack.
        Taps(RegiPos, 2);
        Assert.Equal("typing", t.Pose);
        Assert.False(TrayIs("crash"));
        EngineHost.Tap(RegiPos);
        Assert.True(TrayIs("crash"));
        Assert.Equal("attack", t.Pose);
        EngineHost.Step();
        Assert.Equal("attack", t.Pose);
        // Within 300 frames the clerk is back to "normal" and within 0.01 of its start at (−6, 2).
        Assert.True(World.StepUntil(() => t.Pose == "normal", 300), "the clerk bounces back");
        Assert.True(Vector3.Distance(new Vector3(-6, 2, 0), t.shape.transform.position) < 0.01f);

        // The robot stays hidden until three scanner taps; then the clerk shows surprise2, the
        // robot appears within 30 frames with one robot sound, and the scanner stays FLYING until
        // the robot is tapped.
        Assert.False(t.robot.GetComponent<Renderer>().enabled);
        Taps(ScannerPos, 3);
        Assert.Equal("surprise2", t.Pose);
        Assert.True(World.StepUntil(() => t.robot.GetComponent<Renderer>().enabled, 30), "the robot pops out");
        Assert.Equal(1, Played("robot"));
        var scanner = Object.FindObjectOfType<TSCashierScanner>();
        Assert.Equal(TSCashierScanner.ClassState.FLYING, scanner.state);
        EngineHost.Tap(t.robot.transform.position);
        Assert.Equal(TSCashierScanner.ClassState.NORMAL, scanner.state);

        // The gags above do not stop the round: both items still scan and the round reaches
        // RESULT.
        foreach (var item in t.Items) Scan(item);
        Assert.Equal(" 999,999", t.Label);
        Assert.Equal(CashierStateManager.SceneState.RESULT, t.sm.state);
    }
}
