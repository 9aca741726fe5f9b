/*
 * xUnit tests that build a small Bakery scene by hand and play it with a simulated finger. Build
 * wires a BakeryStateManager to two guide prefabs of three trigger dots each, a face shape with
 * four sequence sprites, a balloon prefab with a burst sequence, a bread maker with far-off start
 * and end markers, and a target point for the bread. Trace and Stroke move the pointer through the
 * dots, and taps at BreadPos work the bread, while the tests watch the manager's state move
 * through MAKE, PLAY, RESULT and SETTING and check the sounds played. Each test starts from
 * World.Reset, and Dispose fails it if EngineHost logged an exception.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using State = BakeryStateManager.SceneState;

/// <summary>G01 Bakery: trace the guide's dots, play with the bread, next guide.</summary>
public class BakeryTests : IDisposable
{
    /// <summary>
    /// Three dots 2 units apart on the line y = 1. Every guide copies them, and Stroke indexes them
    /// 0 to 2.
    /// </summary>
    static readonly Vector3[] Dots = { new Vector3(-2, 1, 0), new Vector3(0, 1, 0), new Vector3(2, 1, 0) };
    static readonly Vector3 BreadPos = new Vector3(0, -2, 0);

    BakeryStateManager sm;
    SequencialObjectController face;
    GameObject baloon;

    public BakeryTests() { World.Reset(); }
    /// <summary>
    /// Fails a test that logged an exception even when all its assertions passed.
    /// </summary>
    public void Dispose() { Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception")); }

    internal static GameObject Child(Transform parent, string name, Vector3 pos, params Type[] comps)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, pos is a local position; with a null parent it is the
        // world position.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        foreach (var t in comps) go.AddComponent(t);
        return go;
    }

    /// <summary>A sequence controller on an inactive object, one child sprite per sequence.</summary>
    internal static SequencialObjectController Soc(GameObject go, params string[] names)
    {
        var soc = go.AddComponent<SequencialObjectController>();
        // Each name gets one child holding a SpriteRenderer. The face reads its current name from
        // curSeqObj, as in "smile1".
        soc.seqObjList = names.Select(n => new SequencialObject { name = n, objList = new[] { Child(go.transform, n, Vector3.zero, typeof(SpriteRenderer)) } }).ToArray();
        return soc;
    }

    static GameObject Guide(string name)
    {
        var g = World.Inactive(name, null, typeof(BakeryGuideGroup));
        foreach (var p in Dots)
        {
            var dot = Child(g.transform, "dot", p, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(BakeryGuideDot));
            // Trigger boxes of 0.5 by 0.5 around each dot, so the finger has to pass within 0.25
            // of a dot's centre on both axes.
            dot.GetComponent<BoxCollider2D>().isTrigger = true;
            dot.GetComponent<BoxCollider2D>().size = Vector2.one * 0.5f;
        }
        return EngineHost.MakePrefab(g);
    }

    void Build(bool surprise = false)
    {
        World.Camera2D();
        World.Audio();
        var shape = World.Inactive("shape", null, typeof(BakeryShapeBehaviour));
        face = Soc(shape, "smile1", "smile2", "surprise", "dislike");
        shape.SetActive(true);

        baloon = World.Inactive("baloon", null, typeof(TSElement), typeof(TSBakeryItemBaloon), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(TSScaleSnap), typeof(TSScaleBegin));
        // The balloon also serves as the bread prefab, and Bread finds it by its TSBakeryItem. It
        // goes in as a surprise prefab only when Build is called with surprise true.
        baloon.GetComponent<SpriteRenderer>().sortingOrder = 1;
        Soc(baloon, "burst");
        EngineHost.MakePrefab(baloon);

        var maker = World.Inactive("breadMaker", null, typeof(BoxCollider2D), typeof(TSElement), typeof(TSBakeryBreadMaker));
        maker.transform.position = new Vector3(0, 0, -1);
        // The maker's 10 by 8 box around the origin spans x -5 to 5 and y -4 to 4, so it holds all
        // three dots and BreadPos.
        maker.GetComponent<BoxCollider2D>().size = new Vector2(10, 8);
        // Both markers start 50 units to the right, away from every dot.
        var start = Child(null, "start", Vector3.right * 50);
        var end = Child(null, "end", Vector3.right * 50, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(BakeryDotRemover));
        start.layer = end.layer = 2; // Ignore Raycast: the markers never catch the finger
        end.GetComponent<CircleCollider2D>().isTrigger = true;
        end.GetComponent<CircleCollider2D>().radius = 0.2f;
        end.GetComponent<Rigidbody2D>().isKinematic = true;
        maker.GetComponent<TSBakeryBreadMaker>().Set("startObject", start.transform).Set("endObject", end.transform);
        maker.SetActive(true);

        var main = World.Inactive("BakeryStateManager", null, typeof(BakeryStateManager));
        sm = main.GetComponent<BakeryStateManager>();
        // Two guides, so a third round comes back to guideA. An empty surprise array means that no
        // bread is a surprise.
        sm.Set("guideArray", new[] { Guide("guideA"), Guide("guideB") })
          .Set("breadCircleArray", new[] { baloon })
          .Set("steamPrefab", EngineHost.MakePrefab(World.Inactive("steam")))
          .Set("breadMaker", maker.GetComponent<TSBakeryBreadMaker>())
          .Set("suprisePrefab", surprise ? new[] { baloon } : new GameObject[0]);
        sm.breadTgtPos = Child(null, "breadTgtPos", BreadPos).transform;
        main.SetActive(true);
    }

    /// <summary>Finger down at the first point, resting a few frames on each next one, then up.</summary>
    static void Trace(params Vector3[] points)
    {
        EngineHost.PressAt(0, points[0]);
        // Resting three frames at each point gives the trigger contacts time to register before
        // the finger moves on.
        EngineHost.Step(3);
        foreach (var p in points.Skip(1)) { EngineHost.MoveTo(0, p); EngineHost.Step(3); }
        EngineHost.ReleasePointer(0);
        EngineHost.Step();
    }

    /// <summary>
    /// Starts one unit left of the first dot, so the finger goes down off a dot and then enters it.
    /// For example, Stroke(0, 1, 2) gives (-3,1), (-2,1), (0,1), (2,1), and Stroke(2) gives (1,1),
    /// (2,1).
    /// </summary>
    static Vector3[] Stroke(params int[] dots) { return new[] { Dots[dots[0]] + Vector3.left }.Concat(dots.Select(i => Dots[i])).ToArray(); }

    TSBakeryItem Bread { get { return UnityEngine.Object.FindObjectOfType<TSBakeryItem>(); } }
    /// <summary>
    /// The bread counts as hidden when either its renderer or its collider is off.
    /// </summary>
    static bool Shown(TSBakeryItem b) { return b.GetComponent<SpriteRenderer>().enabled && b.GetComponent<Collider2D>().enabled; }

    void ToMake() { Assert.True(World.StepUntil(() => sm.state == State.MAKE)); EngineHost.Step(2); }

    void PlayRound()
    {
        ToMake();
        Trace(Stroke(0, 1, 2));
        // Waits until one bread item is left before tapping, then taps 10 times, which bursts it,
        // and allows up to 40 steps for SETTING.
        Assert.True(World.StepUntil(() => UnityEngine.Object.FindObjectsOfType<TSBakeryItem>().Length == 1), "the last balloon has gone");
        for (int i = 0; i < 10; i++) EngineHost.Tap(BreadPos);
        Assert.True(World.StepUntil(() => sm.state == State.SETTING, 40));
    }

    [Fact]
    public void TracingEveryDotBakesTheBreadAndTenTapsBurstItIntoTheNextGuide()
    {
        Build();
        ToMake();
        var guide = UnityEngine.Object.FindObjectOfType<BakeryGuideGroup>();
        Assert.StartsWith("guideA", guide.name);
        Assert.False(Shown(Bread), "the bread waits hidden");

        Trace(Stroke(0, 1, 2));
        Assert.Equal(State.PLAY, sm.state);
        Assert.Equal(new[] { "Bakery/dot/1", "Bakery/dot/2", "Bakery/dot/3" }, EngineHost.PlayedSounds.Where(s => s.StartsWith("Bakery/dot/")));
        // The sound that ends a bake is one of two, so either one is accepted.
        Assert.Contains(EngineHost.PlayedSounds.Last(), new[] { "Bakery/dou-n", "Bakery/microwave_bell" });
        Assert.True(Shown(Bread));
        // After the bake, the dot remover is back at its starting point, 50 units to the right.
        Assert.Equal(new Vector3(50, 0, 0), UnityEngine.Object.FindObjectOfType<BakeryDotRemover>().transform.position);
        EngineHost.Step();
        Assert.Equal("smile1", face.curSeqObj.name);

        // Nine taps only grow the balloon; the tenth bursts it.
        for (int i = 0; i < 9; i++) EngineHost.Tap(BreadPos);
        Assert.Equal(State.PLAY, sm.state);
        Assert.True(Bread.GetComponent<TSScaleSnap>().tgtScale > 3.6f, "each tap grows the balloon");
        EngineHost.Tap(BreadPos);
        Assert.Equal(State.RESULT, sm.state);
        Assert.Contains("Bakery/baloon_burst", EngineHost.PlayedSounds);

        EngineHost.Step(30);
        Assert.Equal(State.SETTING, sm.state);
        Assert.Equal(1, sm.curGuideIndex);
        Assert.False(guide, "the traced guide is gone");
        Assert.StartsWith("guideB", UnityEngine.Object.FindObjectOfType<BakeryGuideGroup>().name);
    }

    [Fact]
    public void LiftingWithADotLeftKeepsTracingAndASurpriseBreadGetsAStrangeFace()
    {
        Build(surprise: true);
        ToMake();
        // Lifting after two dots leaves the last dot untraced, so the state stays MAKE. A later
        // stroke through dot 2 alone completes the guide, and its sound is number 3.
        Trace(Stroke(0, 1));
        EngineHost.Step();
        Assert.Equal(State.MAKE, sm.state);
        Assert.False(Shown(Bread));

        Trace(Stroke(2));
        Assert.Equal(State.PLAY, sm.state);
        Assert.Equal("Bakery/dot/3", EngineHost.PlayedSounds.Last(s => s.StartsWith("Bakery/dot/")));
        Assert.True(sm.isSuprise);
        EngineHost.Step();
        Assert.Contains(face.curSeqObj.name, new[] { "surprise", "dislike" });
    }

    [Fact]
    public void ABreadThatIsNotEatableTakesTapsWithoutABite()
    {
        Build();
        var bread = World.Inactive("bread", null, typeof(TSElement), typeof(TSBakeryItemBread), typeof(BoxCollider2D), typeof(SpriteRenderer));
        bread.GetComponent<SpriteRenderer>().sortingOrder = 1;
        // Swaps in a bread that is not a balloon; a tap must leave it in place.
        sm.Set("breadCircleArray", new[] { EngineHost.MakePrefab(bread) });
        ToMake();
        Trace(Stroke(0, 1, 2));
        Assert.True(Shown(Bread));
        EngineHost.Tap(BreadPos);
        Assert.True(Bread.isRemain);
    }

    [Fact]
    public void EachGuideCountsItsDotsFromOneAndTheGuidesComeRoundAgain()
    {
        Build();
        PlayRound();
        Assert.Equal(1, sm.curGuideIndex);
        EngineHost.PlayedSounds.Clear();
        PlayRound();
        // Two rounds with two guides wrap the index back to 0, and the new guide's dot sounds
        // start again at 1.
        Assert.Equal(0, sm.curGuideIndex);
        Assert.Equal(new[] { "Bakery/dot/1", "Bakery/dot/2", "Bakery/dot/3" }, EngineHost.PlayedSounds.Where(s => s.StartsWith("Bakery/dot/")));
        Assert.StartsWith("guideA", UnityEngine.Object.FindObjectOfType<BakeryGuideGroup>().name);
    }
}
