/*
 * Drives the thief-chase game through INVESTIGATION, FIND and CHASE, then CATCH and RESULT or
 * FAIL. Each test builds the scene with Build and taps doors and the two chase buttons. Build
 * takes the surprise-house chance, so the constructor only resets the world and seeds Random.
 * Sound clips are created in memory under their field names, and Played counts plays by those
 * names. ToChase and ToFail hold the timing the tests share: 1.5 s from the right door to the
 * chase, and 10 s of chase before the thief is lost.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G17 Police: find the thief's door, chase him with alternating taps, catch or lose him, next house.</summary>
public class PoliceTests
{
    PoliceMain main;
    PoliceShape shape;
    PoliceButton buttonL, buttonR;
    PoliceTheifTarget thiefTarget;
    static readonly Vector3 LPos = new Vector3(-3, -4, 0), RPos = new Vector3(3, -4, 0);

    public PoliceTests()
    {
        World.Reset();
        Random.InitState(17);
    }

    /// <summary>
    /// A one-sample clip whose name is what PlayedSounds reports, so Played("hintNA") counts that
    /// field's plays.
    /// </summary>
    static AudioClip Clip(string n) { return AudioClip.Create(n, 1, 1, 44100, false); }
    static AudioClip[] Clips(string n) { return new[] { Clip(n) }; }

    /// <summary>
    /// Both doors share one thief prefab; Door(true) later finds whichever door holds him.
    /// </summary>
    static PoliceTheifHouse House(string name, PoliceTheif thief)
    {
        var h = World.Inactive(name, null, typeof(PoliceTheifHouse), typeof(PoliceBGObj));
        for (int i = 0; i < 2; i++)
        {
            var d = World.Inactive("door" + i, h.transform, typeof(BoxCollider2D), typeof(PoliceTheifHouseDoor), typeof(SequencialObjectController));
            // i = 0 puts a door at local x -1, and i = 1 puts one at 1.
            d.transform.localPosition = new Vector3(i * 2 - 1, 0, 0);
            d.GetComponent<PoliceTheifHouseDoor>().Set("openSE", Clip("openSE"));
            var soc = d.GetComponent<SequencialObjectController>();
            soc.controllBySetActive = true;
            soc.seqObjList = new[] { new SequencialObject { name = "open", objList = new[] { World.Inactive("open", d.transform) } } };
            d.SetActive(true);
        }
        return EngineHost.MakePrefab(h.GetComponent<PoliceTheifHouse>().Set("_theif", thief));
    }

    /// <summary>
    /// The default rate 0 means only the regular house is used; the last test passes 1.
    /// </summary>
    void Build(float surpriseRate = 0)
    {
        World.Camera2D();
        World.Audio();
        var shapeRoot = World.Make("shapeRoot", new Vector3(-6, 0, 0)).transform;
        var thiefRoot = World.Make("theifRoot", new Vector3(2, 0, 0)).transform;

        var s = World.Inactive("shape", shapeRoot, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(Animator), typeof(PoliceShape));
        s.GetComponent<CircleCollider2D>().isTrigger = true;
        // The trigger collider with a kinematic body moves by code and is not pushed by physics.
        s.GetComponent<Rigidbody2D>().isKinematic = true;
        shape = s.GetComponent<PoliceShape>().Set("shapeAnim", s.GetComponent<Animator>()).Set("accFactor", 0.1f).Set("velDamp", 0.8f);
        s.SetActive(true);
        World.Make("shapeTarget", shapeRoot.position, typeof(PoliceShapeTarget)).GetComponent<PoliceShapeTarget>().Set("diffcultyRate", 0.005f);
        var tt = World.Inactive("theifTarget", null, typeof(PoliceTheifTarget));
        tt.transform.position = thiefRoot.position;
        // Run speed starts at x 0.01; the first test expects 0.02 after one catch, and the second
        // expects 0.01 after a fail.
        thiefTarget = tt.GetComponent<PoliceTheifTarget>().Set("runVelBase", new Vector3(0.01f, 0, 0)).Set("tapVelBase", new Vector3(-0.3f, 0, 0)).Set("diffcultyRate", 0.01f);
        tt.SetActive(true);

        var b = new[] { World.Inactive("buttonL", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TSScaleSnap), typeof(PoliceButton)),
                        World.Inactive("buttonR", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TSScaleSnap), typeof(PoliceButton)) };
        buttonL = b[0].GetComponent<PoliceButton>(); buttonR = b[1].GetComponent<PoliceButton>();
        b[0].transform.position = LPos; b[1].transform.position = RPos;
        // Only the right button is given RIGHT; the left keeps the field's default.
        buttonR.Set("thisButtonDirection", PoliceButton.LastTapArea.RIGHT);
        // Both buttons get references to the pair, so each can tell whether the last tap came from
        // the other side.
        foreach (var p in new[] { buttonL, buttonR }) { p.Set("buttonL", buttonL).Set("buttonR", buttonR); p.gameObject.SetActive(true); }

        var t = World.Inactive("thief", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator), typeof(EaserMoveParabola), typeof(EaserRotate), typeof(EaserScale), typeof(PoliceTheif));
        t.GetComponent<EaserMoveParabola>().amp = 2;
        var thief = EngineHost.MakePrefab(t.GetComponent<PoliceTheif>().Set("srTheif", t.GetComponent<SpriteRenderer>()).Set("accFactor", 0.1f).Set("velDamp", 0.8f));
        var bg = EngineHost.MakePrefab(World.Inactive("tree", null, typeof(PoliceBGObj)).GetComponent<PoliceBGObj>());

        var m = World.Inactive("PoliceMain", null, typeof(PoliceMain));
        main = m.GetComponent<PoliceMain>();
        // SE fields take single clips, while the NA fields below take one-element arrays.
        foreach (var n in new[] { "catchSE", "foundSE", "clearSE", "runSE", "failSE" }) main.Set(n, Clip(n));
        foreach (var n in new[] { "foundNA", "chaseNA", "catchNA", "hintNA", "clearNA", "failNA" }) main.Set(n, Clips(n));
        main.Set("buttonL", buttonL).Set("buttonR", buttonR)
            .Set("thiefHousePrefabList", new List<PoliceTheifHouse> { House("house", thief) })
            .Set("thiefHousePrefabListSurprise", new List<PoliceTheifHouse> { House("surpriseHouse", thief) })
            .Set("surpriseRate", surpriseRate).Set("bgObjPrefabs", new List<PoliceBGObj> { bg })
            .Set("bgObjRoot", World.Make("bgRoot", Vector3.zero).transform).Set("shapeRoot", shapeRoot)
            .Set("_theifRoot", thiefRoot).Set("theifHouseRoot", World.Make("houseRoot", new Vector3(4, 1, 0)).transform);
        m.SetActive(true);
        // One frame runs start-up, so the first test already sees one hintNA before any tap.
        EngineHost.Step();
    }

    PoliceTheifHouse House() { return Object.FindObjectOfType<PoliceTheifHouse>(); }
    /// <summary>
    /// isInTheif tells the thief's door from the empty one; First throws if no door matches.
    /// </summary>
    PoliceTheifHouseDoor Door(bool withThief) { return House().GetComponentsInChildren<PoliceTheifHouseDoor>().First(d => d.isInTheif == withThief); }
    int Played(string n) { return EngineHost.PlayedSounds.Count(s => s == n); }
    int Difficulty { get { return main.Get<int>("difficulty"); } }

    /// <summary>Taps the thief's door; returns the time the chase began.</summary>
    float ToChase()
    {
        // Tapping the right door switches to FIND at once.
        EngineHost.Tap(Door(true).transform.position);
        Assert.Equal(PoliceMain.SceneState.FIND, main.state);
        float t0 = Time.time;
        Assert.True(World.StepUntil(() => main.state == PoliceMain.SceneState.CHASE, 200));
        // 1.5 s is checked to one decimal place.
        Assert.Equal(1.5f, Time.time - t0, 1);
        float chase = Time.time;
        EngineHost.StepSeconds(0.3f); // the buttons grow in (TSScaleSnap)
        return chase;
    }

    void ToFail(float chase)
    {
        // Allows up to 700 frames for the chase to end and expects that end to be FAIL after 10 s.
        Assert.True(World.StepUntil(() => main.state != PoliceMain.SceneState.CHASE, 700));
        Assert.Equal(PoliceMain.SceneState.FAIL, main.state);
        Assert.Equal(10f, Time.time - chase, 1);
    }

    [Fact]
    public void ThiefsDoorThenAlternatingTapsCatchHimAndTheNextHouseComes()
    {
        Build();
        Assert.Equal(PoliceMain.SceneState.INVESTIGATION, main.state);
        Assert.Equal(1, Played("hintNA"));
        // Tapping the shape replays the hint, bringing it to two plays.
        EngineHost.Tap(shape.transform.position);
        Assert.Equal(2, Played("hintNA"));

        var house = House();
        ToChase();
        Assert.Equal(1, Played("foundSE"));
        Assert.Equal(1, Played("chaseNA"));
        Assert.True(Door(true).GetComponent<SequencialObjectController>().seqObjName == "open");

        // Waits for the thief's parabola jump out of the house to finish before tapping.
        Assert.True(World.StepUntil(() => !Object.FindObjectOfType<EaserMoveParabola>().isMoving, 120));
        // Alternates left and right with 4 frames between taps, for at most 60 taps or until the
        // state leaves CHASE.
        for (int i = 0; i < 60 && main.state == PoliceMain.SceneState.CHASE; i++) { EngineHost.Tap(i % 2 == 0 ? LPos : RPos); EngineHost.Step(4); }
        Assert.Equal(PoliceMain.SceneState.CATCH, main.state);
        Assert.True(Played("runSE") >= 4);
        Assert.Equal(1, Difficulty);
        Assert.Equal(1, Played("catchNA"));

        // 2.05 s after the catch comes RESULT; 3.05 s more brings INVESTIGATION and a new house.
        EngineHost.StepSeconds(2.05f);
        Assert.Equal(PoliceMain.SceneState.RESULT, main.state);
        Assert.Equal(1, Played("clearSE"));
        EngineHost.StepSeconds(3.05f);
        Assert.Equal(PoliceMain.SceneState.INVESTIGATION, main.state);
        // A destroyed house compares as false, so the held reference checks that the old house is
        // gone.
        Assert.False(house, "the old house is cleared");
        Assert.NotNull(House());
        Assert.Null(Object.FindObjectOfType<PoliceTheif>());
        Assert.Equal(0.02f, thiefTarget.curRunVel.x, 4);

        // Next round, lost: the catch's difficulty step is taken back.
        ToFail(ToChase());
        // Difficulty returns to 0, undoing the first catch's step.
        Assert.Equal(0, Difficulty);
    }

    [Fact]
    public void WrongDoorThenNoTapsLosesTheThiefAfterTenSeconds()
    {
        Build();
        var wrong = Door(false);
        // A wrong door opens and plays its sound, but the state stays INVESTIGATION.
        EngineHost.Tap(wrong.transform.position);
        Assert.Equal(PoliceMain.SceneState.INVESTIGATION, main.state);
        Assert.Equal("open", wrong.GetComponent<SequencialObjectController>().seqObjName);
        Assert.Equal(1, Played("openSE"));
        // A second tap on the already open door plays nothing more.
        EngineHost.Tap(wrong.transform.position);
        Assert.Equal(1, Played("openSE"));

        float chase = ToChase();
        EngineHost.Tap(LPos);
        EngineHost.Tap(LPos);
        Assert.Equal(1, Played("runSE")); // the same side twice counts once
        ToFail(chase);
        Assert.Equal(1, Played("failSE"));
        Assert.Equal(0, Played("failNA"));
        var x = Object.FindObjectOfType<PoliceTheif>().transform.position.x;
        // failNA comes about 1 s after the fail, and the thief moves more than 5 units to the
        // right.
        EngineHost.StepSeconds(1.05f);
        Assert.Equal(1, Played("failNA"));
        Assert.True(Object.FindObjectOfType<PoliceTheif>().transform.position.x > x + 5, "the thief runs off right");
        EngineHost.StepSeconds(2);
        Assert.Equal(PoliceMain.SceneState.INVESTIGATION, main.state);
        Assert.Equal(0, Difficulty);
        // After a fail, run speed stays at its base of 0.01.
        Assert.Equal(0.01f, thiefTarget.curRunVel.x, 4);
    }

    [Fact]
    public void SurpriseRateOnePicksTheSurpriseHouse()
    {
        Build(1f);
        // StartsWith allows for the "(Clone)" suffix on instances.
        Assert.StartsWith("surpriseHouse", House().name);
    }
}
