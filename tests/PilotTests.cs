/*
 * Builds the flight scene by hand: environment, cockpit, plane, a shape sequence, a draggable
 * wheel, the button and PilotStateManager. The tests then check the manager's reactions to the
 * Space key, button taps, wheel drags and device tilt. The manager is activated last, after its
 * private fields are filled through Set. The constructor steps one frame, so its start-up work has
 * run before any test; that work is what the first test checks for one building and the room
 * noise. The visible shape is read as the name of the current entry in the
 * SequencialObjectController.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G16 Pilot: steering, the Space boost, three quick button taps into third-person mode, the wheel dragged out of control.</summary>
public class PilotTests
{
    PilotStateManager sm;
    SequencialObjectController soc;
    GameObject plane, cockpit, handle, env;
    /// <summary>
    /// Tap and drag points lying on the button and wheel colliders.
    /// </summary>
    static readonly Vector3 BtnPos = new Vector3(3, -3, 0), HandlePos = new Vector3(-2, -3, 0);

    public PilotTests()
    {
        World.Reset();
        Random.InitState(16);
        World.Camera2D();
        World.Audio();
        Build();
        EngineHost.Step();
    }

    /// <summary>
    /// Zero gravity keeps physics steps from pulling the body down.
    /// </summary>
    static GameObject Body(string name, Vector3 pos, params System.Type[] types)
    {
        var go = World.Make(name, pos, types);
        go.GetComponent<Rigidbody2D>().gravityScale = 0;
        return go;
    }

    /// <summary>
    /// The offsetX child is what the boost test looks for with a nonzero local x under env.
    /// </summary>
    static GameObject BuildPrefab(string name)
    {
        var b = World.Inactive(name, null, typeof(PilotBuildsBehaviour));
        World.Inactive("offsetX", b.transform, typeof(SpriteRenderer)).SetActive(true);
        return EngineHost.MakePrefab(b);
    }

    void Build()
    {
        // Buildings are counted under env, and its rotation target is checked against the
        // steering.
        env = Body("env", Vector3.zero, typeof(Rigidbody2D), typeof(TSRotationSnap));
        cockpit = World.Make("cockpit", new Vector3(0, -4, 0), typeof(EaserScale));
        plane = Body("plane", Vector3.zero, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(TSRotationSnap), typeof(EaserAlpha));
        // Collider off and alpha 0 at start; entering third-person mode turns both on in the first
        // test.
        plane.GetComponent<BoxCollider2D>().enabled = false;
        plane.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);

        var shape = World.Inactive("shape", null, typeof(SequencialObjectController));
        soc = shape.GetComponent<SequencialObjectController>();
        // Each of the three loopable entries owns one inactive child, switched on with SetActive
        // when it becomes current.
        soc.controllBySetActive = true;
        soc.seqObjList = new[] { "normal", "surprise1", "surprise2" }
            .Select(n => new SequencialObject { name = n, loopable = true, objList = new[] { World.Inactive(n, shape.transform) } }).ToArray();
        shape.SetActive(true);

        handle = World.Inactive("handle", null, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(TSDragableThreshold), typeof(PilotHandleBehaviour));
        handle.transform.position = HandlePos;
        handle.GetComponent<Rigidbody2D>().gravityScale = 0;
        // Threshold 1: the drag test moves 0.5 (still held) and then 3 (out of control).
        handle.GetComponent<TSDragableThreshold>().Set("thresholdDistance", 1f);
        handle.SetActive(true);
        World.Make("PilotBtn", BtnPos, typeof(BoxCollider2D), typeof(PilotBtn));

        var go = World.Inactive("PilotStateManager", null, typeof(PilotStateManager));
        sm = go.GetComponent<PilotStateManager>();
        // Heights: max 40, min 0, space 30; the tilt test relies on the 30 and 40.
        sm.Set("tgtMaxHeight", World.Make("max", new Vector3(0, 40, 0)).transform)
          .Set("tgtMinHeight", World.Make("min", Vector3.zero).transform)
          .Set("tgtSpaceHeight", World.Make("space", new Vector3(0, 30, 0)).transform)
          .Set("shapeSOC", soc).Set("plane", plane)
          .Set("baseBuild", BuildPrefab("base")).Set("buildsArray", new[] { BuildPrefab("tower") })
          .Set("buildsInterval", 100f);
        sm.cockpit = cockpit.transform;
        sm.handle = handle.transform;
        sm.env = env.transform;
        go.SetActive(true);
    }

    int Builds { get { return env.GetComponentsInChildren<PilotBuildsBehaviour>().Length; } }
    /// <summary>
    /// Reads the manager's private mode flag through Get.
    /// </summary>
    bool TPS { get { return sm.Get<bool>("isTPSMode"); } }

    [Fact]
    public void SpaceBoostsToThirtyAndThreeQuickTapsEnterThirdPersonMode()
    {
        Assert.Equal(1, Builds);
        Assert.Contains("Pilot/room_noise", EngineHost.PlayedSounds);

        // Holding Space for 300 frames brings dirSpeed to 30 and shows surprise1.
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Step(300);
        Assert.Equal(30f, sm.dirSpeed);
        Assert.Equal("surprise1", soc.seqObjName);
        Assert.Contains("Pilot/rocket_engine", EngineHost.PlayedSounds);
        Assert.True(Builds > 3, "buildings come by distance, faster at speed");
        Assert.True(env.transform.GetComponentsInChildren<Transform>().Any(t => t.name == "offsetX" && t.localPosition.x != 0));

        // 30 frames after release the speed is back to 3 and the shape to normal.
        EngineHost.ReleaseKey(KeyCode.Space);
        EngineHost.Step(30);
        Assert.Equal(3f, sm.dirSpeed);
        Assert.Equal("normal", soc.seqObjName);

        // No frames pass between the three taps, so they count as quick, unlike the 40-frame gaps
        // in the slow-tap test.
        for (int i = 0; i < 3; i++) EngineHost.Tap(BtnPos);
        Assert.True(TPS);
        Assert.Contains("Pilot/shun", EngineHost.PlayedSounds);
        Assert.False(plane.GetComponent<Collider2D>().enabled);
        // At 0.75 s the collider is on; a further 0.5 s leaves the cockpit at scale 0.04 and the
        // plane opaque.
        EngineHost.StepSeconds(0.75f);
        Assert.True(plane.GetComponent<Collider2D>().enabled, "the plane's collider is on 0.7 s later");
        EngineHost.StepSeconds(0.5f);
        Assert.Equal(0.04f, cockpit.transform.localScale.x, 3);
        Assert.Equal(1f, plane.GetComponent<SpriteRenderer>().color.a, 3);

        // In TPS the plane banks against the steering (no code leaves TPS: LeaveTPSMode has no caller).
        EngineHost.SetAcceleration(new Vector3(0.5f, 0, 0));
        EngineHost.Step(60);
        Assert.True(sm.dirCenter.x > 1);
        // The plane's target is the negated dirCenter.x while env's equals it, so the two bank
        // opposite ways.
        Assert.Equal(-sm.dirCenter.x, plane.GetComponent<TSRotationSnap>().tgtRotation, 3);
        Assert.Equal(sm.dirCenter.x, env.GetComponent<TSRotationSnap>().tgtRotation, 3);
    }

    [Fact]
    public void WheelDraggedPastItsThresholdLosesControlUntilReleased()
    {
        EngineHost.PressAt(0, HandlePos);
        EngineHost.Step();
        // 0.5 is inside the threshold of 1, so control is kept.
        EngineHost.MoveTo(0, HandlePos + new Vector3(0.5f, 0, 0));
        EngineHost.Step(3);
        Assert.False(sm.isUncontroll, "within the threshold the wheel is still held");

        EngineHost.MoveTo(0, HandlePos + new Vector3(3, 0, 0));
        EngineHost.Step(60);
        Assert.True(sm.isUncontroll);
        Assert.Equal("surprise2", soc.seqObjName);
        // Either narration clip satisfies this; which one plays is not fixed.
        Assert.Contains(EngineHost.PlayedSounds, s => s == "Pilot/_NA/uwa" || s == "Pilot/_NA/yamete");
        Assert.Equal(30f, sm.Get<float>("speedTgt"));
        Assert.NotEqual(0f, env.GetComponent<Rigidbody2D>().angularVelocity);
        Assert.NotEqual(sm.Get<Vector3>("cockDefPos"), cockpit.transform.position);

        // After release, 40 frames restore control, the normal shape, speed 3 and the cockpit's
        // default position.
        EngineHost.ReleasePointer(0);
        EngineHost.Step(40);
        Assert.False(sm.isUncontroll);
        Assert.Equal("normal", soc.seqObjName);
        Assert.Equal(3f, sm.dirSpeed);
        Assert.Equal(sm.Get<Vector3>("cockDefPos"), cockpit.transform.position);
    }

    [Fact]
    public void SlowTapsDecayAndStayInCockpit()
    {
        // 40 frames between each of four taps are too slow to add up to third-person mode, so the
        // cockpit keeps scale 1.
        for (int i = 0; i < 4; i++) { EngineHost.Tap(BtnPos); EngineHost.Step(40); }
        Assert.False(TPS);
        Assert.DoesNotContain("Pilot/shun", EngineHost.PlayedSounds);
        Assert.Equal(1f, cockpit.transform.localScale.x);
    }

    [Fact]
    public void TiltUpClimbsIntoSpaceWithinTheHeightRange()
    {
        // Forward tilt climbs until isInSpace; after 2000 more frames the height stays at most 40,
        // with 0.01 allowed for rounding.
        EngineHost.SetAcceleration(new Vector3(0, 0, 1));
        Assert.True(World.StepUntil(() => sm.isInSpace, 3000));
        EngineHost.Step(2000);
        Assert.True(sm.planeHeight <= 40.01f);
        EngineHost.SetAcceleration(new Vector3(0, 0, -1));
        Assert.True(World.StepUntil(() => !sm.isInSpace, 3000));
    }
}
