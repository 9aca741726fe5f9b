/*
 * Each test builds a painter scene. Three strips, each carrying pictures with ids 1, 2, 3, 8 and
 * 9, are dragged sideways and grid-snapped by Width. PainterMain compares the pictures at the
 * centre against the model's face: a match gives RESULT, all 8s give BOMB and all 9s give ROCKET,
 * and each ends in CHANGE and a new PAINT. Swipe drags one strip by its chosen picture's offset,
 * and the tests then check states, sounds, poses, the easel and whether the group and rocket are
 * active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G14 Painter: swipe the three strips until they show the model's face, or set off a bomb or rocket.</summary>
public class PainterTests
{
    /// <summary>
    /// Width is both the group's picture spacing and the snap step, so a snapped strip lines a
    /// picture up at x = 0.
    /// </summary>
    const float Width = 2;
    /// <summary>
    /// Field names of the three picture lists, indexed by strip: top, middle and bottom.
    /// </summary>
    static readonly string[] Lists = { "topPartsList", "midPartsList", "botPartsList" };
    PainterMain main;
    PainterPartsGroup group;
    GameObject[] strips = new GameObject[3], models;
    ActiveObjectSelector easel, pose;
    GameObject easelLine;

    public PainterTests()
    {
        World.Reset();
        World.Camera2D();
        World.Audio();
        Random.InitState(11);
        // Faces are 1-based: face n is models[n - 1], and each model has a normal and a smile
        // sequence.
        models = new[] { 1, 2, 3 }.Select(i =>
        {
            var m = World.Inactive("model" + i);
            var soc = m.AddComponent<SequencialObjectController>();
            soc.awakeSeq = "";
            soc.seqObjList = new[] { "normal", "smile" }.Select(n => new SequencialObject { name = n, objList = new[] { Child(m, n) } }).ToArray();
            return m;
        }).ToArray();
        Aos("models", models);
        easel = Aos("easel", Child(null, "easel0"), Child(null, "easel1"));
        easelLine = Child(null, "easelLine");
        var wiggle = World.Make("camWiggle", Vector3.zero, typeof(PosWiggler));

        var g = World.Inactive("parts", null, typeof(PainterPartsGroup));
        group = g.GetComponent<PainterPartsGroup>().Set("PARTS_WIDTH", Width).Set("swipeSE", Clip("swipe"));
        for (int s = 0; s < 3; s++)
        {
            var strip = strips[s] = World.Inactive("strip" + s, g.transform, typeof(BoxCollider2D), typeof(Rigidbody2D),
                typeof(PainterPartsController), typeof(TSDragableLimitedLocal), typeof(TSPositionSnapLocal));
            // The strips sit at local y 2, 0 and -2.
            strip.transform.localPosition = new Vector3(0, 2 - 2 * s, 0);
            strip.GetComponent<BoxCollider2D>().size = new Vector2(10, 1.6f);
            strip.GetComponent<Rigidbody2D>().gravityScale = 0;
            strip.GetComponent<Rigidbody2D>().drag = 10;
            // Each strip can move up to 50 units sideways and not at all vertically.
            strip.GetComponent<TSDragableLimitedLocal>().Set("limitDistance", new Vector2(50, 0));
            strip.GetComponent<TSPositionSnapLocal>().Set("gridSnap", new Vector2(Width, 0)).awakePosition = true;
            strip.SetActive(true);
            // Every strip gets the same five ids. Each picture follows its strip through moveTgt,
            // and its id is written to the private _partID field.
            group.Set(Lists[s], new[] { 1, 2, 3, 8, 9 }.Select(id =>
            {
                var pic = World.Inactive("pic" + id, g.transform, typeof(SpriteRenderer), typeof(PainterParts));
                pic.SetActive(true);
                return pic.GetComponent<PainterParts>().Set("moveTgt", strip.transform).Set("_partID", id);
            }).ToList());
        }
        g.SetActive(true);

        var sh = World.Inactive("shape", null, typeof(BoxCollider2D), typeof(ActiveObjectSelector), typeof(CallMethodAfterManageSE), typeof(PainterShape));
        sh.transform.position = new Vector3(7, -4, 0);
        sh.GetComponent<PainterShape>().Set("normalNA", new[] { Clip("normalNA") });
        pose = sh.GetComponent<ActiveObjectSelector>();
        // The test expects pose index 2 on success, 3 on a bomb and 0 while painting.
        pose.objArray = Enumerable.Range(0, 4).Select(i => Child(sh, "pose" + i)).ToArray();
        sh.SetActive(true);

        var rocket = World.Inactive("rocket", null, typeof(EaserMove));
        rocket.GetComponent<EaserMove>().tgtPos = new Vector3(0, 10, 0);
        var go = World.Inactive("PainterMain", null, typeof(PainterMain));
        main = go.GetComponent<PainterMain>();
        // The model selector is the parent object that Aos created for the models.
        main.Set("curPartsGroup", group).Set("modelAOS", models[0].transform.parent.GetComponent<ActiveObjectSelector>())
            .Set("topParts", Body(0)).Set("middleParts", Body(1)).Set("bottomParts", Body(2))
            .Set("bomFlashPrefab", EngineHost.MakePrefab(World.Inactive("flash"))).Set("bomSmokePrefab", EngineHost.MakePrefab(World.Inactive("smoke")))
            .Set("rocketPrefab", EngineHost.MakePrefab(rocket)).Set("easelAos", easel).Set("camWiggle", wiggle.GetComponent<PosWiggler>())
            .Set("easelLine", easelLine).Set("successSE", Clip("success")).Set("successNA", new[] { Clip("successNA") })
            .Set("surpriseNA", Clip("surpriseNA")).Set("explosionSE", Clip("explosion")).Set("rocketSE", Clip("rocket"));
        go.SetActive(true);
    }

    static AudioClip Clip(string name) { return Resources.Load<AudioClip>("Painter/" + name); }

    static GameObject Child(GameObject parent, string name)
    {
        var c = World.Inactive(name, parent ? parent.transform : null, typeof(SpriteRenderer));
        c.SetActive(true);
        return c;
    }

    /// <summary>
    /// Reparents the objects while keeping their local positions and makes them the selector's
    /// choices.
    /// </summary>
    static ActiveObjectSelector Aos(string name, params GameObject[] objs)
    {
        var a = World.Make(name, Vector3.zero, typeof(ActiveObjectSelector)).GetComponent<ActiveObjectSelector>();
        foreach (var o in objs) o.transform.SetParent(a.transform, false);
        a.objArray = objs;
        return a;
    }

    Rigidbody2D Body(int s) { return strips[s].GetComponent<Rigidbody2D>(); }
    /// <summary>
    /// Reads the private curCorrectID, a 1-based model number.
    /// </summary>
    int Face { get { return main.Get<int>("curCorrectID"); } }

    /// <summary>Swipes strip s sideways until the picture with the id sits at the centre, then lets go.</summary>
    void Swipe(int s, int id)
    {
        var pic = group.Get<List<PainterParts>>(Lists[s]).First(p => p.partID == id);
        // The offset is the picture's local x in the group, and the strip is dragged by its
        // negative. For example, off = 4 moves the strip 4 units left over 11 frames (f = 0 to
        // 10). A picture already centred gets no drag.
        float off = pic.transform.localPosition.x;
        if (off == 0) return;
        var from = strips[s].transform.position;
        EngineHost.PressAt(0, from);
        for (int f = 0; f <= 10; f++) { EngineHost.MoveTo(0, from - new Vector3(off * f / 10, 0, 0)); EngineHost.Step(); }
        EngineHost.Step(10);
        EngineHost.ReleasePointer(0);
        // The finger holds 10 frames, then gets 20 frames after release for the snap to settle.
        EngineHost.Step(20);
    }

    void SwipeAll(int id) { for (int s = 0; s < 3; s++) Swipe(s, id); }

    [Fact]
    public void StripsSwipedToTheModelsFaceGiveTheResultAndANewFaceFollows()
    {
        EngineHost.StepSeconds(1.1f);
        Assert.Equal(PainterMain.SceneState.PAINT, main.state);
        int face = Face;
        Assert.True(models[face - 1].activeSelf);
        Assert.Equal("normal", models[face - 1].GetComponent<SequencialObjectController>().seqObjName);
        // CheckCurrentId equals face × 111 once all three strips show the face, for example 222
        // for face 2, so the strips must not match before the swipe.
        Assert.NotEqual(face * 111, group.CheckCurrentId());

        SwipeAll(face);
        Assert.Contains("Painter/swipe", EngineHost.PlayedSounds);
        Assert.True(World.StepUntil(() => main.state != PainterMain.SceneState.PAINT, 120));
        Assert.Equal(PainterMain.SceneState.RESULT, main.state);
        Assert.Equal(face * 111, group.CheckCurrentId());
        Assert.Contains("Painter/success", EngineHost.PlayedSounds);
        Assert.Equal("smile", models[face - 1].GetComponent<SequencialObjectController>().seqObjName);
        Assert.Equal(2, pose.curObjIndex);

        // The result lasts until CHANGE, which brings a different face and swaps which model is
        // active.
        EngineHost.StepSeconds(2.6f);
        Assert.Equal(PainterMain.SceneState.CHANGE, main.state);
        Assert.NotEqual(face, Face);
        Assert.True(models[Face - 1].activeSelf && !models[face - 1].activeSelf);
        EngineHost.StepSeconds(1.1f);
        Assert.Equal(PainterMain.SceneState.PAINT, main.state);
        Assert.Equal(0, pose.curObjIndex);
        foreach (var l in Lists)
            Assert.Equal(0f, group.Get<List<PainterParts>>(l)[0].transform.localPosition.x, 3); // wherever the last swipe left the strip
        Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void EightsAllRoundSetOffTheBombAndTheEaselBreaks()
    {
        EngineHost.StepSeconds(1.1f);
        SwipeAll(8);
        Assert.True(World.StepUntil(() => main.state == PainterMain.SceneState.BOMB, 120));
        Assert.Contains("Painter/surpriseNA", EngineHost.PlayedSounds);
        Assert.Equal(3, pose.curObjIndex);
        // The explosion sound has not played on entering BOMB; it plays within the next 2.1
        // seconds, when the easel switches to its broken image and the strips hide.
        Assert.DoesNotContain("Painter/explosion", EngineHost.PlayedSounds);

        EngineHost.StepSeconds(2.1f);
        Assert.Contains("Painter/explosion", EngineHost.PlayedSounds);
        Assert.Equal(1, easel.curObjIndex);
        Assert.False(group.gameObject.activeSelf);
        Assert.True(World.StepUntil(() => main.state == PainterMain.SceneState.PAINT, 150));
        Assert.True(group.gameObject.activeSelf);
        Assert.Equal(0, easel.curObjIndex);
    }

    [Fact]
    public void NinesAllRoundLaunchTheRocketAndTheStripsComeBackForTheNextFace()
    {
        EngineHost.StepSeconds(1.1f);
        SwipeAll(9);
        Assert.True(World.StepUntil(() => main.state == PainterMain.SceneState.ROCKET, 120));
        // The spawned rocket is found by its clone name and must already be moving.
        var rocket = GameObject.Find("rocket(Clone)");
        Assert.True(rocket.GetComponent<EaserMove>().isMoving);
        Assert.Contains("Painter/rocket", EngineHost.PlayedSounds);
        Assert.False(easelLine.activeSelf);
        Assert.False(group.gameObject.activeSelf);

        EngineHost.StepSeconds(3.1f);
        // After 3.1 seconds the rocket is destroyed, and a destroyed Unity object converts to
        // false.
        Assert.False(rocket, "the rocket is gone after 3 s");
        Assert.Equal(PainterMain.SceneState.CHANGE, main.state);
        Assert.True(World.StepUntil(() => main.state == PainterMain.SceneState.PAINT, 90));
        Assert.True(easelLine.activeSelf && group.gameObject.activeSelf);
    }
}
