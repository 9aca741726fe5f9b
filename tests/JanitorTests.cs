/*
 * Each test builds a window-cleaning scene: a canvas prefab, a world of four rooms moved by an
 * easer, a gondola, a wiper dragged through a controller, wind, the shape and a
 * JanitorStateManager that is activated last. Through moves pointer 0 along straight segments and
 * records the highest wipe-sound pitch heard; Wipe makes the full four-point stroke and lifts the
 * finger. The tests follow PLAY, RESULT, MOVE and back to PLAY, checking canvas removal, sounds,
 * the shape's expression, surprise windows and where the world sits after each move.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G13 Janitor: wipe the window with the wiper until it is clean, then the gondola moves to the next one.</summary>
public class JanitorTests
{
    /// <summary>
    /// This is the world's step per window move. Rooms sit at the negated offsets so that the
    /// world's move brings each one to the centre.
    /// </summary>
    static readonly Vector2 MoveUnit = new Vector2(-10, -8);
    JanitorStateManager sm;
    GameObject[] rooms;
    GameObject wiper, world;
    /// <summary>
    /// Keeps the highest pitch seen across every Through call in a test, and only counts pitch
    /// while the sound is playing.
    /// </summary>
    float topPitch;
    TSJanitorShape shape;

    public JanitorTests()
    {
        World.Reset();
        World.Camera2D();
        World.Audio();
        Random.InitState(13);
        // The canvas is only used as a prefab; the state manager creates the live canvas for each
        // window.
        var canvas = World.Inactive("canvas", null, typeof(PaintCanvas), typeof(MeshCollider));
        canvas.transform.localScale = new Vector3(4, 4, 1); // 16 px over 4 units
        canvas.GetComponent<PaintCanvas>().baseTexture = Tex(16);
        EngineHost.MakePrefab(canvas);

        // The building: window i sits where the world's move for index i brings it to the centre.
        world = World.Make("world", Vector3.zero, typeof(EaserMove));
        // Room positions: room0 at (0,0), room1 at (10,0), room2 at (10,8) and room3 at (0,8). For
        // example, room2 plus the world offset (-10,-8) lands at the origin.
        var at = new[] { Vector2.zero, new Vector2(-MoveUnit.x, 0), -MoveUnit, new Vector2(0, -MoveUnit.y) };
        rooms = at.Select((p, i) =>
        {
            var room = World.Inactive("room" + i, world.transform, typeof(JanitorRoom));
            room.transform.localPosition = new Vector3(p.x, p.y, 1);
            // The window frame is the child the live canvas is parented to, which the first test
            // checks.
            World.Inactive("window_flame", room.transform).SetActive(true);
            // The dummy dirt sprite is expected to be disabled once a canvas covers the window.
            room.GetComponent<JanitorRoom>().dirtDummy = World.Inactive("dirt", room.transform, typeof(SpriteRenderer));
            room.GetComponent<JanitorRoom>().dirtDummy.SetActive(true);
            room.SetActive(true);
            return room;
        }).ToArray();

        // The hinge, anchored one unit above the gondola, lets it swing; the third test disables
        // it to read the pushes as velocity.
        var gondola = World.Make("gondola", new Vector3(6, -4.2f, 0), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(HingeJoint2D));
        gondola.GetComponent<BoxCollider2D>().size = new Vector2(3, 1);
        gondola.GetComponent<Rigidbody2D>().gravityScale = 0;
        gondola.GetComponent<HingeJoint2D>().anchor = new Vector2(0, 1);

        wiper = World.Inactive("wiper", null, typeof(TSElement), typeof(Rigidbody2D), typeof(JanitorWiper));
        wiper.transform.position = new Vector3(0, -2, 0);
        wiper.GetComponent<Rigidbody2D>().gravityScale = 0;
        wiper.GetComponent<JanitorWiper>().wipeTex = Tex(8);
        // WipeSource later finds the playing source by this clip's name.
        wiper.GetComponent<JanitorWiper>().Set("wipeSE", Resources.Load<AudioClip>("Janitor/wipe"));
        wiper.SetActive(true);

        // The 6 by 6 collider is where touches start; with relativeMove the wiper follows the
        // finger's movement rather than jumping to it.
        var ctrl = World.Inactive("wiperController", null, typeof(BoxCollider2D), typeof(TSJanitorWiperController));
        ctrl.GetComponent<BoxCollider2D>().size = new Vector2(6, 6);
        ctrl.GetComponent<TSJanitorWiperController>().Set("dragTarget", wiper.GetComponent<TSElement>()).Set("relativeMove", true)
            .jw = wiper.GetComponent<JanitorWiper>();
        ctrl.SetActive(true);

        var wind = World.Inactive("wind");
        Soc(wind, "blow");
        wind.SetActive(true);

        // The shape can only be dragged after moving one unit. Its sequence names are the
        // expressions the tests read back, such as "smile" or "surprise…".
        var sh = World.Inactive("shape", null, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(TSDragableThreshold), typeof(JanitorWiper), typeof(TSJanitorShape));
        sh.transform.position = new Vector3(6, -3, 0);
        sh.GetComponent<BoxCollider2D>().size = new Vector2(1, 2);
        sh.GetComponent<Rigidbody2D>().gravityScale = 0;
        sh.GetComponent<TSDragableThreshold>().Set("thresholdDistance", 1f);
        sh.GetComponent<JanitorWiper>().wipeTex = Tex(8);
        Soc(sh, "clean", "smile", "surprise1", "surprise2", "surprise3", "surprise4", "wipe", "normal", "land", "fall");
        shape = sh.GetComponent<TSJanitorShape>().Set("gondola", gondola);
        sh.SetActive(true);

        var main = World.Inactive("JanitorStateManager", null, typeof(JanitorStateManager));
        sm = main.GetComponent<JanitorStateManager>();
        // One plain room prefab and one inside character, so instance names read "curtain(Clone)"
        // and "cat(Clone)".
        sm.Set("normalRooms", new[] { Prefab("curtain") }).Set("insideCharaArray", new[] { Prefab("cat") }).Set("wiper", wiper.GetComponent<JanitorWiper>())
          .Set("windSOC", wind.GetComponent<SequencialObjectController>());
        sm.canvasPrefab = canvas;
        sm.gondola = gondola.GetComponent<Rigidbody2D>();
        sm.worldMoveTgt = world.GetComponent<EaserMove>();
        sm.moveUnit = MoveUnit;
        sm.rooms = rooms;
        main.SetActive(true);
    }

    static GameObject Prefab(string name) { return EngineHost.MakePrefab(World.Inactive(name, null, typeof(SpriteRenderer))); }

    /// <summary>
    /// A size by size texture filled with opaque white.
    /// </summary>
    static Texture2D Tex(int size)
    {
        var t = new Texture2D(size, size);
        t.SetPixels(Enumerable.Repeat(Color.white, size * size).ToArray());
        return t;
    }

    /// <summary>
    /// Adds a fresh controller whose named children start inactive and are then all switched on.
    /// </summary>
    static void Soc(GameObject go, params string[] names)
    {
        var soc = go.AddComponent<SequencialObjectController>();
        soc.awakeSeq = "";
        soc.seqObjList = names.Select(n => new SequencialObject
        {
            name = n,
            objList = new[] { World.Inactive(n, go.transform, typeof(SpriteRenderer)) }
        }).ToArray();
        foreach (var s in soc.seqObjList) s.objList[0].SetActive(true);
    }

    /// <summary>Pointer 0 from the first point through the others (frames each), then held there a moment.</summary>
    void Through(int frames, params Vector3[] points)
    {
        // For each segment, frame f of frames places the pointer at fraction f/frames. With 8
        // frames it lands exactly on each end point and never revisits the start. Pitch is sampled
        // after every step.
        for (int i = 1; i < points.Length; i++)
            for (int f = 1; f <= frames; f++)
            {
                EngineHost.MoveTo(0, points[i - 1] + (points[i] - points[i - 1]) * (f / (float)frames));
                EngineHost.Step();
                var s = WipeSource;
                if (s != null && s.isPlaying) topPitch = Mathf.Max(topPitch, s.pitch);
            }
        // The pointer stays pressed at the last point for five more frames.
        EngineHost.Step(5);
    }

    /// <summary>
    /// The stroke runs right along y=1 from -1.75 to 3.5, down to y=-1, then left to -3.5.
    /// </summary>
    static readonly Vector3[] Passes = { new Vector3(-1.75f, 1, 0), new Vector3(3.5f, 1, 0), new Vector3(3.5f, -1, 0), new Vector3(-3.5f, -1, 0) };

    /// <summary>Two quick passes across the window in the centre, then the finger is lifted.</summary>
    void Wipe()
    {
        // The press gets its own frame before any movement, so the grab registers at the first
        // point.
        EngineHost.PressAt(0, Passes[0]);
        EngineHost.Step();
        Through(8, Passes);
        EngineHost.ReleasePointer(0);
        EngineHost.Step();
    }

    AudioSource WipeSource
    {
        // Returns null when no AudioManager source has the wipe clip.
        get { return Object.FindObjectOfType<AudioManager>().GetComponents<AudioSource>().FirstOrDefault(s => s.clip != null && s.clip.name == "Janitor/wipe"); }
    }

    Transform WindowOf(int room) { return rooms[room].transform.Find("window_flame"); }

    [Fact]
    public void WipingTheWindowCleanGivesTheResultThenTheNextWindowGetsANewCanvas()
    {
        EngineHost.Step(2);
        Assert.Equal(JanitorStateManager.SceneState.PLAY, sm.state);
        var canvas = sm.curCanvas;
        Assert.Same(WindowOf(0), canvas.transform.parent);
        Assert.Equal("curtain(Clone)", rooms[0].GetComponent<JanitorRoom>().insideObject.name);
        Assert.False(rooms[0].GetComponent<JanitorRoom>().dirtDummy.GetComponent<SpriteRenderer>().enabled, "the canvas replaces the dummy dirt");

        EngineHost.PressAt(0, Passes[0]);
        EngineHost.Step();
        // After the top pass alone, the canvas is partly clean, with a blank rate between 0.3 and
        // 0.8, and the round continues.
        Through(8, Passes[0], Passes[1]);
        Assert.InRange(canvas.blankRate, 0.3f, 0.8f);
        Assert.Equal(JanitorStateManager.SceneState.PLAY, sm.state);
        Assert.True(WipeSource.isPlaying && WipeSource.loop);
        Assert.True(topPitch > 1, "a fast stroke raises the wipe sound's pitch");
        Through(8, Passes[1], Passes[2], Passes[3]);
        // The remaining legs clean the canvas, and RESULT must follow within 30 frames.
        Assert.True(World.StepUntil(() => sm.state == JanitorStateManager.SceneState.RESULT, 30));
        Assert.False(canvas, "the clean canvas is removed");
        Assert.Contains("_Common/fanfareA", EngineHost.PlayedSounds);
        Assert.Contains("Janitor/_NA/dekita", EngineHost.PlayedSounds);
        Assert.Equal("smile", shape.GetComponent<SequencialObjectController>().seqObjName);

        // The finger is still down at this point, yet the wiper is no longer grabbed.
        Assert.False(wiper.GetComponent<TSElement>().isGrabbed, "the round's forced touch end releases the wiper the finger still holds");
        Assert.True(WipeSource == null || !WipeSource.isPlaying);
        EngineHost.ReleasePointer(0);
        EngineHost.Step();

        Assert.True(World.StepUntil(() => sm.state == JanitorStateManager.SceneState.MOVE, 100));
        Assert.True(World.StepUntil(() => sm.state == JanitorStateManager.SceneState.PLAY, 120));
        // After one move the world sits at (-10,0), which centres room1, and a new canvas starts
        // fully dirty.
        Assert.Equal(new Vector3(MoveUnit.x, 0, 0), world.transform.position);
        Assert.Same(rooms[1], sm.curRoom);
        Assert.Same(WindowOf(1), sm.curCanvas.transform.parent);
        Assert.Equal(0f, sm.curCanvas.blankRate);
        Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ASurpriseWindowHoldsTheResultLongerAndTheNextWindowIsPlain()
    {
        // A rate of 1 makes the first window a surprise.
        sm.Set("insideCharaRate", 1f); // the chance after ten plain windows
        EngineHost.Step(2);
        Assert.True(sm.isInsideChara);
        Assert.Equal("cat(Clone)", rooms[0].GetComponent<JanitorRoom>().insideObject.name);

        Wipe();
        Assert.Equal(JanitorStateManager.SceneState.RESULT, sm.state);
        Assert.Contains("Janitor/_NA/gege", EngineHost.PlayedSounds);
        Assert.StartsWith("surprise", shape.GetComponent<SequencialObjectController>().seqObjName);
        // A surprise RESULT still holds after 120 frames.
        EngineHost.Step(120);
        Assert.Equal(JanitorStateManager.SceneState.RESULT, sm.state);
        Assert.True(World.StepUntil(() => sm.state == JanitorStateManager.SceneState.PLAY, 120));
        Assert.False(sm.isInsideChara, "the chance starts again from zero");
        Assert.Equal("curtain(Clone)", rooms[1].GetComponent<JanitorRoom>().insideObject.name);
    }

    [Fact]
    public void TheGondolaTravelsALoopOfFourWindowsAndClimbsTwoFloorsPerLoop()
    {
        // The world positions after each of four moves. The fourth returns to room0 with the world
        // at (0,-16), two floors of 8 units below the start.
        var expected = new[] { new Vector2(MoveUnit.x, 0), MoveUnit, new Vector2(0, MoveUnit.y), new Vector2(0, 2 * MoveUnit.y) };
        sm.gondola.GetComponent<HingeJoint2D>().enabled = false; // free, so the swing pushes show in its velocity
        EngineHost.Step(2);
        foreach (var tgt in expected)
        {
            Wipe();
            Assert.Equal(JanitorStateManager.SceneState.RESULT, sm.state);
            // The velocity is taken before the move; its change over the whole move must stay
            // under 1.
            var before = sm.gondola.velocity;
            Assert.True(World.StepUntil(() => sm.state == JanitorStateManager.SceneState.PLAY, 300));
            Assert.Equal((Vector3)tgt, world.transform.position);
            Assert.True((sm.gondola.velocity - before).magnitude < 1, "the pushes follow the world's acceleration, not the distance moved");
        }
        Assert.Same(rooms[0], sm.curRoom);
    }
}
