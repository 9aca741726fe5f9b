/*
 * Builds a Farmer scene by hand in the constructor (tractor, carrier, sun with a light prefab,
 * farmer shape, three soil rows and vegetable prefabs), wires them into FarmerStateManager and
 * activates it last, after every field is set. Each test then drives the scene frame by frame
 * through EngineHost. Taps grow vegetables, Pull drags one upward from just above its pivot, and
 * the assertions read the manager's state, the farmer shape's current sequence name and how often
 * each sound name was played. The random seed is fixed in the constructor, so the scene's random
 * choices start from the same seed every run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using State = FarmerStateManager.SceneState;

/// <summary>G09 Farmer: vegetables planted on the soils grow on taps, sun or rain, and are pulled out to the basket.</summary>
public class FarmerTests
{
    readonly FarmerStateManager main;
    readonly SequencialObjectController shapeSOC;
    readonly GameObject soils;
    /// <summary>
    /// Soil row names in upper, middle, under order; a name's index here is what the tests compare
    /// with a vegetable's posFloor, so "under" is floor 2.
    /// </summary>
    static readonly string[] Rows = { "upper", "middle", "under" };

    public FarmerTests()
    {
        // xUnit builds a new instance for each test method, so the world is reset and the whole
        // scene rebuilt before every test.
        World.Reset();
        Random.InitState(1);
        // The PosWiggler on the camera is what Pull detects: any frame the camera is away from (0,
        // 0, -10) counts as a shake.
        World.Camera2D().gameObject.AddComponent<PosWiggler>().freq = 4;
        World.Audio();
        var tractor = World.Inactive("tractor", null, typeof(Animator), typeof(FarmerTractorBehaviour));
        // The burden child gets three sequences "01" to "03"; the first test expects burdenCount 1
        // after one finished round.
        tractor.GetComponent<FarmerTractorBehaviour>().Set("burdenSOC", Soc(Child("burden", tractor, typeof(SequencialObjectController)), "01", "02", "03"));
        tractor.SetActive(true);
        World.Make("_basketPos", new Vector3(6, -1, 0));
        World.Make("carrier", new Vector3(6, -1, 0), typeof(FarmerTractorCarrier));
        // Built inactive and only used through the prefab made from it on the sun; the sun test
        // counts FarmerSunLightBehaviour instances to see rays come and go.
        var light = World.Inactive("sunLight", null, typeof(SpriteRenderer), typeof(EaserScale), typeof(EaserAlpha), typeof(FarmerSunLightBehaviour));
        var sun = World.Inactive("sun", null, typeof(CircleCollider2D), typeof(TSFarmerSunBehaviour));
        sun.transform.position = new Vector3(-6, 4, 0);
        // Short grow and animation times: the sun test holds for 120 frames, then expects every
        // ray gone 40 frames after release.
        sun.GetComponent<TSFarmerSunBehaviour>().Set("vegies", new List<TSFarmerVegi>()).Set("growSeconds", 0.2f).Set("sunAnimDuration", 0.5f)
            .Set("sunBetweenDuration", 0.4f).Set("sunLight", EngineHost.MakePrefab(light.GetComponent<FarmerSunLightBehaviour>()));
        sun.SetActive(true);
        var shape = World.Inactive("farmer", null, typeof(BoxCollider2D), typeof(SequencialObjectController), typeof(TSFarmerShape));
        // The tests read these names back: "normal" before any pull, process2, process3 and finish
        // after each of three pulls, "surprise" after the big vegetable.
        shapeSOC = Soc(shape, "normal", "process1", "process2", "process3", "finish", "surprise", "surpriseShort");
        shape.SetActive(true);

        soils = World.Make("soils", Vector3.zero);
        // Row i sits at y = -0.5 - 2i, giving -0.5, -2.5 and -4.5; upper is at x = -3 and the
        // other two at x = 3, below the rain cloud placed at (3, -2).
        for (int i = 0; i < 3; i++) Child(Rows[i], soils, typeof(SpriteRenderer)).transform.position = new Vector3(i == 0 ? -3 : 3, -0.5f - 2 * i);
        // One puff prefab is shared by every vegetable as its soil_anim.
        var puff = EngineHost.MakePrefab(Soc(World.Inactive("soilAnim", null, typeof(SequencialObjectController)), "puff").gameObject);
        var animal = Vegi("chicken", "FarmerAnimalAnim", puff, typeof(EaserMove), typeof(TSAnimation));
        animal.GetComponent<TSAnimation>().spriteList = new Sprite[2];
        var rocket = Vegi("rocket", "FarmerRocketAnim", puff, typeof(EaserMove), typeof(SequencialObjectController));
        Soc(rocket, "rocket");
        // The big radish is flagged isStrange and gets a bigSoil prefab with five children "00" to
        // "04".
        var big = Vegi("bigRadish", "FarmerVegiAnim", puff, typeof(EaserMoveParabola), typeof(TSFarmerBigVegi));
        big.GetComponent<TSFarmerVegi>().Set("isStrange", true);
        var bigSoil = World.Inactive("bigSoil");
        for (int i = 0; i < 5; i++) Child("0" + i, bigSoil, typeof(SpriteRenderer));
        big.GetComponent<TSFarmerBigVegi>().Set("bigSoil", EngineHost.MakePrefab(bigSoil));

        var mainGo = World.Inactive("main", null, typeof(FarmerStateManager));
        // Normal rounds choose from carrot, chicken and rocket prefabs; the surprise list holds
        // only the big radish.
        main = mainGo.GetComponent<FarmerStateManager>().Set("soilObjArray", new List<GameObject>()).Set("soilsParent", soils)
            .Set("soilUpperName", Rows[0]).Set("soilMiddleName", Rows[1]).Set("soilUnderName", Rows[2])
            .Set("vegiPrefabKind", new[] { Vegi("carrot", "FarmerVegiAnim", puff), animal, rocket }.Select(p => EngineHost.MakePrefab(p)).ToArray())
            .Set("surpriseVegiPrefabKind", new[] { EngineHost.MakePrefab(big) });
        main.parObj = World.Make("vegies", Vector3.zero);
        main.shapeSOC = shapeSOC;
        main.tractor = tractor.GetComponent<FarmerTractorBehaviour>();
        // Activated last so the manager starts with parObj, shapeSOC and tractor already assigned.
        mainGo.SetActive(true);
    }

    static GameObject Child(string name, GameObject parent, params Type[] types)
    {
        // Created under the parent's transform, then activated at once, so every child made here
        // is live.
        var go = World.Inactive(name, parent.transform, types);
        go.SetActive(true);
        return go;
    }
    /// <summary>One frame per named sequence; strings and the current sequence as the engine's loader gives them.</summary>
    static SequencialObjectController Soc(GameObject go, params string[] seqs)
    {
        var soc = go.GetComponent<SequencialObjectController>();
        // All three name fields start empty and the current sequence is an empty one with no
        // frames.
        soc.awakeSeq = soc.seqObjName = soc.objName = "";
        soc.curSeqObj = new SequencialObject { name = "", objList = new GameObject[0] };
        // Each sequence gets one SpriteRenderer child named after it.
        soc.seqObjList = seqs.Select(s => new SequencialObject { name = s, objList = new[] { Child(s, go, typeof(SpriteRenderer)) } }).ToArray();
        return soc;
    }
    static GameObject Vegi(string name, string animName, GameObject puff, params Type[] extra)
    {
        var go = World.Inactive(name, null, new[] { typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(PolygonCollider2D), typeof(TSDragable), typeof(TSRotationSnap), typeof(TSFarmerVegi) }.Concat(extra).ToArray());
        // Zero gravity keeps a vegetable where it was planted until it is dragged.
        go.GetComponent<Rigidbody2D>().gravityScale = 0;
        // A 1.2 by 1.2 box standing on the pivot, so points 0.3 or 0.6 above the pivot (times the
        // y scale) fall inside it.
        go.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-0.6f, 0), new Vector2(-0.6f, 1.2f), new Vector2(0.6f, 1.2f), new Vector2(0.6f, 0) };
        go.GetComponent<TSFarmerVegi>().Set("soil_anim", puff).Set("animName", animName);
        return go;
    }

    static TSFarmerVegi[] Vegies() { return Object.FindObjectsOfType<TSFarmerVegi>(); }
    static int Played(string name) { return EngineHost.PlayedSounds.Count(s => s == name); }
    /// <summary>
    /// The offset is scaled by localScale.y so a shrunken vegetable is still hit inside its box; at
    /// scale 0.5, f = 0.6 lands 0.3 above the pivot.
    /// </summary>
    static Vector3 Above(TSFarmerVegi v, float f) { return v.transform.position + Vector3.up * f * v.transform.localScale.y; }

    /// <summary>Touch above the pivot, drag up to three times as high, let go; whether the camera shook meanwhile.</summary>
    static bool Pull(TSFarmerVegi v)
    {
        var from = Above(v, 0.6f);
        bool shook = false;
        EngineHost.PressAt(0, from);
        EngineHost.Step();
        for (int i = 1; i <= 10; i++)
        {
            // Step i moves to from + 0.2·i·(from − pivot); at i = 10 that is from plus twice the
            // offset, three times the offset above the pivot (1.8 at unit scale). The pivot is
            // re-read each step, so a vegetable that moves changes the direction.
            EngineHost.MoveTo(0, from + (from - v.transform.position) * 0.2f * i);
            EngineHost.Step();
            shook |= Camera.main.transform.position != new Vector3(0, 0, -10);
        }
        EngineHost.ReleasePointer(0);
        EngineHost.Step();
        return shook;
    }

    [Fact]
    public void GrowingAndPullingEveryVegetableFinishesTheRoundAndTheSoilsAreReplanted()
    {
        // Three frames let the first set of vegetables be planted.
        EngineHost.Step(3);
        var first = Vegies();
        // Three distinct names: one vegetable of each normal kind.
        Assert.Equal(3, first.Select(v => v.name).Distinct().Count()); // carrot, chicken and rocket
        EngineHost.Step(30);
        foreach (var v in first)
            for (int i = 0; i < 4; i++) { EngineHost.Tap(Above(v, 0.3f)); EngineHost.Step(2); }
        Assert.All(first, v => Assert.False(v.isSmall, "four taps grow it fully"));
        // 3 vegetables × 4 taps = 12 poko_1 plays, one per tap.
        Assert.Equal(12, Played("Farmer/poko_1"));

        Assert.Equal("normal", shapeSOC.seqObjName);
        var poses = new[] { "process2", "process3", "finish" };
        for (int i = 0; i < 3; i++)
        {
            Pull(first[i]);
            Assert.True(first[i].GetIsAppear(), first[i].name + " pops out");
            // Waits up to 600 frames for the vegetable to be destroyed; the lambda relies on
            // Unity's overloaded null test for destroyed objects.
            Assert.True(World.StepUntil(() => !first[i], 600), first[i].name + " leaves");
            EngineHost.Step();
            // Pose i follows pull i: process2, then process3, then finish.
            Assert.Equal(poses[i], shapeSOC.seqObjName);
        }
        Assert.Equal(State.RESULT, main.state);
        Assert.Equal(1, main.tractor.burdenCount);
        Assert.Equal(1, Played("_Common/fanfareA"));
        // The finished round loads the tractor once, plays the fanfare once and puts the tractor's
        // Animator in its runTrigger state.
        Assert.True(main.tractor.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("runTrigger"));

        // After 131 more frames the manager is in SETTING, and one frame later in CULTIVATE with a
        // new set planted.
        EngineHost.Step(131);
        Assert.Equal(State.SETTING, main.state);
        EngineHost.Step();
        Assert.Equal(State.CULTIVATE, main.state);
        var next = Vegies();
        Assert.Equal(3, next.Length);
        // Each soil row holds exactly one of the three new vegetables at its position.
        Assert.All(soils.transform.Cast<Transform>(), s => Assert.Single(next, v => v.transform.position == s.position));
    }

    [Fact]
    public void SurpriseRoundPutsABigVegetableInAHiddenRowAndPullingItShakesTheCamera()
    {
        int round = 1;
        EngineHost.Step(3);
        // Rounds are played out (wait, pull everything, wait for RESULT and then CULTIVATE) until
        // a big vegetable exists.
        while (!Object.FindObjectOfType<TSFarmerBigVegi>())
        {
            EngineHost.Step(30);
            foreach (var v in Vegies()) Pull(v);
            Assert.True(World.StepUntil(() => main.state == State.RESULT, 600) && World.StepUntil(() => main.state == State.CULTIVATE, 200));
            // round starts at 1 and must stay within 2 to 11, so the surprise has to come by the
            // eleventh round.
            Assert.InRange(++round, 2, 11);
        }
        var big = Object.FindObjectOfType<TSFarmerBigVegi>().GetComponent<TSFarmerVegi>();
        // The hidden row is the single soil whose SpriteRenderer is disabled.
        var row = soils.transform.Cast<Transform>().Single(s => !s.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(3, Vegies().Length);
        Assert.Equal(Array.IndexOf(Rows, row.name), big.posFloor);
        EngineHost.Step(30);
        // Thirty frames later the big vegetable sits 2 below that row, to three decimals; for the
        // middle row at -2.5 that is -4.5.
        Assert.Equal(row.position.y - 2, big.transform.position.y, 3);

        // Pull reports whether the camera left its rest position during the drag.
        Assert.True(Pull(big), "the camera wiggles while it is pulled");
        Assert.True(big.GetIsAppear());
        Assert.Equal(1, Played("Farmer/nukeru"));
        Assert.Equal(1, Played("Farmer/_NA/gegege"));
        Assert.Equal("surprise", shapeSOC.seqObjName);
        // Thirty frames before each remaining pull, so the round can end.
        foreach (var v in Vegies().Where(v => v != big)) { EngineHost.Step(30); Pull(v); }
        Assert.True(World.StepUntil(() => main.state == State.RESULT, 600));
        // With the round over the camera is back at rest.
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
    }

    [Fact]
    public void HoldingTheSunGrowsVegetablesAndSendsRaysUntilReleased()
    {
        // Presses the sun after 33 frames and holds it for 120.
        EngineHost.Step(33);
        EngineHost.PressAt(0, Object.FindObjectOfType<TSFarmerSunBehaviour>().transform.position);
        EngineHost.Step(120);
        // At least two poko_1 plays while held.
        Assert.True(Played("Farmer/poko_1") >= 2, "one step at once, then more while held");
        Assert.True(Object.FindObjectsOfType<FarmerSunLightBehaviour>().Length > 0);
        EngineHost.ReleasePointer(0);
        EngineHost.Step(40);
        // Forty frames after release no ray remains.
        Assert.Empty(Object.FindObjectsOfType<FarmerSunLightBehaviour>());
    }

    [Fact]
    public void RainFromALowCloudFallsOnTheUnderRowOnly()
    {
        // The drop prefab has a trigger box, a body, a sprite and particles; the cloud spawns
        // copies of it.
        var drop = World.Inactive("drop", null, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(FarmerRainDrop));
        drop.GetComponent<BoxCollider2D>().isTrigger = true;
        // The cloud sits at (3, -2), above the middle and under rows.
        var cloud = World.Make("cloud", new Vector3(3, -2, 0), typeof(SpriteRenderer), typeof(FarmerRainEmitter)).GetComponent<FarmerRainEmitter>();
        cloud.particleObj = EngineHost.MakePrefab(drop);
        cloud.particleScale = Vector3.one;
        cloud.emitRate = 10;
        EngineHost.Step(33);
        // Keyed by posFloor; ToDictionary throws on a duplicate key, so this also requires the
        // three vegetables to be on three different floors.
        var rows = Vegies().ToDictionary(v => v.posFloor);
        cloud.EmitterActivate(true); // wired to the cloud's touch in the inspector
        EngineHost.Step(180);
        // Every drop still present has landed on floor 2, the under row.
        Assert.All(Object.FindObjectsOfType<FarmerRainDrop>(), d => Assert.Equal(2, d.landFloor));
        // Only the under row's grow time rises above 1; the other two stay at exactly 1.
        Assert.True(rows[2].GetNowGrowTime() > 1, "the under row grows");
        Assert.Equal(1, rows[1].GetNowGrowTime());
        Assert.Equal(1, rows[0].GetNowGrowTime());
    }
}
