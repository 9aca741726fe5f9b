/*
 * Builds flower band members by hand and moves them with World.Carry, checking how
 * FlowerStateManager's loop clock (bandTime, pitch, isPlaying) and the staged members' looping
 * AudioSources keep in step. The constructor makes one stage at (3, 0) and the manager; each test
 * then creates its own members. Flower pairs each live member with a prefab of itself, and the
 * tests expect a copy to appear at home when a flower leaves it. Every member plays the same
 * 4-second part, so loop wraps and restart counts are checked against that length, or against 4 /
 * 1.2 ≈ 3.33 s once the cage raises the pitch.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G11 Florist band: flowers dragged onto stages play their parts in step with the band's loop clock.</summary>
public class FlowerTests
{
    /// <summary>
    /// Carrying from Home to StagePos drops a flower on the stage.
    /// </summary>
    static readonly Vector3 Home = new Vector3(-3, 0, 0), StagePos = new Vector3(3, 0, 0);
    readonly FlowerStateManager fsm;
    /// <summary>
    /// Every member plays this clip, so counting "Florist/part" in the played sounds counts part
    /// starts.
    /// </summary>
    readonly AudioClip part = AudioClip.Create("Florist/part", 44100 * 4, 1, 44100, false); // 4 s

    public FlowerTests()
    {
        World.Reset();
        World.Camera2D();
        World.Audio();
        // The stage's myOrder is 10.
        World.Make("stage", StagePos, typeof(FlowerBandStage)).GetComponent<FlowerBandStage>().myOrder = 10;
        fsm = World.Make("FlowerStateManager", Vector3.zero, typeof(FlowerStateManager)).GetComponent<FlowerStateManager>();
    }

    /// <summary>A member built inactive: body, collider, snap home, threshold drag, SOC with frames "001".."003".</summary>
    GameObject Member<T>(string name, Vector3 pos, params string[] seqNames) where T : TSFlowerBand
    {
        var go = World.Inactive(name, null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D),
            typeof(TSElement), typeof(TSPositionSnap), typeof(TSDragableThreshold), typeof(SequencialObjectController), typeof(T));
        go.transform.position = pos;
        go.GetComponent<Rigidbody2D>().gravityScale = 0;
        // The member snaps back to where it woke when not placed.
        go.GetComponent<TSPositionSnap>().awakePosition = true;
        // A drag starts only after the pointer moves 0.5 units.
        go.GetComponent<TSDragableThreshold>().Set("thresholdDistance", 0.5f);
        var frames = new[] { "001", "002", "003" }.Select(n => World.Inactive(n, go.transform, typeof(SpriteRenderer))).ToArray();
        foreach (var f in frames) f.SetActive(true);
        var soc = go.GetComponent<SequencialObjectController>();
        soc.awakeSeq = "";
        // Two empty-named sequences come first, then seqNames; every sequence shows the same three
        // frames.
        soc.seqObjList = new[] { "", "" }.Concat(seqNames).Select(n => new SequencialObject { name = n, objList = frames }).ToArray();
        go.GetComponent<T>().myBandPart = part;
        return go;
    }

    TSFlowerBand Flower(Vector3 pos)
    {
        // The prefab is made from a member built at the origin and never activated here.
        var prefab = EngineHost.MakePrefab(Member<TSFlowerBand>("flower", Vector3.zero));
        var go = Member<TSFlowerBand>("flower", pos);
        go.GetComponent<TSFlowerBand>().Set("myPrefab", prefab);
        // The live member is activated only after myPrefab is set.
        go.SetActive(true);
        return go.GetComponent<TSFlowerBand>();
    }

    /// <summary>
    /// Playing, looping sources on the AudioManager: one per staged part.
    /// </summary>
    AudioSource[] Looping() { return AudioManager.Instance.GetComponents<AudioSource>().Where(s => s.isPlaying && s.loop).ToArray(); }

    [Fact]
    public void FlowerDroppedOnStagePlaysItsLoopFromTheStartAndAHomeFlowerReplacesIt()
    {
        var flower = Flower(Home);
        EngineHost.Step();
        // The clock stays at 0 until something is staged.
        Assert.Equal(0f, fsm.bandTime);

        World.Carry(Home, StagePos);
        var stage = Object.FindObjectOfType<FlowerBandStage>();
        Assert.Same(flower.myStage, stage);
        Assert.Same(flower, stage.stageSprite);
        Assert.Equal(new[] { "Florist/part" }, EngineHost.PlayedSounds);
        var src = Assert.Single(Looping());
        // The first staged member's source starts within 0.05 s of the start.
        Assert.True(src.time < 0.05f, "the first member starts its part at time 0");
        Assert.Equal("play", flower.GetComponent<SequencialObjectController>().seqObjName);
        var next = Object.FindObjectsOfType<TSFlowerBand>().Single(f => f != flower);
        // A replacement member now stands at Home.
        Assert.Equal(Home, next.transform.position);

        EngineHost.StepSeconds(1f);
        Assert.True(fsm.isPlaying);
        // One second later the clock reads about 1 s.
        Assert.InRange(fsm.bandTime, 0.9f, 1.1f);
        EngineHost.StepSeconds(3.2f);
        // 1 + 3.2 = 4.2 s has passed, so the clock is about 0.2 s.
        Assert.InRange(fsm.bandTime, 0.1f, 0.3f); // wrapped at the 4 s loop
        // The wrap starts the part a second time, still on a single looping source.
        Assert.Equal(2, EngineHost.PlayedSounds.Count(s => s == "Florist/part"));
        Assert.Single(Looping());
    }

    [Fact]
    public void FlowerDroppedOffStageIsDismissedAndPlaysNothing()
    {
        var flower = Flower(Home);
        EngineHost.Step();
        // (0, 3) is off the stage, so the flower is dismissed.
        World.Carry(Home, new Vector3(0, 3, 0));
        Assert.Null(flower.myStage);
        Assert.False(flower.enabled);
        Assert.False(flower.GetComponent<Collider2D>().enabled, "hidden at once");
        Assert.Empty(EngineHost.PlayedSounds);
        EngineHost.StepSeconds(1.1f);
        Assert.False(flower, "destroyed a second later");
        // Nothing staged, so the band is not playing.
        Assert.False(fsm.isPlaying);
        Assert.Single(Object.FindObjectsOfType<TSFlowerBand>()); // the home replacement
    }

    [Fact]
    public void SecondMemberJoinsInStepAndDismissesTheOccupant()
    {
        var first = Flower(Home);
        // The second member waits 3 units below Home.
        var second = Flower(new Vector3(-3, -3, 0));
        EngineHost.Step();
        World.Carry(Home, StagePos);
        // Two seconds into the loop before the second member is carried over.
        EngineHost.StepSeconds(2f);
        World.Carry(new Vector3(-3, -3, 0), StagePos);
        Assert.Same(second, Object.FindObjectOfType<FlowerBandStage>().stageSprite);
        // The occupant loses the stage and is disabled; only one part keeps looping.
        Assert.Null(first.myStage);
        Assert.False(first.enabled);
        var src = Assert.Single(Looping());
        Assert.InRange(src.time, 2.3f, 3f); // the band's progress, about 2.8 s into the 4 s loop
    }

    [Fact]
    public void ShapeActsOnlyWhenTouchedOffStage()
    {
        // Sequences play, normal, act1 and act2 follow the two empty ones.
        var go = Member<TSFlowerBandShape>("shape", Home, "play", "normal", "act1", "act2");
        go.SetActive(true);
        var soc = go.GetComponent<SequencialObjectController>();
        EngineHost.Step();
        EngineHost.PressAt(0, Home);
        EngineHost.Step();
        // Pressed off the stage, it switches to an act sequence.
        Assert.StartsWith("act", soc.seqObjName);
        EngineHost.ReleasePointer(0);
        EngineHost.Step();

        World.Carry(Home, StagePos);
        // On the stage it shows "play".
        Assert.Equal("play", soc.seqObjName);
        EngineHost.PressAt(0, go.transform.position);
        EngineHost.Step();
        Assert.Null(go.GetComponent<TSFlowerBandShape>().myStage);
        Assert.Equal("normal", soc.seqObjName); // left the stage: stops, no act
    }

    [Fact]
    public void CagePitchRescalesTheClockAndTheStagedParts()
    {
        var cage = World.Inactive("cage", null, typeof(FlowerCage));
        var body = World.Make("cageBody", Vector3.zero);
        // The body is parented to the cage keeping its local pose, so its local y is what the test
        // moves.
        body.transform.SetParent(cage.transform, false);
        cage.GetComponent<FlowerCage>().Set("cageBody", body.transform);
        cage.SetActive(true);
        Flower(Home);
        EngineHost.Step();
        World.Carry(Home, StagePos);
        EngineHost.StepSeconds(2f);
        float before = fsm.bandTime;
        // Raising the body 0.4 and swinging sets pitch 1.2; lowering it 0.4 gives 0.9.
        body.transform.localPosition = new Vector3(0, 0.4f, 0);
        cage.GetComponent<FlowerCage>().SetSwing(true); // inspector wiring
        Assert.Equal(1.2f, fsm.pitch, 3);
        // The clock is divided by the pitch: 2.0 s becomes about 1.667 s.
        Assert.Equal(before / 1.2f, fsm.bandTime, 3);
        Assert.Equal(1.2f, Looping()[0].pitch, 3);
        // 1.667 + 2 = 3.667 s passes the 3.33 s loop, so the part is played a second time.
        EngineHost.StepSeconds(2f); // past the 3.33 s loop: the part restarts at the band's pitch
        Assert.Equal(2, EngineHost.PlayedSounds.Count);
        Assert.Equal(1.2f, Looping()[0].pitch, 3);
        body.transform.localPosition = new Vector3(0, -0.4f, 0);
        cage.GetComponent<FlowerCage>().SetSwing(true);
        Assert.Equal(0.9f, fsm.pitch, 3);
    }
}
