/*
 * Each test builds a gas-station scene from inactive prefabs, seeds the random generator and then
 * advances EngineHost frame by frame while checking GasStateManager. Arrive takes the first
 * customer from its entry clip to SELECT, and Fill drags a nozzle onto the fuel cap. The
 * frame-count tests then follow the states through SETTING, SELECT, REFILL, RESULT and CHANGE,
 * checking sounds, driver faces, the meter needle and the difficulty. The last test skips that
 * flow and calls MakeCustomer forty times to check how orders, nozzle slots and surprise customers
 * are spread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using S = GasStateManager.SceneState;

/// <summary>G12 Gas station: the customer orders, a nozzle dragged to the fuel cap refills, right or wrong.</summary>
public class GasTests
{
    /// <summary>
    /// Shared by the cap, its open sprite and Fill's drop point, so moving it moves the target that
    /// every fill uses.
    /// </summary>
    static readonly Vector3 CapPos = new Vector3(6, 2, 0);
    readonly GasStateManager sm;

    /// <summary>
    /// The state manager is built inactive and only activated on the last line, after every field
    /// is set, so its startup code runs against a fully wired scene.
    /// </summary>
    public GasTests()
    {
        World.Reset();
        // A fixed seed makes the sequence of customers and orders repeat, which the counting test
        // depends on.
        UnityEngine.Random.InitState(7);
        World.Camera2D();
        World.Audio();
        // The shape's sequence holds one sprite per expression name, all placed at the shape's
        // position.
        Seq(World.Make("shape", new Vector3(-6, 3, 0), typeof(TSElement), typeof(SequencialObjectController), typeof(TSGasShape)),
            "welcome", "greet", "surprise1", "surprise2", "wait");
        var cap = World.Make("cap", CapPos, typeof(GasFuelCap)).GetComponent<GasFuelCap>();
        cap.openSprite = World.Make("open", CapPos, typeof(SpriteRenderer));

        // The prefabs are chained: the maker's prefab holds a hose prefab, which holds an effect
        // prefab.
        var hose = World.Inactive("hose", null, typeof(LineRenderer), typeof(GasHoseRenderer));
        hose.GetComponent<GasHoseRenderer>().efxPrefab = EngineHost.MakePrefab(World.Inactive("efx", null, typeof(GasHoseEffect)));
        var maker = World.Inactive("maker", null, typeof(GasNozzleMaker));
        maker.GetComponent<GasNozzleMaker>().hosePrefab = EngineHost.MakePrefab(hose);

        var go = World.Inactive("GasStateManager", null, typeof(GasStateManager));
        sm = go.GetComponent<GasStateManager>();
        // One normal car and one surprise customer, which is the horse; the "isHorse" flag is set
        // on the surprise prefab's vehicle.
        sm.customerArray = new[] { Customer<GasVehicleBehaviour>("car", GasGroup.NORMAL) };
        sm.surpriseCustomerArray = new[] { Customer<GasVehicleSurprise>("horse", GasGroup.HORSE) };
        sm.surpriseCustomerArray[0].vehicle.Set("isHorse", true);
        // Each array holds three nozzles of consecutive types starting at the type given, one
        // array per order kind.
        sm.Set("nozzleMakerPrefab", EngineHost.MakePrefab(maker))
          .Set("normalNozzleArray", Nozzles(GasType.NORMAL_RED)).Set("kanaNozzleArray", Nozzles(GasType.KANA_A))
          .Set("alphabetNozzleArray", Nozzles(GasType.ALPHA_A)).Set("horseNozzleArray", Nozzles(GasType.VEGI_CARROT));
        // Each call creates an empty marker transform; meterPivot is the needle whose z rotation
        // the first test reads after a refill.
        Func<float, float, Transform> at = (x, y) => World.Make("target", new Vector3(x, y, 0)).transform;
        sm.meterPivot = at(0, 4);
        sm.tgtLeft = at(-6, 0);
        sm.tgtCenter = at(-3, 0);
        sm.tgtRight = at(0, 0);
        sm.tgtRelax = at(0, -2);
        go.SetActive(true);
    }

    /// <summary>
    /// Empties awakeSeq and replaces the controller's list with one new sprite object per name,
    /// each at the owner's position.
    /// </summary>
    static void Seq(GameObject go, params string[] names)
    {
        var soc = go.GetComponent<SequencialObjectController>();
        soc.awakeSeq = "";
        soc.seqObjList = names.Select(n => new SequencialObject { name = n, objList = new[] { World.Make(n, go.transform.position, typeof(SpriteRenderer)) } }).ToArray();
    }

    /// <summary>Three nozzle prefabs of consecutive types: body, collider, snaps, drag, "anchor" and "nozzleTop".</summary>
    static TSGasNozzle[] Nozzles(GasType first)
    {
        // The gType is enum arithmetic, so i = 0, 1, 2 gives first, first+1 and first+2, and the
        // named starting types must have two successors of the same kind.
        return Enumerable.Range(0, 3).Select(i =>
        {
            var go = World.Inactive("nozzle", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(TSElement),
                typeof(TSRotationSnap), typeof(TSPositionSnap), typeof(TSDragable), typeof(TSGasNozzle));
            var rb = go.GetComponent<Rigidbody2D>();
            // With zero gravity and heavy drag, a released nozzle stays roughly where it was
            // dropped.
            rb.gravityScale = 0; rb.drag = 10; rb.angularDrag = 5;
            go.GetComponent<TSPositionSnap>().snapAreaRad = 5;
            // Both children keep their local offsets: the anchor sits half a unit below the nozzle
            // centre and nozzleTop one unit above it.
            World.Make("anchor", new Vector3(0, -0.5f, 0)).transform.SetParent(go.transform, false);
            World.Make("nozzleTop", new Vector3(0, 1, 0)).transform.SetParent(go.transform, false);
            go.GetComponent<TSGasNozzle>().gType = first + i;
            return EngineHost.MakePrefab(go.GetComponent<TSGasNozzle>());
        }).ToArray();
    }

    /// <summary>A vehicle prefab: Animator, driver selector, order bubble prefab with one sign per gas type.</summary>
    static GasCustomer Customer<T>(string name, GasGroup group) where T : GasVehicleBehaviour
    {
        // T selects the behaviour class, either plain GasVehicleBehaviour or the
        // GasVehicleSurprise subtype.
        var go = World.Inactive(name, null, typeof(TSElement), typeof(Animator), typeof(T));
        var fuki = World.Inactive("fuki", null, typeof(ActiveObjectSelector), typeof(EaserScale), typeof(GasOrderFukidashi));
        fuki.GetComponent<ActiveObjectSelector>().objArray = new GameObject[0];
        // The bubble gets one sign child for each GasType name, so any ordered type has a sign to
        // show.
        foreach (var t in Enum.GetNames(typeof(GasType))) World.Inactive(t, fuki.transform, typeof(GasOrderSign)).SetActive(true);
        var driver = World.Inactive("driver", go.transform, typeof(ActiveObjectSelector)).GetComponent<ActiveObjectSelector>();
        // These are the driver faces the tests read by name; "normal", at index 0, becomes the
        // default.
        driver.objArray = new[] { "normal", "order", "OK", "angry", "OK_out", "angry_out", "eat", "crash" }.Select(n => World.Make(n, Vector3.zero)).ToArray();
        foreach (var o in driver.objArray) o.transform.SetParent(driver.transform);
        driver.defaultObj = driver.objArray[0];
        var tgt = World.Inactive("fukiTgt", go.transform);
        // Only these children are activated, so the vehicle prefab itself stays inactive.
        foreach (var o in new[] { driver.gameObject, tgt }) o.SetActive(true);
        var v = go.GetComponent<T>();
        v.driver = driver;
        v.Set("fukiTgt", tgt.transform).Set("fukiPrefab", EngineHost.MakePrefab(fuki))
         .Set("coloringSprite", new SpriteRenderer[0]).Set("wipeSounds", new AudioClip[0]);
        return new GasCustomer { gasGroup = group, vehicle = EngineHost.MakePrefab(v), colors = new Color[0] };
    }

    /// <summary>Steps to the customer's arrival; the entry clip's event ends it; SELECT follows 30 frames after the order.</summary>
    void Arrive()
    {
        // StepUntil gives up after 10 frames and returns false, which makes the assertion fail.
        Assert.True(World.StepUntil(() => sm.state == S.SETTING && sm.curVehicle != null, 10));
        EngineHost.Step(5);
        Assert.True(sm.curVehicle.isMoving);
        // The vehicle is checked as moving after 5 frames, then EndAnimation stands in for the
        // entry clip's event that ends its drive-in.
        sm.curVehicle.EndAnimation();
        // SETTING must still hold after 30 frames and turn to SELECT on the 31st, which pins the
        // order delay exactly.
        EngineHost.Step(30);
        Assert.Equal(S.SETTING, sm.state);
        EngineHost.Step();
        Assert.Equal(S.SELECT, sm.state);
    }

    /// <summary>Once the nozzles have risen, carries the right (or a wrong) one onto the cap and lets go.</summary>
    TSGasNozzle Fill(bool right)
    {
        // Waits 60 frames for the nozzles to rise into place before one is picked up.
        EngineHost.Step(60);
        // Takes the first nozzle whose type match equals right: the ordered type when right is
        // true, otherwise any other type.
        var n = UnityEngine.Object.FindObjectsOfType<TSGasNozzle>().First(x => (x.gType == sm.curVehicle.gType) == right);
        World.Carry(n.transform.position, CapPos);
        // Dropping the nozzle on the cap enters REFILL at once.
        Assert.Equal(S.REFILL, sm.state);
        return n;
    }

    Vector3 Bubble() { return sm.curVehicle.GetComponentInChildren<GasOrderFukidashi>().transform.localScale; }
    /// <summary>
    /// Reads the manager's difficulty field by name.
    /// </summary>
    int Difficulty() { return sm.Get<int>("difficulty"); }
    static int Played(string clip) { return EngineHost.PlayedSounds.Count(s => s == clip); }
    static void NoExceptions() { Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception")); }

    [Fact]
    public void RightNozzleOnTheCapRefillsWithFanfareAndTheNextCustomerComes()
    {
        Arrive();
        var car = sm.curVehicle;
        Assert.Equal("order", car.driver.curObj.name);
        Fill(true);
        // REFILL still holds 249 frames after the drop and ends on the 250th, so the refill lasts
        // exactly 250 frames.
        EngineHost.Step(249);
        Assert.Equal(S.REFILL, sm.state);
        // eulerAngles reports -60 degrees as 300; the check is to one decimal place.
        Assert.Equal(300f, sm.meterPivot.eulerAngles.z, 1); // the needle swept 60 -> -60
        Assert.Equal(1, Played("GasStation/meter_up"));
        EngineHost.Step();
        Assert.Equal(S.RESULT, sm.state);
        // isCorrect and the fanfare are checked one frame after RESULT begins.
        EngineHost.Step();
        Assert.True(sm.isCorrect);
        Assert.Equal(1, Played("_Common/fanfareA"));
        Assert.Equal(0, Played("_Common/wrong"));

        Assert.True(World.StepUntil(() => sm.state == S.CHANGE, 100));
        EngineHost.Step();
        Assert.True(car.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("outNormal"));
        Assert.Equal("OK_out", car.driver.curObj.name);
        EngineHost.Step(10);
        // The car waits for its exit clip; after EndAnimation and two frames it is destroyed, and
        // a destroyed Unity object converts to false.
        Assert.True(car, "waits for the exit clip");
        car.EndAnimation();
        EngineHost.Step(2);
        Assert.False(car);
        // One correct answer raises the difficulty from 0 to 1.
        Assert.Equal(1, Difficulty());
        Assert.True(sm.curVehicle && sm.curVehicle.isMoving, "the next customer drives in");
        NoExceptions();
    }

    [Fact]
    public void WrongNozzlePlaysWrongAndTheCustomerLeavesAngry()
    {
        Arrive();
        var car = sm.curVehicle;
        Fill(false);
        // The 260-frame limit leaves room after the 250-frame refill.
        Assert.True(World.StepUntil(() => sm.state == S.RESULT, 260));
        EngineHost.Step();
        Assert.False(sm.isCorrect);
        Assert.Equal(1, Played("_Common/wrong"));
        Assert.Equal(0, Played("_Common/fanfareA"));
        Assert.Equal("angry", car.driver.curObj.name);
        Assert.True(World.StepUntil(() => sm.state == S.CHANGE, 100));
        EngineHost.Step();
        var anim = car.GetComponent<Animator>();
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("outError"));
        // The exit clip index is checked to lie in the range 0 to 3 inclusive.
        Assert.InRange(anim.GetInteger("outErrorIndex"), 0, 3);
        car.EndAnimation();
        EngineHost.Step(2);
        Assert.Equal(0, Difficulty()); // never below 0
        NoExceptions();
    }

    [Fact]
    public void AtTopDifficultyTheOrderHidesAfter50FramesAndARightAnswerKeepsIt()
    {
        // Difficulty is set before the customer arrives, so the order already uses the top level.
        sm.Set("difficulty", 5);
        Arrive();
        // The bubble is still at full scale 48 frames after SELECT and has fully shrunk to zero by
        // frame 68.
        EngineHost.Step(48);
        Assert.Equal(Vector3.one, Bubble());
        EngineHost.Step(20);
        Assert.Equal(Vector3.zero, Bubble());
        Fill(true);
        Assert.True(World.StepUntil(() => sm.state == S.CHANGE, 400));
        sm.curVehicle.EndAnimation();
        EngineHost.Step(2);
        // A right answer at difficulty 5 leaves it at 5.
        Assert.Equal(5, Difficulty());
    }

    [Fact]
    public void AnswerLiesInAnySlotKanaOrAlphabetFromTheThirdAndSurprisesComeWithinTen()
    {
        // One frame first, so the manager's startup has run before MakeCustomer is called
        // directly.
        EngineHost.Step();
        var slots = new HashSet<int>();
        var kinds = new HashSet<string>();
        int run = 0, maxRun = 0, surprises = 0;
        for (int i = 0; i < 40; i++)
        {
            sm.Call("MakeCustomer");
            var answer = sm.Get<GasType>("curGasType");
            // This is the answer's index among the current nozzle makers; a missing answer would
            // add -1 and fail the slot check.
            slots.Add(sm.Get<List<GameObject>>("curNozzleMakerList").FindIndex(m => m.GetComponent<GasNozzleMaker>().nozzlePrefab.GetComponent<TSGasNozzle>().gType == answer));
            // Surprise orders must be VEGI types; they end the current run of plain orders and are
            // left out of the kind check.
            if (sm.isSuprise) { surprises++; run = 0; Assert.StartsWith("VEGI", answer.ToString()); continue; }
            maxRun = Math.Max(maxRun, ++run);
            // The first two customers, i = 0 and 1, must order NORMAL types.
            if (i < 2) Assert.StartsWith("NORMAL", answer.ToString());
            // The kind is the text before the underscore, so KANA_A becomes KANA.
            kinds.Add(answer.ToString().Split('_')[0]);
        }
        Assert.Equal(new[] { 0, 1, 2 }, slots.OrderBy(x => x));
        Assert.Equal(new[] { "ALPHA", "KANA", "NORMAL" }, kinds.OrderBy(x => x));
        Assert.True(surprises > 0);
        // No more than ten plain orders may come in a row without a surprise.
        Assert.InRange(maxRun, 1, 10);
    }
}
